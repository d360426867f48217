/*
 * Adds nothing to Projectile, so all of its behaviour is inherited.
 */
using UnityEngine;
using EvviDor.Shared.Config;

namespace EvviDor.Client
{
    /// <summary>
    /// 声波
    /// </summary>
    public class SonicWave : Projectile
    {
        public SonicWave()
        {
        }
    }
}
