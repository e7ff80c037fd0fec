/*
 * An expandable list that reports a vertical scroll value to subscribers on each scroll change and
 * on overscroll past the top. It also limits the overscroll distance and lets a ShouldScrollEvent
 * handler veto touch events before the list sees them.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace CommunicateApp.Droid.UI.Custom
{
    public delegate bool ShouldScrollDelegate(MotionEvent e);

    public delegate void ScrolledEventDelegate(object sender, ScrolledEventArgs args);

    public class ScrolledEventArgs : EventArgs
    {
        public int Y { get; set; }

        public int OldY { get; set; }
    }

    public class ExpandableListView : Android.Widget.ExpandableListView
    {
        public int MaxYOverscrollDistance;

        public int CurrentMaxYOverscrollDistance;

        public bool IgnoreScroll;

        public int NewY;

        public int OldY;

        public event ScrolledEventDelegate OnScrolledEvent;
        public event ShouldScrollDelegate ShouldScrollEvent;

        public ExpandableListView(Context context) : base(context)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        protected override void OnScrollChanged(int scrollX, int scrollY, int oldScrollX, int oldScrollY)
        {
            base.OnScrollChanged(scrollX, scrollY, oldScrollX, oldScrollY);

            var firstVisiblePosition = FirstVisiblePosition;
            var view = GetChildAt(0);
            if (view != null)
            {
                // Derived position: first visible row 2 with its top at -30 gives 30 + 2*5000 =
                // 10030. With no child, NewY keeps its previous value.
                NewY = Math.Abs(view.Top) + firstVisiblePosition*5000;
            }
            // Zero, as at the very top, falls back to the raw scrollY.
            if (NewY == 0)
            {
                NewY = scrollY;
            }
            if (OnScrolledEvent == null)
            {
                return;
            }
            // OldY advances only when a subscriber exists, so it holds the last value actually
            // reported.
            OnScrolledEvent(this, new ScrolledEventArgs {Y = NewY, OldY = OldY});
            OldY = NewY;
        }

        protected override bool OverScrollBy(int deltaX, int deltaY, int scrollX, int scrollY, int scrollRangeX, int scrollRangeY,
            int maxOverScrollX, int maxOverScrollY, bool isTouchEvent)
        {
            // Finger-driven overscroll uses the public limit. Otherwise the limit is 90% of the
            // current offset, so scrollY -100 gives 90 and the limit shrinks toward zero.
            var maxYOverscrollDistance = isTouchEvent ? MaxYOverscrollDistance : (int) (Math.Abs(scrollY)*0.9f);
            var result = base.OverScrollBy(deltaX, deltaY, scrollX, scrollY, scrollRangeX, scrollRangeY, maxOverScrollX, maxYOverscrollDistance,
                isTouchEvent);
            // A negative scrollY means the list is pulled above the top, and it is reported as Y
            // with OldY 0.
            if (scrollY < 0 && OnScrolledEvent != null)
            {
                OnScrolledEvent(this, new ScrolledEventArgs {Y = scrollY, OldY = 0});
            }

            return result;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // A false result swallows the event: it is reported handled but never passed to the
            // list. With several handlers, only the last one's result counts.
            if (ShouldScrollEvent != null && !ShouldScrollEvent(e))
            {
                return true;
            }
            return base.DispatchTouchEvent(e);
        }
    }
}
