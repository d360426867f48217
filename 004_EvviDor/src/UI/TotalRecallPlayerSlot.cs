/*
 * A result-screen row that shows one player's rank, score, nickname and avatar. It keeps the
 * PlayerScore it was given, so a click can open that player's info view.
 */
using UnityEngine;
using EvviDor.Client;
using EvviDor.Model;
using EvviDor.Shared.Tool;
using Fennono;
using UnityEngine.UI;
namespace EvviDor.UI
{
    public class TotalRecallPlayerSlot : MonoBehaviour
    {
        /// <summary>
        /// 排名
        /// </summary>
        public Text rankText;
        /// <summary>
        /// 昵称
        /// </summary>
        public Text nickName;
        /// <summary>
        /// 头像
        /// </summary>
        public Image avatar;
        /// <summary>
        /// 分数
        /// </summary>
        public Text score;

        public GameObject option;

        /// <summary>
        /// Set by both data setters and read on click.
        /// </summary>
        private PlayerScore _playerData;




        /// <summary>
        /// Shows the rank as given. The PlayerScore setters pass Rank + 1, so server rank 0 reads
        /// 1.
        /// </summary>
        public void SetRankItem(int rank, int value, string alias, string avatarUrl)
        {
            rankText.text = rank.ToString();
            score.text = value.ToString();
            nickName.text = alias;
            avatar.sprite = AssetCache.GetAvatar(avatarUrl);
        }

        /// <summary>
        /// Has the same effect as SetPlayerData.
        /// </summary>
        public void SetLeaderItem(PlayerScore data)
        {
            _playerData = data;
            SetRankItem(data.Rank + 1, data.GameScore, data.PlayerNickName, data.PlayerHead);

        }

        public void EnabledLike(bool value)
        {
        }

        public void EnabledReport(bool value)
        {
        }

        public void EnabledFriend(bool value)
        {
        }

        public void SetPlayerData(PlayerScore data)
        {
            _playerData = data;
            SetRankItem(data.Rank + 1, data.GameScore, data.PlayerNickName, data.PlayerHead);
        }

        public void OnClickCell()
        {

        }

        /// <summary>
        /// SetLeaderItem or SetPlayerData must have run first, because _playerData is only set
        /// there. The player's own id opens MyPersonalInfoUiew, and any other id opens
        /// YourPersonalInfoUiew.
        /// </summary>
        public void OnClickPlayerInfo()
        {
            if (Models.player.id == _playerData.PlayerId)
            {
                MyPersonalInfoUiew.Open()
                                  .SetPlayer(_playerData.PlayerId);
            }
            else
            {
                YourPersonalInfoUiew.Open()
                                    .SetPlayer(_playerData.PlayerId);
            }
        }
    }
}
