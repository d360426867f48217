/// <summary>
/// Panel transparency modes, from Lucency through Penetrable, valued 0 to 3.
/// </summary>
public enum UIPanelLucencyType
{
    Lucency,
    Translucence,
    Impenetrable,
    Penetrable
}
