/*
 * Pop-up for choosing a nickname. Every non-empty edit sends a check request, and the reply to it
 * only shows a hint. Confirm sends a set request under a loading state. A successful set stores
 * the typed name in Models.player and moves from login to the lobby; other results show a hint and
 * leave the view open.
 */
using Fennono;

using EvviDor.Shared.Tool;
using EvviDor.UI;
using EvviDor.Client;
using EvviDor.Model;

using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class NickNameUiew : BaseUiew<NickNameUiew>
    {
        public InputField nameInput;
        public Button confirmButton;
        public HintText hintText;
        protected override void Awake()
        {
            base.Awake();
            // Panel settings: a pop-up that keeps other views open but hides them, with an
            // impenetrable mask and the Destroy load type.
            uiewType.IsClearOther = false;
            uiewType.UiPanelName = UIPanelName.NickName;
            uiewType.UiPanelType = UIPanelType.PopUp;
            uiewType.UiPanelShowMode = UIPanelShowMode.HideOther;
            uiewType.UiPanelLucencyType = UIPanelLucencyType.Impenetrable;
            uiewType.ObjectOnLoadType = ObjectOnLoadType.Destroy;

            // These handlers carry no owner, so OnDestroy has to unregister both message types;
            // the registrations and the unregistrations must stay paired.
            MasterClient.Register(EMsgType.MsgSetNickName, new MsHandler(OnSetNickNameResponse));
            MasterClient.Register(EMsgType.MsgCheckNickName, new MsHandler(OnCheckNickNameResponse));
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            MasterClient.UnRegister(EMsgType.MsgSetNickName);
            MasterClient.UnRegister(EMsgType.MsgCheckNickName);
        }
        void Update()
        {
            // HintText gets its per-frame update only from here.
            hintText.Update();
        }
        public override void OnEnter()
        {
            // Each opening starts from an empty name with confirm disabled.
            nameInput.text = string.Empty;
            confirmButton.interactable = false;
        }
        public void ClearNameInput()
        {
            hintText.HideHint();
            nameInput.text = string.Empty;
            confirmButton.interactable = false;
        }
        public void ClickNameConfirm()
        {       
            var req = new SetNickNameReq();
            // The name is sent as typed, with no local trimming or length check.
            req.NickName = nameInput.text;
            Singleton<Muhammad>.Instance.StartLoading(this);
            MasterClient.Send(EMsgType.MsgSetNickName, req);
        }

        public void RandomName()
        {
            // Fills in a fixed name and enables confirm.
            nameInput.text = "大井";
            confirmButton.interactable = true;
        }

        /// <summary>
        /// Every answer finishes the loading started in ClickNameConfirm; error results show a hint.
        /// </summary>
        void OnSetNickNameResponse(byte[] data)
        {
            Singleton<Muhammad>.Instance.FinishLoading(this);
            SetNickNameRes ret = SetNickNameRes.Parser.ParseFrom(data);
            // Results not covered by this switch show no hint, but the loading has already ended.
            switch(ret.Result)
            {
                case SetNickNameRes.Types.EResult.NickNameExist:
                    hintText.ShowHint("该昵称已存在", 5f, Color.red);
                    break;
                case SetNickNameRes.Types.EResult.NickNameForbidden:
                    hintText.ShowHint("该昵称存在敏感字符", 5f, Color.red);
                    break;
                case SetNickNameRes.Types.EResult.Succeed:
                    SetNickNameFinish();
                    break;
                case SetNickNameRes.Types.EResult.UnknowError:
                    hintText.ShowHint("未知错误", 5f, Color.red);
                    break;
            }
        }
        void OnCheckNickNameResponse(byte[] data)
        {
            CheckNickNameRes ret = CheckNickNameRes.Parser.ParseFrom(data);
            // The check result only changes the hint. Confirm stays as OnNameInputChange set it,
            // and the set reply makes the final decision.
            switch (ret.Result)
            {
                case CheckNickNameRes.Types.EResult.NickNameExist:
                    hintText.ShowHint("该昵称已存在", 5f, Color.red);
                    break;
                case CheckNickNameRes.Types.EResult.NickNameForbidden:
                    hintText.ShowHint("该昵称存在敏感字符", 5f, Color.red);
                    break;
                case CheckNickNameRes.Types.EResult.Succeed:
                    hintText.ShowHint("可以使用的昵称", 5f, Color.green);
                    break;
                case CheckNickNameRes.Types.EResult.UnknowError:
                    hintText.ShowHint("未知错误", 5f, Color.red);
                    break;
            }
        }

        public void OnNameInputChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                hintText.HideHint();
                confirmButton.interactable = false;
            }
            else
            {
                // Confirm is enabled as soon as the text is non-empty, before the check reply
                // arrives; one check request goes out per change.
                confirmButton.interactable = true;
                var req = new CheckNickNameReq();
                req.NickName = input;
                MasterClient.Send(EMsgType.MsgCheckNickName, req);
            }
        }
        /// <summary>
        /// Shows obj's text in red with duration 5f and disables confirm; ShowSuccessMessage is the
        /// green counterpart and enables confirm.
        /// </summary>
        void ShowFailedMessage(object obj)
        {
            hintText.ShowHint(obj.ToString(), 5f, Color.red);
            confirmButton.interactable = false;
        }
        void ShowSuccessMessage(object obj)
        {
            hintText.ShowHint(obj.ToString(), 5f, Color.green);
            confirmButton.interactable = true;
        }
        void SetNickNameFinish()
        {
            // The stored name is the local input text, not a value read from the reply.
            Models.player.nickName = nameInput.text;
            Singleton<SceneController>.instance.LoginToLobby();
        }
    }
}
