/*
 * One tab in the page's menu bar. A click records this tab in MHBLClass, sends menu tracking and
 * passes the tab's id and scroll target to the controller's callback; InitTab repaints the tab as
 * selected or not.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MHBLNormalNew
{
    public class MHBLTab : MonoBehaviour
    {
        public MHBLClass.MHBL2_TAB tab;
        
        /// <summary>
        /// Index reported to the controller; it must match this tab's position in the controller's
        /// tab list to be highlighted.
        /// </summary>
        [SerializeField] private int _idTab;
        [SerializeField] private TextMeshProUGUI _txtTabName;
        [SerializeField] private Image _border;
        [SerializeField] private float _positionToScroll;

        [SerializeField] private Color32 colorSelected;
        [SerializeField] private Color32 colorUnSelected;
        
        private System.Action<int, float> onClickTabCallBack;

        public void RegisterCallBack(System.Action<int, float> _onClickTabCallBack)
        {
            this.onClickTabCallBack = _onClickTabCallBack;
        }
        
        public void OnClickTab()
        {
            MHBLClass.mhbl2Tab = this.tab;
            
            MHBLClass.Tracking_Normal_MHBL2_MenuBar_Click();
            
            // The target is lowered by 150 when the form-1 address flag is off, the same offset
            // the controller applies. For example, 1200 becomes 1050.
            onClickTabCallBack?.Invoke(_idTab, MHBLClass.IS_ON_MHBL2_FORM1_ADDRESS ? _positionToScroll : _positionToScroll - 150);
        }
        
        
        public void InitTab(bool _isSelect)
        {
            if (_isSelect)
            {
                _txtTabName.color = colorSelected;
                // Only the selected tab shows its border, tinted with the selected color.
                _border.gameObject.SetActive(true);
                _border.color = colorSelected;
            }
            else
            {
                _txtTabName.color = colorUnSelected;
                _border.gameObject.SetActive(false);
            }
        }
    }
}
