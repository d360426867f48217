/*
 * Emoji prefab data: an EmojiConfig id, sprites, and the animator state and lifetime that
 * EmojiSpawner applies.
 */
namespace EvviDor.Client
{
    using UnityEngine;
    using EvviDor.Shared.Config;
    using EvviDor.Shared.Type;

    public class BaseEmoji : MonoBehaviour
    {
        [ConfigId(typeof(EmojiConfig))]
        public int emojiId;
        public Sprite[] sprites;
        public float lifeTime = 5;
        public string animName = "default";
    } 
}
