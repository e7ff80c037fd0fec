/*
 * Header row for notification settings, with a title and a top separator line. The Title setter
 * also applies a 16sp size and the regular font taken from ResourceContext, so ResourceContext
 * must be set before Title.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders.Settings
{
    public class NotificationSettingsHeaderViewHolder : RecyclerView.ViewHolder
    {
        private TextView _titleTextView;
        private View _topSeparator;

        public Android.Content.Context ResourceContext { get; set; }

        public NotificationSettingsHeaderViewHolder(View itemView) : base(itemView)
        {
            _titleTextView = itemView.FindViewById<TextView>(Resource.Id.tvPeriod);

            _topSeparator = itemView.FindViewById<View>(Resource.Id.vTopLine);
        }

        public bool TopSeparatorHidden
        {
            get => _topSeparator.Visibility == ViewStates.Invisible;
            set
            {
                // Uses Invisible rather than Gone, so a hidden line keeps its space and the header
                // height does not change.
                _topSeparator.Visibility = value ? ViewStates.Invisible : ViewStates.Visible;
            }
        }

        public string Title
        {
            get => _titleTextView.Text;
            set
            {
                _titleTextView.Text = value;
                // GetDimension returns an already scaled pixel value, so the unit is Px to avoid
                // scaling it twice.
                _titleTextView.SetTextSize(Android.Util.ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.dimen_16_sp));
                _titleTextView.SetTypeface(FontHelper.RegularFont(ResourceContext), Android.Graphics.TypefaceStyle.Normal);
            }
        }
    }
}
