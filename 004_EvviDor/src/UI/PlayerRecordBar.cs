/*
 * A ranking row with a head image and name, kill and damage texts, which BattleStatisticUiew
 * passes one RankData each through SetPlayerRecord.
 */
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Shared.Type;

namespace EvviDor.UI
{
    public class PlayerRecordBar : MonoBehaviour {
        public Image HeadImage;
        public Text NameText;
        public Text KillText;
        public Text DamageText;
        
	    public void SetPlayerRecord(RankData record)
	    {
	    }
    }
}
