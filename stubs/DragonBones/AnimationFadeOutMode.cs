// Stand-in for DragonBones' AnimationFadeOutMode: which playing states a new one fades out, with the runtime's values.
namespace DragonBones
{
    public enum AnimationFadeOutMode
    {
        None = 0,
        SameLayer = 1,
        SameGroup = 2,
        SameLayerAndGroup = 3,
        All = 4,
    }
}
