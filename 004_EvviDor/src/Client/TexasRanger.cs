/*
 * Shows a range marker sprite at a position, scaled so its width equals the given range, and can
 * hide it again after a set time. Awake hides the object. StartRanger places, scales and shows it,
 * and enables Update only when a positive length is given. StopRanger, or the timer running out,
 * hides it again.
 */
using UnityEngine;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class TexasRanger : MonoBehaviour
    {
        private Transform _transform;
        private SpriteRenderer _renderer;
        private Interval _lasting = new Interval();

        private void Awake()
        {
            _transform = transform;
            _renderer = GetComponent<SpriteRenderer>();

            gameObject.SetActive(false);
        }

        public void StartRanger(Vector2 pos, float range, float length = -1)
        {
            _transform.position = pos;
            var innerWidth = _renderer.sprite.bounds.size.x;
            // For example, a sprite 2 units wide with range 6 gives a scale of 3.
            _transform.localScale = new Vector2(range / innerWidth, range / innerWidth);

            if (length > 0)
            {
                _lasting.length = length;
                _lasting.Start();
                enabled = true;
            }
            else
            {
                // Without a length, the marker stays visible until StopRanger hides it.
                enabled = false;
            }

            gameObject.SetActive(true);
        }

        public void StopRanger()
        {
            enabled = false;
            gameObject.SetActive(false);
        }

        public void PositionUpdate(Vector2 pos)
        {
            _transform.position = pos;
        }

        private void Update()
        {
            if (_lasting)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
