namespace EvviDor.Client
{
    /// <summary>
    /// Marks a client-side projectile.
    /// </summary>
    public interface IProjectile
    {
    }
}
