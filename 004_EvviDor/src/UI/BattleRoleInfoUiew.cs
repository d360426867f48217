/*
 * Pop-up that shows the local player's role stats. Awake sets how the UI manager should present
 * the panel, and Start fills the icon and numbers from the local player's config and wires the
 * close button. Closing hands the panel back to the UI manager.
 */
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Client;
using EvviDor.Shared.Config;

namespace EvviDor.UI
{
    public class BattleRoleInfoUiew : BaseUiew<BattleRoleInfoUiew>
    {
        public Image HeadIcon;
        public Button CloseBtn;
        public Text HpText;
        public Text AttackText;
        public Text DefenseText;
        public Text AttackSpeedText;
        public Text MoveSpeedText;

        protected override void Awake()
        {
            base.Awake();
            uiewType.IsClearOther = false;
            uiewType.UiPanelName = UIPanelName.RoleInfo;
            uiewType.UiPanelType = UIPanelType.PopUp;
            uiewType.UiPanelShowMode = UIPanelShowMode.ReverseChange;
            uiewType.UiPanelLucencyType = UIPanelLucencyType.Lucency;
            uiewType.ObjectOnLoadType = ObjectOnLoadType.Destroy;
        }

        private void Start()
        {
            RefreshRoleInfo();
            // The listener is added in Start, so it is registered once per instance.
            CloseBtn.onClick.AddListener(OnClickClose);
        }

        public void RefreshRoleInfo()
        {
            var me = Player.local;
            // With no local player, the fields keep whatever they already showed.
            if (me)
            {
                SetRoleInfo(me.playerConfig);
            }
        }

        private void SetRoleInfo(PlayerConfig config)
        {
            HeadIcon.sprite = Util.Icon(config);
            HpText.text = config.hitpoint.ToString();
            AttackText.text = config.damage.ToString();
            DefenseText.text = config.defense.ToString();
            // The general format "g" prints the shortest form, for example 1.5 rather than 1.50.
            AttackSpeedText.text = config.attackInterval.ToString("g");
            MoveSpeedText.text = config.moveSpeed.ToString("g");
        }

        public void OnClickClose()
        {
            UIManager.instance.CloseUI<BattleRoleInfoUiew>(this);
        }
    }
}
