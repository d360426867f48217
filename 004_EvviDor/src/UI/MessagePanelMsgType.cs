/*
 * String keys for a message panel's content and its OK callback.
 */
namespace EvviDor.UI
{
    public struct MessagePanelMsgType
    {
        public const string MsgContent = "MsgContent";
        public const string OkEvent = "OkEvent";
    }
}
