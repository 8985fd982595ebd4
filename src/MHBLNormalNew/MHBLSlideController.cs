/*
 * Runs an auto-advancing carousel on a HorizontalScrollSnap, with previous and next buttons and
 * pagination dots. Start schedules OnNextPageAutomatic after timeSwipe. Each automatic or button
 * move repaints the buttons and dots, and on the last page the automatic path waits 4 s and
 * returns to page 0 if autoplay is still on. A horizontal drag by the user stops autoplay and
 * sends swipe tracking, and a quick double click reports the current page through the registered
 * callback and pauses autoplay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace MHBLNormalNew
{
    public class MHBLSlideController : MonoBehaviour, IEndDragHandler
    {
        /// <summary>
        /// Swipe type copied into MHBLClass before swipe tracking is sent.
        /// </summary>
        public MHBLClass.MHBL2_SWIPE typeMHBLSwipe = MHBLClass.MHBL2_SWIPE.None;
        
        /// <summary>
        /// Delay in seconds before each automatic page advance.
        /// </summary>
        public float timeSwipe;
        [Header("Horizontal")]
        [SerializeField] private HorizontalScrollSnap horizontalScroll;
        [SerializeField] private GameObject btnNext;
        [SerializeField] private GameObject btnPreview;

        [Header("Pagination")]
        [SerializeField] private List<Image> pointPaginations;
        [SerializeField] private Sprite pagSelect;
        [SerializeField] private Sprite pagUnSelect;
        
        private System.Action<int> onClickStepCallback;
        
        /// <summary>
        /// Cleared by a user swipe or a double click. Nothing in this class sets it back to true.
        /// </summary>
        private bool isAutoNextPage = true;
        /// <summary>
        /// Set by a user swipe so that SwipeTime never schedules another advance.
        /// </summary>
        private bool isBlockNextPage = false;
        
        /// <summary>
        /// Maximum gap in seconds between two clicks for them to count as a double click.
        /// </summary>
        private float interval = 0.4f;
        private float lastClick = 0;

        // Start is called before the first frame update
        void Start()
        {
            Init();

            Invoke(nameof(OnNextPageAutomatic), timeSwipe);
        }
        
        private void TrackingSlide()
        {
            // No swipe tracking is sent during a flash sale.
            if (FlashSale.isFlashSale())
            {
                return;
            }
            
            MHBLClass.mhbl2Swipe = typeMHBLSwipe;
            
            MHBLClass.Tracking_Normal_MHBL2_Slide_Swipe();
        }
        
        public void CheckSwipeByUser()
        {
            isBlockNextPage = true;
            isAutoNextPage = false;
            CancelInvoke(nameof(OnNextPageAutomatic));
            
            TrackingSlide();
        }

        /// <summary>
        /// Cancels any pending advance, then schedules a new one unless a user swipe has blocked it
        /// or the carousel is on the last page.
        /// </summary>
        public void SwipeTime()
        {
            CancelInvoke(nameof(OnNextPageAutomatic));
            if (isBlockNextPage)
            {
                return;
            }
            if (horizontalScroll.CurrentPage == horizontalScroll.ChildObjects.Length - 1)
            {
                return;
            }
            Invoke(nameof(OnNextPageAutomatic), timeSwipe);
        }

        float getSeconds(System.DateTime _start, System.DateTime _end)
        {
            return (float) (_end - _start).TotalSeconds;
        }
        
        void Init()
        {
            btnPreview?.SetActive(false);
            btnNext?.SetActive(true);
            InitPagination();
        }
        
        public void RegisterCallBack(System.Action<int> _callback)
        {
            this.onClickStepCallback = _callback;
        }
        
        /// <summary>
        /// The first click stores its time and a second click within 0.4 s fires. For example,
        /// lastClick 10.0 and a click at 10.3 gives 10.4 &gt; 10.3, so it fires. A firing click
        /// leaves lastClick unchanged, so a third click before 10.4 fires too.
        /// </summary>
        public void OnClickStepScroll()
        {
            if (lastClick + interval > Time.time)
            {
                this.onClickStepCallback?.Invoke(horizontalScroll.CurrentPage);
                OnPauseNextPageAutomatic();
                
                TrackingSlide();
            }
            else
            {
                lastClick = Time.time;
            }
        }
        
        
        public void OnNextPageAutomatic()
        {
            if (!isAutoNextPage)
            {
                return;
            }
            
            horizontalScroll.CurrentPage += 1;
            horizontalScroll.ChangePage(horizontalScroll.CurrentPage);
            
            InitButton();
            InitPagination();

            // The last page is ChildObjects.Length - 1; with 4 children that is page 3.
            if (horizontalScroll.CurrentPage == horizontalScroll.ChildObjects.Length - 1)
            {
                CancelInvoke(nameof(OnNextPageAutomatic));
                
                // The reset to page 0 runs after 4 s and only if autoplay was not stopped during
                // the wait.
                TaskUtil.Delay(this, () =>
                {
                    if (isAutoNextPage)
                    {
                        horizontalScroll.CurrentPage = 0;
                        horizontalScroll.GoToScreen(0);
                    }
                }, 4);
            }
        }
        
        public void OnPauseNextPageAutomatic()
        {
            isAutoNextPage = false;
        }
        
        public void OnNextPage()
        {
            horizontalScroll.ChangePage(horizontalScroll.CurrentPage + 1);
            
            InitButton();
            InitPagination();
        }
        
        public void OnPreviewPage()
        {
            horizontalScroll.ChangePage(horizontalScroll.CurrentPage - 1);
            
            InitButton();
            InitPagination();
        }

        /// <summary>
        /// Page 0 hides the previous button, the last page hides the next button, and middle pages
        /// show both. Either button may be unassigned.
        /// </summary>
        public void InitButton()
        {
            if (horizontalScroll.CurrentPage == 0)
            {
                btnPreview?.SetActive(false);
                btnNext?.SetActive(true);    
            }
            else
            {
                if (horizontalScroll.CurrentPage == horizontalScroll.ChildObjects.Length - 1)
                {
                    btnNext?.SetActive(false);
                    btnPreview?.SetActive(true);
                }
                else
                {
                    btnNext?.SetActive(true);
                    btnPreview?.SetActive(true);
                }
            }
        }
        
        /// <summary>
        /// The dot at the current page index gets the selected sprite. Every dot is resized to its
        /// sprite's native size because the two sprites may differ in size.
        /// </summary>
        public void InitPagination()
        {
            if (pointPaginations.Count == 0) return;
            
            for (int i = 0; i < pointPaginations.Count; i++)
            {
                if (i == horizontalScroll.CurrentPage)
                {
                    pointPaginations[i].sprite = pagSelect;
                }
                else
                {
                    pointPaginations[i].sprite = pagUnSelect;
                }
                pointPaginations[i].SetNativeSize();
            }
        }
        
        public void OnEndDrag(PointerEventData eventData)
        {
            // Direction of the whole drag, from press point to release point, normalized.
            Vector3 dir = (eventData.position - eventData.pressPosition).normalized;
            
            GetDragDirection(dir);
        }
        
        private DraggedDirection GetDragDirection(Vector3 dragVector)
        {
            float positiveX = Mathf.Abs(dragVector.x);
            float positiveY = Mathf.Abs(dragVector.y);
            DraggedDirection draggedDir;
            // The larger absolute component decides the axis, and ties go to vertical. For
            // example, (0.6, 0.8) gives Up. Only Left or Right counts as a user swipe.
            if (positiveX > positiveY)
            {
                draggedDir = (dragVector.x > 0) ? DraggedDirection.Right : DraggedDirection.Left;
            }
            else
            {
                draggedDir = (dragVector.y > 0) ? DraggedDirection.Up : DraggedDirection.Down;
            }

            if (draggedDir == DraggedDirection.Left || draggedDir == DraggedDirection.Right)
            {
                CheckSwipeByUser();
            }
            
            return draggedDir;
        }
        enum DraggedDirection
        {
            Up,
            Down,
            Right,
            Left
        }
    }
}
