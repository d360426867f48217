/*
 * Moves the client between the login, lobby and battle scenes. Going into battle and coming back
 * out load asynchronously in coroutines and set a loading flag, so a second request made during a
 * load is ignored. Whether the active scene counts as battle is decided by comparing its build
 * index with BattleIndex. Entering battle starts the battle client with the room's server address
 * once the scene has loaded. Leaving battle opens the recall view and then shuts the battle client
 * down after the lobby has loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using EvviDor.UI;
using EvviDor.Shared.Tool;
using EvviDor.Model;

namespace EvviDor.Client
{
    public class SceneController : Singleton<SceneController>
    {

        /// <summary>
        /// Scenes with a build index of 2 or higher count as battle scenes.
        /// </summary>
        public const int BattleIndex = 2;

        public const string LoginScene = "Login";
        public const string LobbyScene = "Lobby";
        public const string BattleScene = "Battle";

        private bool _isLoding;

        

        public void BattleReturnLobby()
        {
            if (_isLoding)
            {
                return;
            }

            // Called outside a battle scene, this does nothing and the loading flag stays clear.
            if (SceneManager.GetActiveScene().buildIndex >= BattleIndex)
            {
                _isLoding = true;
                
				Muhammad.Loading("Battle2Lobby");
                
				StartCoroutine(BattleReturnLobbyCoroutine());
            }
        }

        void ClearBattleScene()
        {
            BattleClient.instance.Destruction();
        }

        IEnumerator BattleReturnLobbyCoroutine()
        {
            yield return SceneManager.LoadSceneAsync(SceneController.LobbyScene);
			BaseUiew<BattleTotalRecall>.Open();
            
            // The battle client is torn down only after the lobby has loaded and the recall view
            // has opened.
            ClearBattleScene();
            
            _isLoding = false;
			Muhammad.Loaded("Battle2Lobby");
        }

        public void LoginToLobby()
        {
            SceneManager.LoadScene(SceneController.LobbyScene);
        }

        public void Reboot()
        {
            // Destroys every active GameObject found, this controller included, and then loads the
            // login scene.
            var gos = FindObjectsOfType<GameObject>();
            foreach (var go in gos)
            {
                Destroy(go);
            }

            SceneManager.LoadScene(LoginScene);
        }

        public static void RegisterOnLoaded(UnityAction<Scene, LoadSceneMode> loaded)
        {
            SceneManager.sceneLoaded += loaded;
        }
        public static void UnRegisterOnLoaded(UnityAction<Scene, LoadSceneMode> loaded)
        {
            SceneManager.sceneLoaded -= loaded;
        }

        public void LobbyToBattle()
        {
            if (_isLoding)
            {
                return;
            }

            if (SceneManager.GetActiveScene().buildIndex < BattleIndex)
            {
                _isLoding = true;
                StartCoroutine(LobbyToBattleCoroutine());
            }

        }
        IEnumerator LobbyToBattleCoroutine()
        {
            yield return SceneManager.LoadSceneAsync(SceneController.BattleScene);
            StartBattleClient();

            _isLoding = false;
        }

        void StartBattleClient()
        {
            MatchRoomModel model = Models.room;
            
            int port = model.bsPort;
            string address = model.bsAddress;

            // In start-from-battle test mode, the room model's address is replaced by the battle
            // server address set on GameController.
            if (Test.startFromBattle)
            {
                port = GameController.Instance.battleServerPort;
                address = GameController.Instance.battleServerAddress;
            }

            
            BattleClient.instance.StartBattleClient(address, port);
        }


    }
}
