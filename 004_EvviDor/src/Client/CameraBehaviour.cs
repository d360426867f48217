/*
 * Orthographic singleton camera that follows a target kept inside the map corners, animates zoom
 * and shakes. OnAwake caches the base size and the background scale per unit of size.
 * SetTarget(Player) subscribes to form changes, which set a new zoom goal. Each LateUpdate first
 * steps the zoom, rescaling the background and recomputing width and height, then clamps the
 * follow position with those values, then adds shake. Because shake comes last, it can push the
 * view briefly past the corners.
 */
using System;
using UnityEngine;
using Krowten;
using EvviDor.Shared.Tool;
using Time = UnityEngine.Time;

namespace EvviDor.Client
{
	public partial class CameraBehaviour : Singleton<CameraBehaviour>
	{
		public float speed = 2.0f;

		[NonSerialized]
		public Camera mainCamera;
		private Transform _transform;

		[NonSerialized]
		public float height;
		[NonSerialized]
		public float width;

		//All about shake camera
		public float shakeDuration = 0.3f;
		public float shakeAmount = 0.3f;

		//All about Zoom camera
		public float zoomSpeed = 10f;
		public float maxZoomSize = 50f;

		//Camera Target
		private Transform _target;

		//Map corners the view is kept inside
		[SerializeField]
		private Vector2 _leftTop;
		[SerializeField]
		private Vector2 _rightBottom;

		//View size at the zoom target
		private Vector2 viewSize;

		//Background
		public Transform background;
		private Vector3 _backScale;

		protected override void OnAwake()
		{
			mainCamera = GetComponent<Camera>();
			_transform = transform;

			_zoomSpeed = zoomSpeed;

			_orthographicSize = mainCamera.orthographicSize;
			UpdateCameraSize(_orthographicSize);
			// Dividing by the base size lets LateUpdate multiply by any later size; for example, x
			// 20 at size 10 gives 2, so size 15 gives 30.
			_backScale = new Vector3(background.localScale.x / _orthographicSize, 1, background.localScale.z / _orthographicSize);
		}

		private float _nextZoomSize;
		private bool _isZooming;
		private float _orthographicSize;
		private float _zoomSpeed;

		public bool IsInsight(Vector2 pos)
		{
			var cameraPos = _transform.position;
			return pos.x >= cameraPos.x - viewSize.x / 2 &&
				   pos.x <= cameraPos.x + viewSize.x / 2 &&
				   pos.y >= cameraPos.y - viewSize.y / 2 &&
				   pos.y <= cameraPos.y + viewSize.y / 2;
		}

		public void SetTarget(Transform target)
		{
			_target = target;
			mainCamera.orthographicSize = _orthographicSize;
		}

		public void SetTarget(Player player)
		{
			SetTarget(player.transform);
			player.onFormChange += ChangeCameraSize;
		}

		private void ChangeCameraSize(BodyFormData data)
		{
			// Each form size unit above 1 adds 5; for example, base 10 and size 3 aim for 20. The
			// viewSize set here holds until the next zoom step recomputes it.
			_nextZoomSize = _orthographicSize + (data.size - 1) * 5;
			var whRatio = (float)Screen.width / Screen.height;
			viewSize = new Vector2(_nextZoomSize * 2 * whRatio, _nextZoomSize * 2);
			_isZooming = true;
		}

		/// <summary>
		/// Jumps to size at once, then zooms back to the old size over time seconds; for example,
		/// old 10, size 6 and time 2 give 2 units per second.
		/// </summary>
		public void ChangeViewSize(float size, float time)
		{
			var oldSize = mainCamera.orthographicSize;
			mainCamera.orthographicSize = size;
			_nextZoomSize = oldSize;

			_isZooming = true;
			_zoomSpeed = Mathf.Abs(size - oldSize) / time;
		}

		void LateUpdate()
		{
			if (_isZooming)
			{
				// MoveTowards never overshoots the goal. Reaching it restores the default zoom
				// speed that ChangeViewSize overrides.
				var toSize = Mathf.MoveTowards(mainCamera.orthographicSize, _nextZoomSize, Time.deltaTime * _zoomSpeed);
				var scale = _backScale * toSize;
				background.localScale = new Vector3(scale.x, 1, scale.z);
				mainCamera.orthographicSize = toSize;
				UpdateCameraSize(toSize);
				if (Mathf.Approximately(toSize, _nextZoomSize))
				{
					_isZooming = false;
					_zoomSpeed = zoomSpeed;
				}
			}

			if (_target)
			{
				var targetPos = _target.position;
				// Keeps half the view inside the corners. _leftTop holds the upper y, so the y
				// range runs from bottom plus half to top minus half.
				_transform.position = new Vector3(
					 Mathf.Clamp(targetPos.x, _leftTop.x + width * 0.5f, _rightBottom.x - width * 0.5f),
					 Mathf.Clamp(targetPos.y, _rightBottom.y + height * 0.5f, _leftTop.y - height * 0.5f),
					 0);
			}

			if (_shakeLength > 0)
			{
				var delta = Time.time - _shakeTimer;
				if (delta <= _shakeLength)
				{
					// Intensity falls linearly from 1 to 0; for example, a 0.3 s shake at 0.15 s
					// uses half the amount.
					var intensity = 1 - (delta / _shakeLength);
					_transform.position += (Vector3)UnityEngine.Random.insideUnitCircle * _shakeAmount * intensity;
				}
				else
				{
					_shakeLength = 0;
				}
			}
		}

		private void UpdateCameraSize(float size)
		{
			var height = size;
			var width = height * ((float)Screen.width / Screen.height);
			this.height = 2 * height;
			this.width = 2 * width;
			viewSize = new Vector2(this.width, this.height);
		}

		private float _shakeLength;
		private float _shakeTimer;
		private float _shakeAmount;

		public void ShakeCamera(float? time = null, float? amount = null)
		{
			_shakeTimer = Time.time;
			// Null arguments fall back to the inspector defaults.
			_shakeLength = time == null ? shakeDuration : time.Value;
			_shakeAmount = amount == null ? shakeAmount : amount.Value;
		}

		public void ShakeCamera(Vector2 pos, float dist, float? time = null, float? amount = null)
		{
			// Only shakes when the camera is within dist of pos, measured in the XY plane.
			if (Vector2.Distance(_transform.position, pos) < dist)
			{
				ShakeCamera(time, amount);
			}
		}
	}
}
