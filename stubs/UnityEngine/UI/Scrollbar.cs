// Stand-in for Unity's Scrollbar: holds its value (0..1).
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        float current;

        public float value { get => current; set => current = Mathf.Clamp01(value); }
    }
}
