/// <summary>
/// Panel states Display, Hide and Freeze; Display is the default 0.
/// </summary>
public enum UIState
{
    Display,
    Hide,
    Freeze
}
