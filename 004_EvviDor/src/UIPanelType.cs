/// <summary>
/// Panel categories None, Normal, Fixed and PopUp, with None as default.
/// </summary>
public enum UIPanelType
{
    None,
    Normal,
    Fixed,
    PopUp
}
