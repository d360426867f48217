/// <summary>
/// Identifies audio cues: five background music tracks, several combat and movement sounds, then
/// None.
/// </summary>
public enum AudioType
{
    Bgm1,
    Bgm2,
    Bgm3,
    Bgm4,
    Bgm5,
    Attack,
    Hit,
    PandaSkill,
    PandaJump,
    BackJump,
    ThrowBrick,
    BrickDown,
    None
}
