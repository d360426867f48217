/*
 * Holds the folder prefixes under which assets are looked up. AssetCache uses them as Resources
 * folders, and serialized file-name fields pass them to their Asset attributes.
 */
namespace EvviDor.Client
{
    public class AssetResPath
    {
        public const string Sfx = "Sound/Sfx";
        public const string Bgm = "Sound/Bgm";
        /// <summary>
        /// Built from Sfx, giving Sound/Sfx/Kill/.
        /// </summary>
        public const string SfxKill = Sfx + "/Kill/";
        public const string ItemIcon = "UI/Item/";
        public const string PropIcon = "UI/Prop/";
        public const string TalentIcon = "UI/Talent/";
        public const string PlayerIcon = "UI/Role/";
        public const string SkillIcon = "UI/Skill/";
        public const string KillInfo = "UI/KillInfo/";
        public const string Indicator = "UI/Indicator/";
        public const string Avatar = "UI/Avatar/";
        public const string MainMisc = "Main/Misc/";
        public const string MainVfx = "Main/Vfx/";
        public const string MainItem = "Main/Item/";
        public const string Emoji = "Emoji/Png";
    }
}
