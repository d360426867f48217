// Stand-in for Unity's LineRenderer: holds its points and widths; nothing drawn.
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        Vector3[] points = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        float widthAtStart = 1f, widthAtEnd = 1f;

        public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
        public float startWidth { get => widthAtStart; set => widthAtStart = value; }
        public float endWidth { get => widthAtEnd; set => widthAtEnd = value; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < points.Length) points[index] = position;
            else Debug.LogError("Index out of bounds for LineRenderer.SetPosition: " + index);
        }
    }
}
