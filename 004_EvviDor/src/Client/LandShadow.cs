using UnityEngine;
using EvviDor.Shared.Component;
using Krowten;

namespace EvviDor.Client
{
    //角色落地时的影子
    public partial class LandShadow : MonoBehaviour
    {
        private float _size;

        private float _scaleDelta;

        private Vector3 _targetScale;

        private Destroyer _destroyer;
        void Awake()
        {
            _destroyer = GetComponent<Destroyer>();
            // Sprite width at scale 1, used to turn a requested size into a scale factor.
            _size = GetComponent<SpriteRenderer>().size.x;
        }
        public void MakeShadow(Vector2 pos,float size,float time)
        {
            if(!gameObject.activeSelf)
                gameObject.SetActive(true);
            transform.position = pos;
            transform.localScale = Vector3.zero;
            var k = size / _size;
            _targetScale = new Vector3(k,k,1);
            // Growth outpaces the lifetime so the full size is reached before removal. For
            // example, _size 2, size 4 and time 0.5 give k 2: the scale moves 3, from zero to
            // (2, 2, 1), at 7.2 per second, reaching full size in about 0.42 s.
            _scaleDelta = (_targetScale.magnitude / time) * 1.2f;//加一定量来驱使
            _destroyer.LifeTime = time;
        }
        void Update()
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale,_targetScale, _scaleDelta * Time.deltaTime);
        }

    }
}
