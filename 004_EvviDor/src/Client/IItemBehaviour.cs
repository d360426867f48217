namespace EvviDor.Client
{
    /// <summary>
    /// Marks a skill that is used as an item, so it binds to an item stick instead of a skill
    /// stick.
    /// </summary>
    public interface IItemBehaviour
    {
    }
}
