/*
 * Stamps emoji sprites as graffiti. Paint looks up a sprite by file name, takes a Graffiti from a
 * pool, gives it a randomly chosen mask texture and border, and places it at the requested
 * position and rotation. Each stamp gets a z that is 0.0001 lower than the one before, so
 * overlapping stamps sit at different depths in the order they were painted. Clear and Recycle
 * return paintings to the pool.
 */
using System;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using Krowten.Core;
using UnityEngine;

namespace EvviDor.Client
{
    public class GraffitiPainter : Singleton<GraffitiPainter>
    {
		[Serializable]
        public class Mask{
			public Texture2D texture;
            public float border;
        }

		[SerializeField]
        private int _maxPaint = 300;
        [SerializeField]
        private Graffiti _prefab;
        [SerializeField]
        private Mask[] _masks;
        private ObjectPool<Graffiti> _paintPool;
		private float _zOrder = 0f;

        protected override void OnAwake()
        {
            // The pool is built from the serialized prefab with _maxPaint as its size.
            this._paintPool = new ObjectPool<Graffiti>(_prefab, this._maxPaint);
        }

        public Graffiti Paint(float scale ,Vector2 pos, Quaternion rot, string file)
        {
            Sprite sp = AssetCache.GetEmoji<Sprite>(file);
            // A file with no cached sprite returns null and takes nothing from the pool.
            if (sp == null) return null;
            // _masks needs at least one entry for this random pick.
            Mask mask = _masks.Random<Mask>();
            Graffiti gra = this._paintPool.Spawn();
            gra.SetMask(mask.texture);
            gra.SetMaskScale(mask.border);
			Transform trans = gra.transform;
	        trans.position = new Vector3(pos.x, pos.y, _zOrder);
			trans.rotation = rot;
            gra.SetPainting(scale, sp);
            // After 300 paintings z has moved by only 0.03, and nothing here resets it, not even
            // Clear.
            _zOrder -= 0.0001f;
            return gra;
        }

        public Graffiti Paint(Vector2 pos, string file)
        {
            return Paint(1f,pos, Quaternion.identity, file);
        }

        public Graffiti Paint(float scale,Vector2 pos, string file)
        {
            return Paint(scale, pos, Quaternion.identity, file);
        }

        public Texture2D GetMask(int id)
        {
            return null;
        }

        public void Clear()
        {
            this._paintPool.Clear();
        }

        public void Recycle(Graffiti gra)
        {
            this._paintPool.Recycle(gra);
        }
    }
}
