/*
 * One row of the invite list. It shows a friend's name and online state, and a click sends an
 * invite request carrying the row's PlayerId, GameMode and FromType, then disables the button
 * until a coroutine turns it back on. The owning panel must set GameMode and FromType before a
 * click, because OnInit only fills PlayerId.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Fennono;
using Google.Protobuf;
using EvviDor.Shared.Tool;
using EvviDor.Client;
using EvviDor.Shared.Config;

namespace EvviDor.UI
{
    public class InviteFriendBar : MonoBehaviour
    {
        public Image HeadIcon;
        public Text NameText;
        public Text StateText;
        public Image DanImage;
        public Button InviteBtn;

        #region Public
        public int PlayerId { get; set; }
        public EGameMode GameMode { get; set; }
        public EFromType FromType { get; set; }
        #endregion

        private void Awake()
        {

        }

        private void Start()
        {
            // The listener is registered once in Start, so later OnInit refreshes do not add the
            // click handler again.
            InviteBtn.onClick.AddListener(OnInviteBtnClicked);
        }

        public void OnInit(FriendInfo info)
        {
            PlayerId = info.PlayerId;
            NameText.text = info.NickName;
            if (info.Online)
            {
                StateText.text = "在线";
                StateText.color = Color.green;
                // Only online friends get a visible invite button; offline rows hide it entirely.
                InviteBtn.gameObject.SetActive(true);
            }
            else
            {
                StateText.text = "离线";
                StateText.color = Color.gray;
                InviteBtn.gameObject.SetActive(false);
            }

            // This runs on every refresh, so a new list message re-enables a button that is still
            // in its cooldown.
            InviteBtn.interactable = true;
        }

        /// <summary>
        /// 发送邀请后10秒内禁止再次发送
        /// </summary>
        private void OnInviteBtnClicked()
        {
            // 请求
            InviteBtn.interactable = false;
            StartCoroutine(WaitForInvite());
            InviteFriendReq req = new InviteFriendReq()
            {
                FriendId = PlayerId,
                From = FromType,
                GameMode = GameMode
            };
            Singleton<GameController>.Instance.SendRequest(EMsgType.MsgInviteFriend, req.ToByteArray());
        }

        IEnumerator WaitForInvite()
        {
            WaitForSeconds time1s = new WaitForSeconds(1.0f);
            // Counts i from 9 down to 0, which is ten one-second waits, all reusing a single
            // WaitForSeconds object.
            for (int i = 9; i >= 0; i--)
            {
                yield return time1s;
            }
            InviteBtn.interactable = true;
        }
    }
}
