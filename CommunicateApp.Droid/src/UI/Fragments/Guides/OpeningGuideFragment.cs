/*
 * Shows the opening welcome page of the order-list guide. It inflates a layout from the shared
 * library's resources and fills its image and three texts from this app's resources.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace CommunicateApp.Droid.UI.Fragments.Guides
{
    public class OpeningGuideFragment : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout and view ids come from the shared library's Resource class, while the
            // drawable and strings below come from the app's own Resource class.
            return inflater.Inflate(LanlaZa.Mobile.Droid.Shared.Resource.Layout.quick_guide_custom, container, false);
        }

        public override void OnViewCreated(View inflatedView, Bundle savedInstanceState)
        {
            base.OnViewCreated(inflatedView, savedInstanceState);

            var ivGuide = inflatedView.FindViewById<ImageView>(LanlaZa.Mobile.Droid.Shared.Resource.Id.ivGuide);
            var tvTitle = inflatedView.FindViewById<TextView>(LanlaZa.Mobile.Droid.Shared.Resource.Id.tvQuickGuideTitle);
            var tvSubtitle = inflatedView.FindViewById<TextView>(LanlaZa.Mobile.Droid.Shared.Resource.Id.tvQuickGuideSubtitle);
            var tvDescription = inflatedView.FindViewById<TextView>(LanlaZa.Mobile.Droid.Shared.Resource.Id.tvQuickGuideDescription);

            // Loads the drawable through the hosting Activity, so the fragment must be attached
            // when its view is created.
            ivGuide.SetImageDrawable(Activity.GetDrawable(Resource.Drawable.quickguide_welcome));
            tvTitle.SetText(Resource.String.titleWelcomeGuide);
            tvSubtitle.SetText(Resource.String.messageWelcomeGuide);
            tvDescription.SetText(Resource.String.descriptionWelcomeGuide);
        }
    }
}
