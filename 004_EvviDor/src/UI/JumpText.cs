/*
 * A floating number: StartJump writes the value, colours it green if negative and red if zero or
 * positive, and plays the "jump" animator state. After lifeTime seconds it hides its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Shared;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.UI
{
	/// <summary>
	/// Jump text.
	/// </summary>
	public class JumpText : MonoBehaviour
	{
		Text      _text;
		Animator  _animator;

		public float lifeTime = 1;

		#region Unity

		void Awake()
		{
			_text     = GetComponent<Text>();
			_animator = GetComponent<Animator>();
		}

		#endregion

		/// <summary>
		/// Starts the jump text.
		/// </summary>
		/// <param name="value">Value.</param>
		public void StartJump(int value)
		{
			if (value < 0)
			{
				_text.text = value.ToString();
				_text.color = Color.green;
			}
			else
			{
				_text.text = value.ToString();
				_text.color = Color.red;
			}
			_animator.enabled = true;
			_animator.Play("jump");
			// Invoke finds the method by this name, so renaming Deactive would stop the hide.
			Invoke("Deactive", lifeTime);
		}

		void Deactive()
		{
			gameObject.SetActive(false);
		}
	}    

}
