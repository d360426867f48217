/*
 * Own profile screen that loads, edits and saves the local player's details. SetPlayer requests
 * the data and shows a loading state, and OnPersonalInfoResponse fills the controls. Each change
 * callback marks the form dirty. Confirm sends an edit request only when the form is dirty, and
 * the edit reply finishes the loading and hides the view.
 */
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Shared.Tool;
using EvviDor.Client;
using EvviDor.Model;
using EvviDor.UI;
using Fennono;

namespace EvviDor.UI
{
    public class MyPersonalInfoUiew : PersonalInfoUiew<MyPersonalInfoUiew>
    {
        private bool _isDirty;

        public Text like;
        public Text follower;
        public Dropdown gender;

        protected override void Awake()
        {
            base.Awake();
            // Both handlers are bound to this view: a reply after it is gone is dropped.
            MasterClient.Register(EMsgType.MsgPlayerEditInfo, new MsHandler(this, OnPlayerEditOk));
            MasterClient.Register(EMsgType.MsgPlayerMyInfo, new MsHandler(this, OnPersonalInfoResponse));
        }

        /// <summary>
        /// The loading key "YourInfo" has to match the Loaded call in OnPersonalInfoResponse.
        /// </summary>
        public override void SetPlayer(int pid)
        {
            base.SetPlayer(pid);
            Muhammad.Loading("YourInfo");
            MasterClient.Send(EMsgType.MsgPlayerMyInfo, new PlayerMyInfoReq());
        }

        void OnPersonalInfoResponse(byte[] data)
        {
            // Loading ends before the result is checked, so it also stops on failure.
            Muhammad.Loaded("YourInfo");
            PlayerMyInfoRes ret = PlayerMyInfoRes.Parser.ParseFrom(data);
            if (ret.Result == PlayerMyInfoRes.Types.EResult.Succeed)
            {
                like.text = ret.Like.ToString();
                follower.text = ret.Follow.ToString();
                signature.text = ret.Signature;
                nickName.text = ret.NickName;
                score.text = "积分:" + ret.Score.ToString();
                avatar.sprite = AssetCache.GetAvatar(ret.Head);
                ageDrop.value = ret.Age;
                zodiacDrop.value = ret.Stars;
                // SelectProvince rebuilds the city options for that province, so it has to run
                // before cityDrop.value is set; otherwise the city index would point into the old
                // list.
                SelectProvince(ret.Province);
                cityDrop.value = ret.City;
                gender.value = ret.Gender;
            }
            else
            {
                Singleton<Muhammad>.instance.StartNotice("个人信息错误");
            }
        }
        public void OnSelectProvince(int value)
        {
            _isDirty = true;
            // Changing the province refills the city list at once.
            SelectProvince(value);
        }
        public void OnSelectCity(int value)
        {
            _isDirty = true;
        }
        public void OnSelectAge(int value)
        {
            _isDirty = true;
        }
        public void OnSelectZodiac(int value)
        {
            _isDirty = true;
        }
        public void OnSelectGender(int value)
        {
            _isDirty = true;
        }

        public void OnSignatureChange()
        {
            _isDirty = true;
        }
        public void OnClickEditConfirm()
        {
            // In offline test mode the view closes without sending anything.
            if (Test.offline)
            {
                BaseUiew<MyPersonalInfoUiew>.Hide();
                return;
            }
            if (_isDirty)
            {
                Singleton<Muhammad>.instance.StartLoading(this);
                // The dropdown values are indexes, not labels: age index 0 is the option "1", so
                // an age shown as 18 is sent as 17. Avatar, nickname and id come from
                // Models.player.
                MasterClient.Send(EMsgType.MsgPlayerEditInfo,
                new EditPlayerInfoReq
                {
                    Age = ageDrop.value,
                    City = cityDrop.value,
                    Head = Models.player.avatar,
                    InfoAuth = EInfoAuth.Public,
                    NickName = Models.player.nickName,
                    PlayerId = Models.player.id,
                    Stars = zodiacDrop.value,
                    Province = provinceDrop.value,
                    Signature = signature.text,
                    Gender = gender.value
                });
                if(TalkingData.IsValid())
                {
                    TalkingData.account.SetAge(ageDrop.value);
                    // The gender dropdown index is cast straight to Gender, so its option order
                    // has to match that enum.
                    TalkingData.account.SetGender((Gender)gender.value);
                }
            }
            else
            {
                BaseUiew<MyPersonalInfoUiew>.Hide();
            }
        }
        void OnPlayerEditOk(byte[] data)
        {
            // The reply body is not read: any reply ends the loading and closes the view.
            Singleton<Muhammad>.instance.FinishLoading(this);
            BaseUiew<MyPersonalInfoUiew>.Hide();
        }
    }
}
