/*
 * Poolable sprite decal. Its material takes a mask texture and scale values, and its sprite is
 * sized so that the longer side spans a fixed length scaled by form.
 */
namespace EvviDor.Client
{
    using UnityEngine;
    using Shared.Interface;

    public class Graffiti : MonoBehaviour, IPoolable
    {
        /// <summary>
        /// Channel of the paint command.
        /// </summary>
        public const int DefaultChanel = Krowten.Core.Channel.Reliable;

        private int painter;
        
        [SerializeField]
        private SpriteRenderer graphic;

        [SerializeField]
        private float length = 100f;

        public void SetMask(Texture mask) => graphic.material.SetTexture("_Mask", mask);

        public void SetMaskScale(float value) => graphic.material.SetFloat("_MaskScale", value);

        public void SetTexScale(float value) => graphic.material.SetFloat("_Scale", value);
        
        public void SetPainting(float form, Sprite main)
        {
            graphic.sprite = main;

            var rect = main.rect;
            var width = rect.width > rect.height ? rect.width : rect.height;

            // Example: a 200x50 sprite with length 100 and form 1.5 gives scale 100 / 200 * 1.5 =
            // 0.75.
            var scale = length / width * form;

            transform.localScale = new Vector3(scale, scale, 1);
        }
        
        public void PoolReset(bool init, int index)
        {
        }
    }
}
