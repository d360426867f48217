namespace EvviDor.Shared.Type
{
    /// <summary>
    /// The source of a Damage; Damage only stores and copies it.
    /// </summary>
    public interface IDamager
    {
    }
}
