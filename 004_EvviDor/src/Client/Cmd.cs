namespace EvviDor.Shared.Constant
{
    /// <summary>
    /// Command and rpc codes of the emoji component: a paint request goes to the server as Paint,
    /// and the server sends the paint to every client under the same code.
    /// </summary>
    public enum Cmd
    {
        Basic = 1,
        Paint = 2,
    }
}
