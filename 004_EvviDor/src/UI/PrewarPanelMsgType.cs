/*
 * String keys for pre-match panel messages, each equal to its constant's name. They cover showing
 * the panel, creator and invitee states, invite success, teammate role choice and readiness, match
 * start and cancel, and players leaving or being put out.
 */
namespace EvviDor.UI
{
    public struct PrewarPanelMsgType
    {
        /// <summary>
        /// 创建者的赛前状态
        /// </summary>
        public const string RoomCreatorPrewar = "RoomCreatorPrewar";

        /// <summary>
        /// 被邀请者的赛前状态
        /// </summary>
        public const string InviteePrewar = "InviteePrewar";

        public const string ShowPrewarPanel = "ShowPrewarPanel";
        public const string InviteFriendSuccess = "InviteFriendSuccess";
        public const string ShowTeammateSelectRole = "ShowTeammateSelectRole";
        public const string TeammateGameReady = "TeammateGameReady";
        public const string TeammateGameCancelReady = "TeammateGameCancelReady";
        public const string StartMatchBrd = "StartMatchBrd";
        public const string CancelMatchOpp = "CancelMatchOpp";
        public const string PlayerExitTeam = "PlayerExitTeam";
        public const string OutPlayerSuccess = "OutPlayerSuccess";
    }
}
