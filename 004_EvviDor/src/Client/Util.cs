/*
 * Client extension helpers. They resolve a synced component from an id in a network message. They
 * load sprites, a kill sound and item prefabs through AssetCache, using a config's name field
 * under a fixed folder for each config type. They also provide small utilities for direction
 * angles, mm:ss text and sign-based horizontal flipping.
 */
using Krowten;
using Krowten.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using EvviDor.Client;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public static class Util
    {
        public static T MsgPckRead<T>(this NetworkReader reader) where T : Component
        {
            // Find may return nothing. The error is logged only when LogFilter.logDebug is on, and
            // the missing result is still returned, so callers must check it.
            var id = reader.Deserialize<int>();
            var found = ClientSimple.Find<T>(id);
            if (LogFilter.logDebug && !found)
                Debug.LogError("msg-pck:object not found on sync vars : " + id);
            
            return found;
        }

        public static Sprite Icon(this TalentConfig config)
        {
            return AssetCache.GetUiAsset<Sprite>(config.Icon, "UI/Talent/");
        }

        public static Sprite Icon(this ItemConfig config)
        {
            return AssetCache.GetUiAsset<Sprite>(config.Icon, "UI/Item/");
        }

        public static Sprite Icon(this PropConfig config)
        {
            return AssetCache.GetUiAsset<Sprite>(config.Icon, "UI/Prop/");
        }

        public static Sprite Icon(this PlayerConfig config)
        {
            return AssetCache.GetUiAsset<Sprite>(config.Icon, "UI/Role/");
        }

        public static Sprite Icon(this SkillConfig config)
        {
            return AssetCache.GetUiAsset<Sprite>(config.Icon, "UI/Skill/");
        }

        public static Sprite Icon(this SlayConfig config)
        {
            return AssetCache.GetUiAsset<Sprite>(config.content, "UI/KillInfo/");
        }

        public static AudioClip Audio(this SlayConfig config)
        {
            return AssetCache.GetAudio(config.file, "Sound/Sfx/Kill/");
        }

        public static ItemObject Item(this ItemConfig config)
        {
            return AssetCache.GetMain<ItemObject>(config.Name, "Main/Item/");
        }

        public static float DirToAngle(this Vector2 dir, bool flipX = false)
        {
            // With flipX, left-pointing vectors are negated so the angle stays within -90..90. For
            // example, (-1, 1) becomes (1, -1), giving -45 instead of 135.
            if (flipX && dir.x < 0.0f)
                dir = -dir;
            
            return Mathf.Rad2Deg * Mathf.Atan2(dir.y, dir.x);
        }

        public static Transform FindOfName(this Transform transform, string name)
        {
            return UnityHelper.FindChildNode(transform, name);
        }

        public static string TimeToText(float time)
        {
            // Both parts are truncated to whole units; for example, 125.7 gives 02:05.
            var minutes = (int) (time / 60.0f);
            var seconds = (int) (time % 60.0f);
            return minutes.ToString("00") + ":" + seconds.ToString("00");
        }

        public static void DirScale(this Transform tran, float dir)
        {
            var localScale = tran.localScale;
            // Keeps the x magnitude and takes the sign from dir. Mathf.Sign returns 1 for 0, so
            // zero counts as positive.
            localScale.x = Mathf.Abs(localScale.x) * Mathf.Sign(dir);
            tran.localScale = localScale;
        }
    }
}
