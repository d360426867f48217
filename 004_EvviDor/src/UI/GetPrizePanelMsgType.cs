/*
 * String keys for prize-panel messages: quick-get mode, showing a prize, and setting the current
 * prize and its OK action.
 */
using EvviDor.Client;

namespace EvviDor.UI
{
    public struct GetPrizePanelMsgType
    {
        public const string SetQuicklyGet = "SetQuicklyGet";
        public const string ShowGetPrize = "ShowGetPrize";
        public const string SetGetPrizePanelCurPrize = "SetGetPrizePanelCurPrize";
        public const string SetGetPrizePanelOkAction = "SetGetPrizePanelOkAction";
    }
}
