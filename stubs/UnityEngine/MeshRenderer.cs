// Stand-in for Unity's MeshRenderer: a Renderer of a mesh; nothing drawn.
namespace UnityEngine
{
    public sealed class MeshRenderer : Renderer
    {
    }
}
