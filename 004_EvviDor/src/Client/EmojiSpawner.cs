/*
 * Spawns an emoji prefab, found through EmojiConfig and AssetCache, as a child of this object. It
 * then plays the emoji's animator state and gives the sibling Destroyer the emoji's lifetime.
 */
namespace EvviDor.Client
{
    using System;
    using UnityEngine;
    using EvviDor.Shared.Component;
    using Shared.Config;
    using EvviDor.Shared.Tool;

    public class EmojiSpawner : MonoBehaviour
    {
        private Destroyer _clock;
        
        private Animator _animator;

        [NonSerialized]
        public BaseEmoji emoji;

        private void Awake()
        {
            _clock = GetComponent<Destroyer>();
            _animator = GetComponent<Animator>();
        }

        public void SetEmoji(string animName) => _animator.Play(animName);

        private void PlayAnimation(int animHash) => _animator.Play(animHash);
        
        /// <summary>
        /// Returns null and logs an error when the id has no config, and returns null silently when
        /// the asset lookup yields nothing. On success the instance is also kept in emoji.
        /// </summary>
        public BaseEmoji SpawnEmoji(int id)
        {
            var config = ConfigObject<EmojiConfig>.Find(id);
            if (config == null)
            {
                Debug.LogError("emoji config not found:" + id);
                return null;
            }

            var emoji = AssetCache.GetEmoji<BaseEmoji>(config.file);
            
            if (emoji)
            {
                this.emoji = Instantiate(emoji, transform, false);
                _animator.Play(this.emoji.animName);
                _clock.LifeTime = this.emoji.lifeTime;
                return this.emoji;
            }

            return null;
        }
    }
}
