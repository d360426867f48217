// Stand-in for DragonBones' Slot: a named place on the armature that shows one display.
namespace DragonBones
{
    public class Slot
    {
        public string name { get; internal set; }
    }
}
