// Stand-in for Unity's Gradient: colors along 0..1; it holds Unity's default gradient (white throughout).
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        public Color Evaluate(float time) => Color.white;
    }
}
