/*
 * Wraps a sound-effect file name in a serializable field and loads its AudioClip through
 * AssetCache on first use, either from the sound bundle or from Resources/Sound/Sfx.
 */
using System;
using UnityEngine;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    [Serializable]
    public class AudioAsset
    {
        [Asset(AssetResPath.Sfx)]
        public string fileName;

        public AudioAsset(string name)
        {
            fileName = name;
        }

        private AudioClip _clip;
        public AudioClip clip
        {
            get
            {
                // This is Unity's null check, so while the clip has not been found it is requested
                // from AssetCache again on each access.
                if (!_clip)
                {
                    _clip = AssetCache.GetAudio(fileName, AssetResPath.Sfx);
                }
                return _clip;
            }
        }

        public static implicit operator AudioClip(AudioAsset entry)
        {
            return entry.clip;
        }
    }
}
