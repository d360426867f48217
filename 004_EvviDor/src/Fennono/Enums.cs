/*
 * Protocol Buffers enums for the Fennono protocol: add and from sources, game modes, info
 * visibility and message type ids. Each OriginalName attribute keeps the schema spelling used by
 * reflection and JSON formatting, while the C# member uses Pascal case. So AddFromQQ becomes
 * AddFromQq, and MSG_LOGIN becomes MsgLogin.
 */
using pbr = global::Google.Protobuf.Reflection;

namespace Fennono {

  #region Enums
  /// <summary>
  /// Google.Protobuf uses zero for an unset field, so AddFromNone is the default. These values are
  /// wire numbers and must not be renumbered.
  /// </summary>
  public enum EAddFromType {
    [pbr::OriginalName("AddFromNone")] AddFromNone = 0,
    [pbr::OriginalName("AddFromContract")] AddFromContract = 1,
    [pbr::OriginalName("AddFromQQ")] AddFromQq = 2,
    [pbr::OriginalName("AddFromGame")] AddFromGame = 3,
  }

  public enum EFromType {
    [pbr::OriginalName("FNone")] Fnone = 0,
    [pbr::OriginalName("Friend")] Friend = 1,
    [pbr::OriginalName("Nearby")] Nearby = 2,
  }

  /// <summary>
  /// Gnone, at 0, is the unset default. The schema name is also Noraml, so JSON text uses that
  /// exact spelling.
  /// </summary>
  public enum EGameMode {
    [pbr::OriginalName("GNone")] Gnone = 0,
    [pbr::OriginalName("Noraml")] Noraml = 1,
    [pbr::OriginalName("Rank")] Rank = 2,
  }

  /// <summary>
  /// Has the levels None, Public and FriendOnly; an absent field reads as None.
  /// </summary>
  public enum EInfoAuth {
    [pbr::OriginalName("None")] None = 0,
    [pbr::OriginalName("Public")] Public = 1,
    [pbr::OriginalName("FriendOnly")] FriendOnly = 2,
  }

  /// <summary>
  /// Message type ids are grouped by hundreds per feature: 1xx account and servers, 2xx friends,
  /// chat and invites, 3xx player profile and follows, 4xx matching and rooms, and 5xx readiness,
  /// team and role selection. Report, mail, bag, PM command, emoji and task ranges follow.
  /// </summary>
  public enum EMsgType {
    [pbr::OriginalName("MSG_NONE")] MsgNone = 0,
    /// <summary>
    /// MsgHeartBeat is the only id below 100; MsgNone, at 0, is the unset default.
    /// </summary>
    [pbr::OriginalName("MSG_HEART_BEAT")] MsgHeartBeat = 1,
    [pbr::OriginalName("MSG_LOGIN")] MsgLogin = 101,
    [pbr::OriginalName("MSG_SEND_VERIFY_CODE")] MsgSendVerifyCode = 102,
    [pbr::OriginalName("MSG_REG_PLAYER")] MsgRegPlayer = 103,
    /// <summary>
    /// Members ending in Brd often sit one above the request they pair with, as ApplyFriend 202 and
    /// ApplyFriendBrd 203 do. That is not always the case, as this one at 104 shows.
    /// </summary>
    [pbr::OriginalName("MSG_ADD_WEALTH_BRD")] MsgAddWealthBrd = 104,
    [pbr::OriginalName("MSG_SERVER_LIST")] MsgServerList = 105,
    [pbr::OriginalName("MSG_LOGOUT")] MsgLogout = 106,
    [pbr::OriginalName("MSG_SELECT_SERVER")] MsgSelectServer = 107,
    [pbr::OriginalName("MSG_SEARCH_PLAYER")] MsgSearchPlayer = 201,
    [pbr::OriginalName("MSG_APPLY_FRIEND")] MsgApplyFriend = 202,
    [pbr::OriginalName("MSG_APPLY_FRIEND_BRD")] MsgApplyFriendBrd = 203,
    [pbr::OriginalName("MSG_AGREE_FRIEND")] MsgAgreeFriend = 204,
    [pbr::OriginalName("MSG_AGREE_FRIEND_BRD")] MsgAgreeFriendBrd = 205,
    [pbr::OriginalName("MSG_REFUSE_FRIEND")] MsgRefuseFriend = 206,
    [pbr::OriginalName("MSG_REFUSE_FRIEND_BRD")] MsgRefuseFriendBrd = 207,
    [pbr::OriginalName("MSG_FRIEND_APPLY_LIST")] MsgFriendApplyList = 208,
    [pbr::OriginalName("MSG_MY_FRIEND")] MsgMyFriend = 209,
    [pbr::OriginalName("MSG_CHAT")] MsgChat = 210,
    [pbr::OriginalName("MSG_CHAT_BRD")] MsgChatBrd = 211,
    [pbr::OriginalName("MSG_CHAT_RECORD")] MsgChatRecord = 212,
    [pbr::OriginalName("MSG_INVITE_FRIEND_LIST")] MsgInviteFriendList = 213,
    [pbr::OriginalName("MSG_FRIEND_INFO_UPDATE_BRD")] MsgFriendInfoUpdateBrd = 214,
    [pbr::OriginalName("MSG_INVITE_FRIEND")] MsgInviteFriend = 215,
    [pbr::OriginalName("MSG_BE_FRIEND_INVITE_BRD")] MsgBeFriendInviteBrd = 216,
    [pbr::OriginalName("MSG_AGREE_INVITE")] MsgAgreeInvite = 217,
    [pbr::OriginalName("MSG_AGREE_INVITE_BRD")] MsgAgreeInviteBrd = 218,
    [pbr::OriginalName("MSG_PLAYER_INFO")] MsgPlayerInfo = 301,
    [pbr::OriginalName("MSG_CHECK_NICK_NAME")] MsgCheckNickName = 302,
    [pbr::OriginalName("MSG_SET_NICK_NAME")] MsgSetNickName = 303,
    [pbr::OriginalName("MSG_PLAYER_MY_INFO")] MsgPlayerMyInfo = 304,
    [pbr::OriginalName("MSG_PLAYER_OTHER_INFO")] MsgPlayerOtherInfo = 305,
    [pbr::OriginalName("MSG_PLAYER_EDIT_INFO")] MsgPlayerEditInfo = 306,
    [pbr::OriginalName("MSG_PLAYER_LIKE")] MsgPlayerLike = 307,
    [pbr::OriginalName("MSG_PLAYER_FOLLOW")] MsgPlayerFollow = 308,
    [pbr::OriginalName("MSG_PLAYER_FOLLOW_LIST")] MsgPlayerFollowList = 309,
    [pbr::OriginalName("MSG_PLAYER_FOLLOWER_LIST")] MsgPlayerFollowerList = 310,
    [pbr::OriginalName("MSG_PLAYER_CANCEL_FOLLOW")] MsgPlayerCancelFollow = 311,
    [pbr::OriginalName("MSG_MATCH_OPPONENT")] MsgMatchOpponent = 401,
    [pbr::OriginalName("MSG_ROOM_BRD")] MsgRoomBrd = 402,
    [pbr::OriginalName("MSG_REPORT_LOADING")] MsgReportLoading = 403,
    [pbr::OriginalName("MSG_LOADING_BRD")] MsgLoadingBrd = 404,
    [pbr::OriginalName("MSG_ROOM_INFO")] MsgRoomInfo = 405,
    [pbr::OriginalName("MSG_MATCH_PLAYER_LIST_BRD")] MsgMatchPlayerListBrd = 406,
    /// <summary>
    /// Ids 502 to 505 are unused. Gaps are allowed because these numbers are fixed identifiers that
    /// both ends must agree on, and existing ids must not be reused.
    /// </summary>
    [pbr::OriginalName("MSG_GAME_BALANCE_REQ")] MsgGameBalanceReq = 501,
    [pbr::OriginalName("MSG_GAME_READY")] MsgGameReady = 506,
    [pbr::OriginalName("MSG_GAME_READY_BRD")] MsgGameReadyBrd = 507,
    [pbr::OriginalName("MSG_CANCEL_GAME_READY")] MsgCancelGameReady = 508,
    [pbr::OriginalName("MSG_CANCEL_GAME_READY_BRD")] MsgCancelGameReadyBrd = 509,
    [pbr::OriginalName("MSG_START_OPPONENT_BRD")] MsgStartOpponentBrd = 510,
    [pbr::OriginalName("MSG_CANCEL_OPPONENT")] MsgCancelOpponent = 511,
    [pbr::OriginalName("MSG_CANCEL_OPPONENT_BRD")] MsgCancelOpponentBrd = 512,
    [pbr::OriginalName("MSG_EXIT_TEAM")] MsgExitTeam = 513,
    [pbr::OriginalName("MSG_EXIT_TEAM_BRD")] MsgExitTeamBrd = 514,
    [pbr::OriginalName("MSG_KICK_TEAM_PLAYER")] MsgKickTeamPlayer = 515,
    [pbr::OriginalName("MSG_KICK_TEAM_PLAYER_BRD")] MsgKickTeamPlayerBrd = 516,
    [pbr::OriginalName("MSG_NEW_TEAM_JOIN_BRD")] MsgNewTeamJoinBrd = 517,
    [pbr::OriginalName("MSG_SELECT_ROLE")] MsgSelectRole = 518,
    [pbr::OriginalName("MSG_SELECT_SKIN")] MsgSelectSkin = 519,
    [pbr::OriginalName("MSG_REPORT_CONTACT")] MsgReportContact = 601,
    /// <summary>
    /// Mail ids 701 to 704 cover listing, marking as read, claiming awards and deleting.
    /// </summary>
    [pbr::OriginalName("MSG_MAIL_LIST")] MsgMailList = 701,
    [pbr::OriginalName("MSG_SET_MAIL_READED")] MsgSetMailReaded = 702,
    [pbr::OriginalName("MSG_MAIL_AWARD")] MsgMailAward = 703,
    [pbr::OriginalName("MSG_MAIL_DEL")] MsgMailDel = 704,
    /// <summary>
    /// Bag ids 801 to 805 cover listing, using and selling, then the add and delete Brd ids.
    /// </summary>
    [pbr::OriginalName("MSG_BAG_ITEM_LIST")] MsgBagItemList = 801,
    [pbr::OriginalName("MSG_BAG_ITEM_USE")] MsgBagItemUse = 802,
    [pbr::OriginalName("MSG_BAG_ITEM_SELL")] MsgBagItemSell = 803,
    [pbr::OriginalName("MSG_BAG_ITEM_ADD_BRD")] MsgBagItemAddBrd = 804,
    [pbr::OriginalName("MSG_BAG_ITEM_DEL_BRD")] MsgBagItemDelBrd = 805,
    [pbr::OriginalName("MSG_PM_CMD")] MsgPmCmd = 901,
    /// <summary>
    /// From here the ranges move to four digits: 1001 and 1002 for emoji, and 1101 for tasks.
    /// </summary>
    [pbr::OriginalName("MSG_GET_EMOJI_DATA")] MsgGetEmojiData = 1001,
    [pbr::OriginalName("MSG_SAVE_EMOJI")] MsgSaveEmoji = 1002,
    [pbr::OriginalName("MSG_TASK_LIST")] MsgTaskList = 1101,
  }
  #endregion
}
