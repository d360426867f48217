/*
 * Read-only profile screen for another player, with like and follow actions. SetPlayer keeps the
 * id and requests the profile. The reply fills the controls, the like button state and the follow
 * state. Like and follow clicks send requests for currPlayerId, and each reply updates the count
 * from the server and ends the shared "YourInfo" loading.
 */
using UnityEngine;
using UnityEngine.UI;

using EvviDor.UI;
using EvviDor.Shared.Tool;
using EvviDor.Client;
using Fennono;

namespace EvviDor.UI
{
    public class YourPersonalInfoUiew : PersonalInfoUiew<YourPersonalInfoUiew>
    {
        public Button likeButton;
        public Button followButton;
        public Text likeCount;
        public Text followCount;
        public Sprite followSprite;
        public Sprite followedSprite;
        public Image gender;
        public Sprite[] genderIcon;

        private bool _hasFollowed;
        protected override void Awake()
        {
            base.Awake();
            {//注册回调
                // Profile fields are shown but cannot be edited in this view.
                provinceDrop.interactable = false;
                ageDrop.interactable = false;
                cityDrop.interactable = false;
                ageDrop.interactable = false;
                zodiacDrop.interactable = false;
                signature.interactable = false;
                MasterClient.Register(EMsgType.MsgPlayerLike, new MsHandler(this, OnLikeResponse));
                MasterClient.Register(EMsgType.MsgPlayerFollow, new MsHandler(this, OnFollowResponse));
                MasterClient.Register(EMsgType.MsgPlayerCancelFollow, new MsHandler(this, OnDisFollowResponse));
                MasterClient.Register(EMsgType.MsgPlayerOtherInfo, new MsHandler(this, OnPersonalInfoResponse));
            }
        }
        public override void SetPlayer(int pid)
        {
            base.SetPlayer(pid);
            Muhammad.Loading("YourInfo");
            MasterClient.Send(EMsgType.MsgPlayerOtherInfo, new PlayerOtherInfoReq() { PlayerId = pid });
        }
        void OnPersonalInfoResponse(byte[] data)
        {
            Muhammad.Loaded("YourInfo");
            PlayerOtherInfoRes ret = PlayerOtherInfoRes.Parser.ParseFrom(data);
            if (ret.Result == PlayerOtherInfoRes.Types.EResult.Succeed)
            {
                // Like is offered only if this player has not liked the target yet.
                likeButton.interactable = !ret.IsLike;
                SetFollowState(ret.IsFollow);
                signature.text = ret.Signature;
                nickName.text = ret.NickName;
                score.text = "积分:" + ret.Score.ToString();

                ageDrop.value = ret.Age;
                zodiacDrop.value = ret.Stars;
                // SelectProvince runs before the city value is set, so the index refers to that
                // province's city list.
                SelectProvince(ret.Province);
                cityDrop.value = ret.City;

                likeCount.text = ret.Like.ToString();
                followCount.text = ret.Follow.ToString();
                // ret.Gender indexes genderIcon directly, so the array needs an entry for every
                // gender value the server sends.
                gender.sprite = genderIcon[ret.Gender];
            }
            else
            {
                Singleton<Muhammad>.instance.StartNotice("个人信息错误");
            }
        }


        void OnLikeResponse(byte[] data)
        {
            // Like, follow and cancel replies all end the same "YourInfo" loading that their
            // clicks start.
            Muhammad.Loaded("YourInfo");
            PlayerLikeRes ret = PlayerLikeRes.Parser.ParseFrom(data);
            switch (ret.Result)
            {
                // On AlreadyLike only a notice appears; the button and the count stay unchanged.
                case PlayerLikeRes.Types.EResult.AlreadyLike:
                    Muhammad.Notice("已经赞过");
                    break;
                case PlayerLikeRes.Types.EResult.Succeed:
                    Muhammad.Notice("+1");
                    likeButton.interactable = false;
                    likeCount.text = ret.NewLike.ToString();
                    break;
            }
        }

        void OnFollowResponse(byte[] data)
        {
            Muhammad.Loaded("YourInfo");
            PlayerFollowRes ret = PlayerFollowRes.Parser.ParseFrom(data);
            switch (ret.Result)
            {
                case PlayerFollowRes.Types.EResult.AlreadyFollow:
                    Muhammad.Notice("已关注过");
                    break;
                case PlayerFollowRes.Types.EResult.Succeed:
                    Muhammad.Notice("关注成功");
                    SetFollowState(true);
                    followCount.text = ret.NewFollow.ToString();
                    break;
            }
            // The button is re-enabled on every reply, whatever the result, because OnClickFollow
            // disables it while a request is pending.
            followButton.interactable = true;
        }

        void OnDisFollowResponse(byte[] data)
        {
            Muhammad.Loaded("YourInfo");
            PlayerCancelFollowRes ret = PlayerCancelFollowRes.Parser.ParseFrom(data);
            switch (ret.Result)
            {
                case PlayerCancelFollowRes.Types.EResult.PlayerNotFollow:
                    Muhammad.Notice("未关注");
                    break;
                case PlayerCancelFollowRes.Types.EResult.Succeed:
                    Muhammad.Notice("取消关注成功");
                    SetFollowState(false);
                    followCount.text = ret.NewFollow.ToString();
                    break;
            }
            followButton.interactable = true;
        }

        /// <summary>
        /// _hasFollowed decides which request the next follow click sends. Example: after a
        /// successful cancel it is false, so the next click sends a follow request.
        /// </summary>
        void SetFollowState(bool followed)
        {
            followButton.image.sprite = followed ? followedSprite : followSprite;
            _hasFollowed = followed;
        }
        public void OnClickLike()
        {
            // The like button stays enabled while this request is pending; only a Succeed reply
            // disables it.
            Muhammad.Loading("YourInfo", 6f);
            MasterClient.Send(EMsgType.MsgPlayerLike, new PlayerLikeReq() { TargetPlayerId = currPlayerId });
        }
        public void OnClickFollow()
        {
            Muhammad.Loading("YourInfo", 6f);
            followButton.interactable = false;
            // Chooses follow or cancel from the state last set by the profile reply or by a follow
            // reply.
            if (_hasFollowed)
            {
                MasterClient.Send(EMsgType.MsgPlayerCancelFollow, new PlayerCancelFollowReq() { TargetPlayerId = currPlayerId });
            }
            else
            {
                MasterClient.Send(EMsgType.MsgPlayerFollow, new PlayerFollowReq() { TargetPlayerId = currPlayerId });
            }
        }
    }
}
