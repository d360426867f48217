/*
 * Shows the end-of-battle screen. SetResults picks a result image from the rank, writes the rank
 * text and fills up to two member slots from players looked up by id. OnEnter plays a sound and
 * reveals the continue button after three seconds; Awake hides the button so it stays hidden until
 * then. Continuing closes the screen and asks the scene controller to return to the lobby.
 */
using System;
using UnityEngine;
using Krowten;
using EvviDor.Client;
using EvviDor.Shared;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class BattleEndUiew : BaseUiew<BattleEndUiew>
    {
        public Text rankText;
        public StreakSlot streakSlot;
        public PlayerSlot[] playerSlots;
        public Image resultHead;
        public Sprite[] resultSprites;
        public RankSlot rankSlot;
        public GameObject continueButton;
        public AudioAsset spawnSound;

        [Serializable]
        public class PlayerSlot
        {
            public Image portrait;
            public Text name;
        }

        [Serializable]
        public class RankSlot
        {
            public GameObject widget;
        }

        [Serializable]
        public class StreakSlot
        {
            public GameObject widget;
            public Text number;
        }

        protected override void Awake()
        {
            base.Awake();
            continueButton.SetActive(false);
        }

        public override void OnEnter()
        {
            // Invoke finds EnabledButton by its name string, so renaming that method silently
            // stops the delayed reveal.
            Invoke("EnabledButton", 3f);
            AudioSource.PlayClipAtPoint(spawnSound.clip, Camera.main.transform.position);
        }

        public void DebugTest()
        {
            
        }

        public void OnClickContinue()
        {
            Close();
            Singleton<SceneController>.instance.BattleReturnLobby();
        }

        private Sprite ResultSpriteOfRank(int rank)
        {
            // Ranks up to 3 use sprite 0 and higher ranks use sprite 1; for example, rank 2 gives
            // index 0 and rank 5 gives index 1. At least two sprites are needed.
            return resultSprites[rank > 3 ? 1 : 0];
        }

        private void EnabledButton()
        {
            continueButton.SetActive(true);
        }

        public void SetResults(int rank, int[] members)
        {
            // More than two member ids is rejected with a warning and leaves the whole screen
            // unchanged, including the result image and rank text.
            if (members.Length > 2)
            {
                Debug.LogWarning("msg.members.length 应小于等于2， msg.members.length:" + members.Length);
                return;
            }
            resultHead.sprite = ResultSpriteOfRank(rank);
            rankText.text = "NO." + rank;
            for (int i = 0; i < members.Length; i++)
            {
                // Ids beyond the configured slot count are skipped instead of indexing past the
                // array.
                if (i < playerSlots.Length)
                {
                    var slot = playerSlots[i];
                    var ply = ClientSimple.Find<Player>(members[i]);
                    slot.portrait.sprite = ply.playerConfig.Icon();
                    slot.name.text = ply.nickName;
                }
            }
        }
    }
}
