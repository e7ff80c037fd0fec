/*
 * Invokes PositionChanged each time a RecyclerView's scrolling comes to rest.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace CommunicateApp.Droid.UI.Custom
{
    public class SnapPositionListener : RecyclerView.OnScrollListener
    {
        public Action PositionChanged { get; set; }

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);

            // Only the idle state counts, so dragging and settling never fire the callback.
            if (newState == RecyclerView.ScrollStateIdle)
            {
                PositionChanged?.Invoke();
            }
        }
    }
}
