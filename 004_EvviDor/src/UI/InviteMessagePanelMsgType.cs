/*
 * Holds one string message key, ShowInvitorInfo, for the invite message panel.
 */
namespace EvviDor.UI
{
    public struct InviteMessagePanelMsgType
    {
        public const string ShowInvitorInfo = "ShowInvitorInfo";
    }
}
