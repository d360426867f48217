/*
 * Positive skill that plays an explosion sound through the owner's audio when a cast starts.
 */
using UnityEngine;

namespace EvviDor.Client
{
    public class SkillExploder : SkillPositive
    {
        [SerializeField]
        private AudioAsset _explodeSfx;
        protected override void OnStartCast()
        {
            base.OnStartCast();
            owner.sound.PlayOneShot( _explodeSfx.clip );
        }
    }
}
