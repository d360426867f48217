/*
 * Draws one team's row in the battle info panel. SetTeamSlot applies the rank colour to the
 * border, the score mark and every head border, and writes the rank. SetTeamInfo fills member
 * icons and SetScore updates the number.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;

namespace EvviDor.UI
{
    public class BattleInfoTeamSlot : MonoBehaviour
    {
        public Image slotBorder;
        public Image scoreMark;
        public Text rankNumber;
        public Text scoreNumber;
        public PlayerSlot[] playerSlots;

        [Serializable]
        public class PlayerSlot
        {
            public Image headBorder;
            public Image icon;
        }

        public void SetTeamSlot(BattleInfoUiew.TeamSlotOption option)
        {
            scoreMark.color = option.color;
            slotBorder.color = option.color;
            rankNumber.text = "NO." + option.rank;
            for (int i = 0; i < playerSlots.Length; i++)
            {
                playerSlots[i].headBorder.color = option.color;
            }
        }

        public void SetScore(int score)
        {
            scoreNumber.text = score.ToString();
        }

        public void SetTeamInfo(TeamInfo team)
        {
            for (int i = 0; i < team.members.Count; i++)
            {
                // Members past the last slot are ignored; returning ends the loop early because no
                // later index can fit.
                if (i >= playerSlots.Length)
                {
                    return;
                }
                var ply = team.members[i];
                // Unity's bool conversion skips null or destroyed players, which leaves that
                // slot's previous icon in place.
                if (ply)
                {
                    var pSlot = playerSlots[i];
                    pSlot.icon.sprite = Util.Icon(ply.playerConfig);
                }
            }
        }
    }
}
