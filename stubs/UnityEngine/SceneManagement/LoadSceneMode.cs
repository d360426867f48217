// Stand-in for Unity's LoadSceneMode: with Unity's values.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }
}
