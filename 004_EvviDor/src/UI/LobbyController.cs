using UnityEngine;
using EvviDor.Client;
using EvviDor.Model;
using Fennono;

namespace EvviDor.UI
{
    /// <summary>
    /// Lobby scene controller. It handles the master-server broadcasts that take a match from
    /// searching to the battle room: players found, players gone, and the room with its battle
    /// server.
    /// </summary>
    public class LobbyController : MonoBehaviour
    {
        public static LobbyController current;

        void Awake()
        {
            current = this;
        }

        void Start()
        {
            BaseUiew<LobbyUiew>.Open();
        }

        public void TryCreateOneMatch()
        {
            MasterClient.Register(EMsgType.MsgMatchPlayerListBrd, new MsHandler(this, data => BaseUiew<MatchMakingUiew>.current.OnAddMatchPlayers(data)));
            MasterClient.Register(EMsgType.MsgCancelOpponentBrd, new MsHandler(this, OnCancelOpponentBrd));
            MasterClient.Register(EMsgType.MsgRoomBrd, new MsHandler(this, OnRoomBrd));
        }

        /// <summary>
        /// A member cancelled the team's matching: the others' matching screens close too.
        /// </summary>
        void OnCancelOpponentBrd(byte[] data)
        {
            var matching = BaseUiew<MatchMakingUiew>.current;
            matching.OnRemoveMatchPlayers(CancelOpponentBrd.Parser.ParseFrom(data));
            matching.OnMatchCanceled(data);
        }

        /// <summary>
        /// The room is stored before the countdown starts, because LobbyToBattle reads the battle
        /// server's address and port from Models.room.
        /// </summary>
        void OnRoomBrd(byte[] data)
        {
            var room = RoomBrd.Parser.ParseFrom(data);
            Models.room.roomId = room.RoomId;
            Models.room.bsAddress = room.BattleSrvIp;
            Models.room.bsPort = room.BattleSrvPort;
            Models.room.AddPlayers(room.RoomTeams);
            BaseUiew<MatchMakingUiew>.current.OnMatchedWaitLoading(data);
        }
    }
}
