// Stand-in for Unity's Text: a label holding its string.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        string content = "";

        public virtual string text { get => content; set => content = value ?? ""; }
    }
}
