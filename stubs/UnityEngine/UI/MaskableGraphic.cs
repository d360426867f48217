// Stand-in for Unity's MaskableGraphic: a Graphic that a mask may clip (nothing is drawn).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
