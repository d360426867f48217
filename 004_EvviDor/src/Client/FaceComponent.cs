/*
 * Shows a face sprite over a character for a limited time. PokerFace sets a face at a priority
 * layer and starts a timer. FaceUpdate, called each frame by the owner, clears the face once the
 * timer fires. PureFace hides the object, resets the layer and reports -1 through onFaceChange.
 */
using System;
using UnityEngine;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class FaceComponent : MonoBehaviour
    {
        public Sprite[] faces;
        private SpriteRenderer _renderer;
        /// <summary>
        /// Tested as a bool in FaceUpdate; when true, the face is cleared.
        /// </summary>
        private Interval _facecd = new Interval();
        /// <summary>
        /// -1 means no face is shown, and FaceUpdate then does nothing.
        /// </summary>
        private int _currentIndex = -1;
        private int _currentLayer = -1;

        public event Action<int> onFaceChange;

        void Awake()
        {
            _renderer = GetComponent<SpriteRenderer>();
        }

        public Sprite GetFace(int index)
        {
            return faces[index];
        }

        /// <summary>
        /// Shows the sprite and activates the object without starting a timer.
        /// </summary>
        public void ChangeFace(int index)
        {
            _currentIndex = index;
            _renderer.sprite = faces[index];

            gameObject.SetActive(true);
            if (onFaceChange != null)
                onFaceChange(index);
        }

        public void FaceUpdate()
        {
            if (_currentIndex <= -1)
            {
                return;
            }
            if (_facecd)
            {
                PureFace();
            }
        }

        /// <summary>
        /// A face request replaces the current one only at the same or a higher layer; PureFace
        /// lowers the layer again.
        /// </summary>
        public void PokerFace(int index, float time, int layer = 0)
        {
            // For example, a face at layer 1 cannot be replaced by a layer 0 request until
            // PureFace resets the layer to -1.
            if (layer >= _currentLayer)
            {
                ChangeFace(index);
                _facecd.Start(time);
                _currentLayer = layer;
            }
        }

        public void PureFace()
        {
            _facecd.Reset();
            _currentIndex = -1;
            _currentLayer = -1;
            gameObject.SetActive(false);
            if (onFaceChange != null)
                onFaceChange(-1);
        }

        /// <summary>
        /// Changes only the alpha and keeps the sprite's color.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            Color color = _renderer.color;
            color.a = alpha;
            _renderer.color = color;
        }
    }
}
