// Stand-in for Unity UI Extensions' HorizontalScrollSnap (UnityEngine.UI.Extensions): the pages are
// the children of the ScrollRect's content (of its own object when it has no ScrollRect), laid side
// by side one view wide; a page change moves the content at once (no animation) and fires the events.
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(RectTransform))]
    public class HorizontalScrollSnap : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class SelectionChangeStartEvent : UnityEvent { }
        [Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }
        [Serializable] public class SelectionChangeEndEvent : UnityEvent<int> { }

        public int StartingScreen;
        /// <summary>A drag ending this far (screen units) left or right of where it began turns the page.</summary>
        public int FastSwipeThreshold = 100;

        int current;
        bool inited;
        GameObject[] pages;
        SelectionChangeStartEvent startEvent = new SelectionChangeStartEvent();
        SelectionPageChangedEvent pageEvent = new SelectionPageChangedEvent();
        SelectionChangeEndEvent endEvent = new SelectionChangeEndEvent();

        public SelectionChangeStartEvent OnSelectionChangeStartEvent { get => startEvent; set => startEvent = value; }
        public SelectionPageChangedEvent OnSelectionPageChangedEvent { get => pageEvent; set => pageEvent = value; }
        public SelectionChangeEndEvent OnSelectionChangeEndEvent { get => endEvent; set => endEvent = value; }

        public GameObject[] ChildObjects { get { Init(); return Pages(); } }

        /// <summary>Setting a page outside the pages does nothing; a change fires OnSelectionPageChangedEvent
        /// (the content moves with GoToScreen/ChangePage).</summary>
        public int CurrentPage
        {
            get { Init(); return current; }
            set
            {
                Init();
                if (value < 0 || value >= Pages().Length || value == current) return;
                current = value;
                pageEvent.Invoke(current);
            }
        }

        void Start() => Init();

        void Init()
        {
            if (inited) return;
            inited = true;
            int n = Pages().Length;
            current = n == 0 ? 0 : Mathf.Clamp(StartingScreen, 0, n - 1);
            Show(current);
        }

        ScrollRect Scroll => GetComponent<ScrollRect>();
        RectTransform Container { get { var s = Scroll; return s != null && s.content != null ? s.content : null; } }
        RectTransform View
        {
            get
            {
                var s = Scroll;
                return s != null && s.viewport != null ? s.viewport : transform as RectTransform;
            }
        }

        GameObject[] Pages()
        {
            Transform parent = Container != null ? Container : transform;
            var now = parent.Cast<Transform>().Select(t => t.gameObject).Where(g => g != null).ToArray();
            if (pages == null || !now.SequenceEqual(pages))
            {
                pages = now;
                Lay();
                if (current >= pages.Length) current = Math.Max(0, pages.Length - 1);
            }
            return pages;
        }

        float PageWidth => View != null ? View.rect.width : 0;

        // The content is as wide as all the pages; page i is centred at the i-th view width.
        void Lay()
        {
            var c = Container;
            if (c == null || pages.Length == 0) return;
            float w = PageWidth;
            c.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w * pages.Length);
            var r = c.rect;
            for (int i = 0; i < pages.Length; i++)
                if (pages[i].transform is RectTransform rt)
                    rt.anchoredPosition = new Vector2(r.xMin + (i + 0.5f) * w + (rt.pivot.x - 0.5f) * rt.rect.width, rt.anchoredPosition.y);
        }

        // Moves the content so that the page's centre is at the view's centre.
        void Show(int index)
        {
            var c = Container;
            var view = View;
            if (c == null || view == null || index < 0 || index >= pages.Length) return;
            var page = pages[index].transform;
            Vector3 pageCentre = page is RectTransform prt ? prt.TransformPoint(prt.rect.center) : page.position;
            Vector3 viewCentre = view.TransformPoint(view.rect.center);
            c.position += new Vector3(viewCentre.x - pageCentre.x, 0, 0);
        }

        public void GoToScreen(int screenIndex, bool pagination = false)
        {
            Init();
            if (screenIndex < 0 || screenIndex >= Pages().Length) return;
            startEvent.Invoke();
            CurrentPage = screenIndex;
            Show(screenIndex);
            endEvent.Invoke(screenIndex);
        }

        public void ChangePage(int page)
        {
            Init();
            if (page >= 0 && page < Pages().Length) GoToScreen(page);
        }

        public void NextScreen() { if (CurrentPage < Pages().Length - 1) GoToScreen(current + 1); }
        public void PreviousScreen() { if (CurrentPage > 0) GoToScreen(current - 1); }

        public void OnBeginDrag(PointerEventData eventData) => Init();
        public void OnDrag(PointerEventData eventData) { }

        /// <summary>A drag left past the threshold goes to the next page, right to the previous one;
        /// a shorter one returns to the current page.</summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            Init();
            float dx = eventData.position.x - eventData.pressPosition.x;
            int target = current;
            if (dx <= -FastSwipeThreshold) target = Math.Min(current + 1, Pages().Length - 1);
            else if (dx >= FastSwipeThreshold) target = Math.Max(current - 1, 0);
            if (target != current) GoToScreen(target);
            else Show(current);
        }
    }
}
