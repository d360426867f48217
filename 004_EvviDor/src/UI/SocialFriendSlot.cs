/*
 * One row of the social friend list. SocialUiew instantiates it per player, fills its widgets
 * through the setters and stores the player record in followData, which the avatar click reads
 * later. AsFollow and AsFollower share sprite 0 for mutual follows, so follows needs at least
 * three entries.
 */
namespace EvviDor.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    using EvviDor.Client;
    using EvviDor.Model;

    public class SocialFriendSlot : MonoBehaviour
    {
        public Text nickName;
        public Text source;
        public Text online;
        public Image gender;
        public Text score;
        public Image avatar;
        public Image follow;

        public Sprite[] genders;
        public Sprite[] follows;

        // data
        public Fennono.FollowPlayer followData;

        /// <summary>
        /// Values 0 and 1 index genders; anything above 1 returns and keeps the current sprite.
        /// </summary>
        public void SetGender(int value)
        {
            if (value > 1)
            {
                return;
            }

            gender.sprite = genders[value];
        }

        public void SetOnline(bool on)
        {
            online.text = on ? "在线" : "离线";
        }

        public void SetSource(Fennono.EAddFromType from)
        {
            // An enum value without a case leaves the previous label in place.
            switch(from)
            {
                case Fennono.EAddFromType.AddFromGame:
                    source.text = "(来自游戏)";
                    break;
                case Fennono.EAddFromType.AddFromQq:
                    source.text = "(来自QQ)";
                    break;
                case Fennono.EAddFromType.AddFromContract:
                    source.text = "(来自联系人)";
                    break;
                case Fennono.EAddFromType.AddFromNone:
                    source.text = "(来自外太空)";
                    break;
            }
        }

        public void SetAvatar(string url)
        {
            avatar.sprite = AssetCache.GetAvatar(url);
        }

        /// <summary>
        /// One-way links use sprite 1 for a follow and sprite 2 for a follower. For example,
        /// AsFollow(false) shows follows[1] and AsFollower(false) shows follows[2].
        /// </summary>
        public void AsFollow(bool both)
        {
            follow.sprite = follows[both? 0 : 1];
        }

        public void AsFollower(bool both)
        {
            follow.sprite = follows[both ? 0 : 2];
        }

        // Events
        public void OnClickAvatar()
        {
            // The local player's own row opens MyPersonalInfoUiew and any other row opens
            // YourPersonalInfoUiew; both get the row's PlayerId.
            if (Models.player.id == followData.PlayerId)
            {
                BaseUiew<MyPersonalInfoUiew>.Open(false).SetPlayer(followData.PlayerId);
            }
            else
            {
                BaseUiew<YourPersonalInfoUiew>.Open(false).SetPlayer(followData.PlayerId);
            }
        }
    }
}
