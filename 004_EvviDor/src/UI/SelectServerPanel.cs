/*
 * Lists the game servers for selection and enters the chosen one. Awake registers the server-list
 * and select-server reply handlers, reads the recent server ids from PlayerPrefs and requests the
 * list. The reply fills _serverInfos and preselects the most recent server. Buttons are spawned
 * from a pool once per list and named by server id, which is how clicks and the recent filter map
 * them back to servers. A successful select moves the chosen id to the front of the recent list,
 * saves it and switches to the lobby.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Google.Protobuf;
using EvviDor.Client;
using Fennono;
using EvviDor.Shared.Tool;

namespace EvviDor.UI
{
    // ReSharper disable once CheckNamespace
    public class SelectServerPanel : MonoBehaviour
    {
        public GridLayoutGroup gridServer;
        public GameObject startGame;
        public GameObject severSelector;
        public Button btnServer;
        public Transform selected;
        public Sprite[] sprStatus;

        /// <summary>
        /// Awake overwrites this with the instance id. Each op pairs a StartLoading call with the
        /// FinishLoading call in the matching reply handler.
        /// </summary>
        private int _refreshServerOp = "RemoteServer".GetHashCode();
        private int _selectServerOp = "SelectServer".GetHashCode();

        private const int AllServer = 1;
        private const int RecentServer = 2;

        private const string RecentServerCache = "recent_servers";

        private ServerInfo[] _serverInfos;
        /// <summary>
        /// This holds a server id, not an index into _serverInfos.
        /// </summary>
        private int _currentSelect;

        private List<int> _recents;
        private ComponentPool<Button> _svrBtnPool;

        private void Awake()
        {
            MasterClient.Register(EMsgType.MsgServerList, new MsHandler(OnServerListResponse));
            MasterClient.Register(EMsgType.MsgSelectServer, new MsHandler(OnSelectServerResponse));
            _refreshServerOp = GetInstanceID();
            _svrBtnPool = new ComponentPool<Button>(btnServer);
            var recentSvr = PlayerPrefs.GetString(RecentServerCache);
            // When nothing parses, _recents stays null, and SaveMostRecentServerId creates the
            // list later.
            var recents = JsonUtility.FromJson<RecentServers>(recentSvr);
            _recents = recents != null ? recents.datas : null;
            RemoteServerList();
        }

        private void OnDestroy()
        {
            _svrBtnPool.Clear();
        }

        private void RemoteServerList()
        {
            // Clearing the pool first lets InitSpawnButtons rebuild the buttons for the new list.
            _svrBtnPool.Clear();
            Singleton<Muhammad>.Instance.StartLoading(_refreshServerOp, 0f, null);
            var req = new ServerListReq();
            MasterClient.Send(EMsgType.MsgServerList, req, true);
        }

        private bool HasServer()
        {
            return _serverInfos != null && _serverInfos.Length > 0;
        }

        private bool HasRecents()
        {
            return _recents != null && _recents.Count > 0;
        }

        private ServerInfo FindServer(int id)
        {
            if (!HasServer()) return null;
            for (var i = 0; i < _serverInfos.Length; i++)
            {
                var serverInfo = _serverInfos[i];
                if (serverInfo.Id == id)
                    return serverInfo;
            }
            return null;
        }

        private void OnServerListResponse(byte[] data)
        {
            // The loading started in RemoteServerList is finished before the result is checked, so
            // it is cleared on failure as well.
            Singleton<Muhammad>.Instance.FinishLoading(_refreshServerOp);
            var msg = ServerListRes.Parser.ParseFrom(data);
            if (msg.Result == ServerListRes.Types.EResult.Succeed)
            {
                _serverInfos = msg.ServerInfos.ToArray();
                var recentServer = MostRecentServer();
                if (recentServer != null)
                {
                    // The selected header shows the preselected server even before the selector is
                    // opened.
                    ServerButton(selected, recentServer.Name, recentServer.Status);
                    _currentSelect = recentServer.Id;
                }
            }
            else
            {
                var error = (int) msg.Result;
                // The numeric result code is shown with the serverListError text.
                Singleton<Muhammad>.Instance.StartNotice(error, Language.words.serverListError, 0f);
            }
        }
        
        public ServerInfo MostRecentServer()
        {
            if (HasRecents())
            {
                // The saved front id may name a server that is missing from this list; that gives
                // null, and nothing is preselected.
                return FindServer(_recents[0]);
            }
            return HasServer() ? _serverInfos[0] : null;
        }

        public void OpenServerSelector()
        {
            startGame.SetActive(false);
            InitSpawnButtons();
            severSelector.SetActive(true);
        }

        private void InitSpawnButtons()
        {
            // Spawns only while the pool is empty, that is, once per server list, and it needs the
            // list reply to have arrived.
            if (_svrBtnPool.Count > 0) return;
            for (var i = 0; i < _serverInfos.Length; i++)
            {
                SpawnServerButtons(_serverInfos[i]);
            }
        }

        public void ServerSelected()
        {
            var serverInfo = FindServer(_currentSelect);
            if (serverInfo != null)
            {
                ServerButton(selected, serverInfo.Name, serverInfo.Status);
            }
            severSelector.SetActive(false);
            startGame.SetActive(true);
        }

        public void ClickServerButton(Transform button)
        {
            // Button names are the server ids set in SpawnServerButtons. The choice takes effect
            // only through ServerSelected or ClickEnterGame.
            _currentSelect = int.Parse(button.name);
        }

        public void OnSelectAllServer(bool value)
        {
            // A false value, sent when the toggle is switched off, is ignored.
            if (!value) return;
            ShowServerButtons(AllServer);
        }

        public void OnSelectRecentServer(bool value)
        {
            if (!value) return;
            ShowServerButtons(RecentServer);
        }

        private void SpawnServerButtons(ServerInfo info)
        {
            var svrButton = _svrBtnPool.Spawn();
            Transform btnTransform = svrButton.transform;
            btnTransform.name = info.Id.ToString();
            btnTransform.SetParent(gridServer.transform, false);
            ServerButton(btnTransform, info.Name, info.Status);
            svrButton.gameObject.SetActive(true);
        }

        private void ServerButton(Transform button, string bname, ServerInfo.Types.EServerStatus status)
        {
            // The button must have children named name, with a Text, and status, with an Image.
            button.Find("name").GetComponent<Text>().text = bname;
            button.Find("status").GetComponent<Image>().sprite = ServerStatus(status);
        }

        private void ShowServerButtons(int type)
        {
            switch (type)
            {
                case AllServer:
                {
                    // Shows every pooled button, undoing the recent filter.
                    for (var i = 0; i < _svrBtnPool.Count; i++)
                    {
                        _svrBtnPool[i].gameObject.SetActive(true);
                    }
                    break;
                }

                case RecentServer:
                {
                    // With no recents, the current buttons are left as they are; otherwise every
                    // button is recycled and only those whose id name appears in _recents are
                    // reactivated.
                    if (!HasRecents()) return;
                    _svrBtnPool.RecycleAll();
                    foreach (var recentId in _recents)
                    {
                        for (var i = 0; i < _svrBtnPool.Count; i++)
                        {
                            var svrButton = _svrBtnPool[i];
                            int svrId;
                            if (!int.TryParse(svrButton.name, out svrId)) continue;
                            if (svrId == recentId)
                            {
                                svrButton.gameObject.SetActive(true);
                            }
                        }
                    }
                    break;
                }
            }
        }

        private Sprite ServerStatus(ServerInfo.Types.EServerStatus status)
        {
            // Status values start at 1: status 1 takes sprStatus[0] and status 2 takes
            // sprStatus[1], so sprStatus needs one sprite per status, in that order.
            return sprStatus[(int)status - 1];
        }

        public void ClickEnterGame()
        {
            Singleton<Muhammad>.Instance.StartLoading(_selectServerOp, 0f, null);
            var req = new SelectServerReq
            {
                ServerId = _currentSelect
            };
            // Sends the id held in _currentSelect, which is the preselected recent server unless
            // the player chose another.
            MasterClient.Send(EMsgType.MsgSelectServer, req, true);
        }

        private void OnSelectServerResponse(byte[] data)
        {
            Singleton<Muhammad>.Instance.FinishLoading(_selectServerOp);
            var msg = SelectServerRes.Parser.ParseFrom(data);
            if (msg.Result == SelectServerRes.Types.EResult.Succeed)
            {
                SaveMostRecentServerId();
                Singleton<SceneController>.Instance.LoginToLobby();
            }
            else
            {
                Debug.LogError("SelectServerResult:" + msg.Result);
            }
        }

        private void SaveMostRecentServerId()
        {
            if (_recents == null)
            {
                _recents = new List<int>();
            }
            // Moves the chosen id to the front. With [5, 3, 9], choosing 9 swaps it with 5 to give
            // [9, 3, 5]; choosing 7 inserts it to give [7, 5, 3, 9].
            var index = _recents.IndexOf(_currentSelect);
            if (index == -1)
            {
                _recents.Insert(0, _currentSelect);
            }
            else
            {
                var temp = _recents[0];
                _recents[0] = _currentSelect;
                _recents[index] = temp;
            }
            // Saved as JSON in the RecentServers wrapper, which Awake reads back.
            PlayerPrefs.SetString(RecentServerCache, JsonUtility.ToJson(new RecentServers { datas = _recents }));
        }

    }

    // JsonUtility cannot write or read a top-level list, so the recent ids stand in a "datas" field.
    [Serializable]
    public class RecentServers
    {
        public List<int> datas;
    }
}
