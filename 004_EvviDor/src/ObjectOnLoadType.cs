/// <summary>
/// Says what happens to an object on load: destroy, deactivate or activate it.
/// </summary>
public enum ObjectOnLoadType
{
    Destroy,
    Deactive,
    Active
}
