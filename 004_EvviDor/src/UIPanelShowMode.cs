/// <summary>
/// How a panel is shown: Normal, ReverseChange or HideOther.
/// </summary>
public enum UIPanelShowMode
{
    Normal,
    ReverseChange,
    HideOther
}
