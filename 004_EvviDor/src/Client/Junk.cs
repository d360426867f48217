/*
 * Projectile that picks a random sprite each time the pool resets it, and can switch its lifetime
 * and collision on or off together.
 */
namespace EvviDor.Client
{
    using Krowten.Core;
    using UnityEngine;

    public class Junk : Projectile
    {
        public Sprite[] sprites;

        public void RandomSprite() => spriter.sprite = sprites.Random();

        public override void PoolReset(bool init, int index)
        {
            RandomSprite();
            base.PoolReset(init, index);
        }

        public void Wake(bool value)
        {
            life.enabled = value;
            Collision(value);
        }
    }
}
