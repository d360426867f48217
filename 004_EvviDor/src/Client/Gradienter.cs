/*
 * Tints the renderer's _TintColor along a gradient. The gradient position advances by frame time
 * multiplied by _speed and restarts from 0 each time the component is enabled.
 */
using UnityEngine;

namespace EvviDor.Client
{
    public class Gradienter : MonoBehaviour
    {
        [SerializeField] private Gradient _gradient;
        [SerializeField] private float _speed;
        private Renderer _renderer;
        private float _timer;

        private void Awake()
        {
            _renderer = GetComponent<Renderer>();
        }

        private void OnEnable()
        {
            _timer = 0.0f;
        }

        private void Update()
        {
            _timer += Time.deltaTime * _speed;
            _renderer.material.SetColor("_TintColor", _gradient.Evaluate(_timer));
        }
    }
}
