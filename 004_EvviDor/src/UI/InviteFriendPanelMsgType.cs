/*
 * String keys for invite-friend panel messages: showing the list and setting the game mode.
 */
namespace EvviDor.UI
{
    public struct InviteFriendPanelMsgType
    {
        public const string ShowInviteFriendList = "ShowInviteFriendList";
        public const string SetGameMode = "SetGameMode";
    }
}
