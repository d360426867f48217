/*
 * A translucent pop-up panel whose two toggles show or hide the attack and switch joysticks of the
 * current pad view, plus a button that closes it. Start reads both joysticks from PadUiew.current,
 * so that view must exist before this panel starts.
 */
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class OperationPanel : BaseUiew
    {
        public Button CloseBtn;

        public Toggle FreeTge;

        public Toggle LockTge;

        private BaseJoystick _attackJoystick;

        private BaseJoystick _switchJoystick;

        protected override void Awake()
        {
            base.Awake();
            uiewType.IsClearOther = false;
            uiewType.UiPanelName = UIPanelName.Operation;
            uiewType.UiPanelType = UIPanelType.PopUp;
            uiewType.UiPanelShowMode = UIPanelShowMode.ReverseChange;
            uiewType.UiPanelLucencyType = UIPanelLucencyType.Translucence;
            uiewType.ObjectOnLoadType = ObjectOnLoadType.Deactive;
        }
        
        void Start()
        {
            CloseBtn.onClick.AddListener(OnCloseClicked);
            FreeTge.onValueChanged.AddListener(OnFreeTgeValueChanged);
            LockTge.onValueChanged.AddListener(OnLockTgeValueChanged);
            _attackJoystick = PadUiew.current.AttackJoystick;
            _switchJoystick = PadUiew.current.SwitchJoystick;
        }

        private void OnCloseClicked()
        {
            CloseUIPanel(UIPanelName.Operation);
        }

        private void OnFreeTgeValueChanged(bool isOn)
        {
             // The toggle state maps directly to the joystick's active state; turning it off hides
             // the attack joystick.
             _attackJoystick.gameObject.SetActive(isOn);
        }

        private void OnLockTgeValueChanged(bool isOn)
        {
            _switchJoystick.gameObject.SetActive(isOn);
        }
    }
}
