/*
 * Shows a single mask graphic under the panel being displayed, tinted by the panel's lucency type,
 * and hides it on cancel. StartMask must run before SetMask. It builds the three tint colors from
 * SysDefine values and takes from _maskTrans the Graphic that SetMask recolors.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.Client {
    public class UIMaskManager : BaseManager {
        private Transform _maskTrans;
        private Graphic _maskGraphic;
        private Color _lucencyColor;
        private Color _translucencyColor;
        private Color _impenetrableColor;


        public UIMaskManager(GameController controller) : base(controller) {

        }

        public void StartMask() {
            // Each tint uses one SysDefine value for red, green and blue, which gives a grey, and
            // a separate value for alpha.
            _lucencyColor = new Color(SysDefine.SYS_UIMASK_LUCENCY_COLOR_RGB, SysDefine.SYS_UIMASK_LUCENCY_COLOR_RGB, SysDefine.SYS_UIMASK_LUCENCY_COLOR_RGB, SysDefine.SYS_UIMASK_LUCENCY_COLOR_RGB_A);
            _translucencyColor = new Color(SysDefine.SYS_UIMASK_TRANSLUCENCY_COLOR_RGB, SysDefine.SYS_UIMASK_TRANSLUCENCY_COLOR_RGB, SysDefine.SYS_UIMASK_TRANSLUCENCY_COLOR_RGB, SysDefine.SYS_UIMASK_TRANSLUCENCY_COLOR_RGB_A);
            _impenetrableColor = new Color(SysDefine.SYS_UIMASK_IMPENETRABLE_COLOR_RGB, SysDefine.SYS_UIMASK_IMPENETRABLE_COLOR_RGB, SysDefine.SYS_UIMASK_IMPENETRABLE_COLOR_RGB, SysDefine.SYS_UIMASK_IMPENETRABLE_COLOR_RGB_A);
            _maskGraphic = _maskTrans.GetComponent<Graphic>();

        }


        /// <summary>
        /// 设置遮罩状态
        /// </summary>
        public void SetMask(Transform displayPanel, UIPanelLucencyType lucencyType = UIPanelLucencyType.Lucency) {
            // Penetrable hides the mask, and each of the other three types shows it with its own
            // tint. A type not listed here leaves the mask as it was.
            switch (lucencyType) {
                case UIPanelLucencyType.Lucency:
                    _maskTrans.gameObject.SetActive(true);
                    _maskGraphic.color = this._lucencyColor;
                    break;
                case UIPanelLucencyType.Translucence:
                    _maskTrans.gameObject.SetActive(true);
                    _maskGraphic.color = this._translucencyColor;
                    break;
                case UIPanelLucencyType.Impenetrable:
                    _maskTrans.gameObject.SetActive(true);
                    _maskGraphic.color = this._impenetrableColor;
                    break;
                case UIPanelLucencyType.Penetrable:
                    _maskTrans.gameObject.SetActive(false);
                    break;
            }
            // Moving the mask last and then the panel last leaves the panel drawn right above the
            // mask when both share a parent. For example, siblings A, mask, B, panel become A, B,
            // panel, mask, and then A, B, mask, panel. This runs even for Penetrable.
            _maskTrans.SetAsLastSibling();
            displayPanel.SetAsLastSibling();
        }

        public void CancelMask() {
            // Only hides the mask; its color and sibling position stay as last set.
            _maskTrans.gameObject.SetActive(false);
        }
    }
}
