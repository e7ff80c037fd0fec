/*
 * Shows the last page of the order-list guide. It sets a fixed title, subtitle, description and
 * button text, and reports a press of its button through the CloseGuide callback, which the
 * hosting guide sets when it builds this page.
 */
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using System;

namespace CommunicateApp.Droid.UI.Fragments.Guides
{
    public class ClosingGuideFragment : Fragment
    {
        /// <summary>
        /// This is invoked on each button press with no null check, so it must be assigned before
        /// the page can be clicked. The guide assigns its own close path here.
        /// </summary>
        public Action CloseGuide;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.quick_guide_lets_go, container, false);
        }

        public override void OnViewCreated(View inflatedView, Bundle savedInstanceState)
        {
            base.OnViewCreated(inflatedView, savedInstanceState);

            var tvTitle = inflatedView.FindViewById<TextView>(Resource.Id.tvGeneralTitle);
            var tvSubtitle = inflatedView.FindViewById<TextView>(Resource.Id.tvGeneralSubtitle);
            var tvDescription = inflatedView.FindViewById<TextView>(Resource.Id.tvGeneralDescription);
            var btClose = inflatedView.FindViewById<Button>(Resource.Id.bQuickGuideDone);
            tvTitle.SetText(Resource.String.titleClosingGuide);
            tvSubtitle.SetText(Resource.String.messageClosingGuide);
            tvDescription.SetText(Resource.String.descriptionClosingGuide);
            btClose.SetText(Resource.String.btDoneClosingGuide);
            btClose.Click += delegate { CloseGuide(); };
        }
    }
}
