/*
 * Top bar showing coins and battery level, with buttons that open the social and settings views;
 * OnEnter refreshes both values from the player model and the device.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class PlayerTopUiew : BaseUiew<PlayerTopUiew>
    {
        public Sprite[] batteryStatus;

        public GameObject moneyWidget;
        
        public Text coinLabel;

        public Image batteryPower;

        public Text batteryAmount;
        

        public override void OnEnter()
        {
            SetCoin(EvviDor.Model.Models.player.coin);
            // batteryLevel is a 0 to 1 fraction, so scaling by 100 gives a percent.
            SetBatteryPower(SystemInfo.batteryLevel * 100);
        }
        
        public void SetCoin(int coin) {
            coinLabel.text = coin.ToString();
        }

        public void SetBatteryPower(float power) {
            Sprite sprite;
            // batteryStatus needs three sprites: 81 picks the first, exactly 80 falls to the
            // second, and 40 or below the third.
            if (power > 80f) {
                sprite = batteryStatus[0];
            }
            else if (power > 40f) {
                sprite = batteryStatus[1];
            }
            else {
                sprite = batteryStatus[2];
            }

            batteryPower.sprite = sprite;
            batteryAmount.text = power.ToString("f0") + "%";
        }

        public void ShowMoney(bool value)
        {
            if (moneyWidget.activeSelf != value)
            {
                moneyWidget.SetActive(value);
            }
        }
        
        public void OnClickFriend() {
            BaseUiew<SocialUiew>.Open(false);
        }

        public void OnClickSetting() {
            SettingUiew.Open(false);
        }
    }
}
