/*
 * Marks a page section as current. Every frame that its rect is fully visible from the camera, it
 * writes its tab id and footer session into shared state, and the controller's once-per-second
 * poll repaints the tabs.
 */
using UnityEngine;

namespace MHBLNormalNew
{
    public class MHBLVisibleCamera : MonoBehaviour
    {
        public int _idTab;
        public MHBLClass.MHBL2_CTA_FOOTER_SESSION typeSession = MHBLClass.MHBL2_CTA_FOOTER_SESSION.None;
        
        [SerializeField] private Camera mainCam;
        [SerializeField] private RectTransform myRectTransform;

        void Start()
        {
            // With no camera assigned, the scene's main camera is used.
            if (!mainCam)
            {
                mainCam = Camera.main;
            }
        }

        void Update()
        {
            CheckVisible();
        }

        private void CheckVisible()
        {
            // Selection is left alone while the controller is ignoring visibility after a footer
            // press.
            if (MHBLNormalVerion2Controller.instance._isIgnoreVisible) return;
            
            if (myRectTransform.IsFullyVisibleFrom(mainCam))
            {
                MHBLNormalVerion2Controller.instance._idTabSelected = _idTab;
                MHBLClass.mhbl2CTAFooterSession = typeSession;
            }
        }
    }
}
