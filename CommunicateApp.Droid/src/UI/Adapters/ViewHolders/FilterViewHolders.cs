/*
 * Provides the holders for a collapsible filter list: a header with a title, an optional details
 * line and an expand button, plus footer and empty holders that carry no state. Tapping the
 * header's button reports the section of its bound TableModel to the callback. It also plays a
 * half-turn animation whose direction follows the header's hidden flag.
 */
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using System;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
    public class FilterHeaderViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        private const int AnimationDuration = 400;
        private const int RotationDegrees = 180;

        private bool _hidden;
        private Action<int> _onTap;

        /// <summary>
        /// Builds a fresh animation on each read: 180 to 0 degrees when hidden, otherwise 0 to 180,
        /// and FillAfter keeps the end angle. When hidden, the 180-degree rotation set by Configure
        /// is zeroed first so the animated angle is not added on top of it.
        /// </summary>
        private RotateAnimation Animation
        {
            get
            {
                if (_hidden && ExpandButton.Rotation > 0)
                {
                    ExpandButton.Rotation = 0;
                }

                return new RotateAnimation(
                    fromDegrees: (_hidden ? RotationDegrees : 0),
                    toDegrees: (_hidden ? 0 : RotationDegrees),
                    ExpandButton.PivotX,
                    ExpandButton.PivotY)
                {
                    Duration = AnimationDuration,
                    RepeatCount = 0,
                    RepeatMode = RepeatMode.Reverse,
                    FillAfter = true,
                    Interpolator = new LinearInterpolator()
                };
            }
        }

        /// <summary>
        /// Must be set before a tap, since OnClick reads its Section.
        /// </summary>
        public TableModel Model { get; set; }

        public TextView Title { get; private set; }

        public TextView DetailsTitle { get; private set; }

        public AppCompatImageButton ExpandButton { get; private set; }

        public FilterHeaderViewHolder(View itemView, Action<int> onTap) : base(itemView)
        {
            _onTap = onTap;
            Title = base.ItemView.FindViewById<TextView>(Resource.Id.titleTextView);
            DetailsTitle = base.ItemView.FindViewById<TextView>(Resource.Id.detailTitle);
            ExpandButton = base.ItemView.FindViewById<AppCompatImageButton>(Resource.Id.imageView4);
            ExpandButton.SetOnClickListener(this);
        }

        public void Configure(string title, string details, bool hidden)
        {
            Title.Text = title;
            DetailsTitle.Text = details;
            // A null or empty details string removes the line from the layout instead of leaving a
            // blank gap.
            DetailsTitle.Visibility = string.IsNullOrEmpty(details) ? ViewStates.Gone : ViewStates.Visible;
            _hidden = hidden;
            ExpandButton.Rotation = (hidden ? RotationDegrees : 0);
        }

        public void OnClick(View v)
        {
            _onTap?.Invoke(Model.Section);
            ExpandButton.StartAnimation(Animation);
            // Flipped after the animation is built, so the animation uses the state from before
            // the tap.
            _hidden = !_hidden;
        }
    }

    class FilterFooterViewHolder : RecyclerView.ViewHolder
    {
        public FilterFooterViewHolder(View itemView) : base(itemView)
        { }
    }

    class EmptyViewHolder : RecyclerView.ViewHolder
    {
        public EmptyViewHolder(View itemView) : base(itemView)
        { }
    }
}
