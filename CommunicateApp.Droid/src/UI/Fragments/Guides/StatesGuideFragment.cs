/*
 * Shows the states page of the order-list guide: two copies of one image, each inside a card, with
 * two checkmark images placed over the cards. Placing the checkmarks needs measured view
 * positions. That work is therefore done in a callback posted to the left image, which runs after
 * the view has been laid out.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Fragment.App;

namespace CommunicateApp.Droid.UI.Fragments.Guides
{
    public class StatesGuideFragment : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.quick_guide_states, container, false);
        }

        public override void OnViewCreated(View inflatedView, Bundle savedInstanceState)
        {
            base.OnViewCreated(inflatedView, savedInstanceState);

            var ivLeft = inflatedView.FindViewById<ImageView>(Resource.Id.ivStateLeft);
            var ivRight = inflatedView.FindViewById<ImageView>(Resource.Id.ivStateRight);
            var ivStateLeftCheckmark = inflatedView.FindViewById<ImageView>(Resource.Id.ivStateLeftCheckmark);
            var ivStateRightCheckmark = inflatedView.FindViewById<ImageView>(Resource.Id.ivStateRightCheckmark);
            var rlCheckmarks = inflatedView.FindViewById<RelativeLayout>(Resource.Id.rlStatesCheckmarks);
            var rlBottom = inflatedView.FindViewById<RelativeLayout>(Resource.Id.rlBottom);
            var rlStatesImages = inflatedView.FindViewById<RelativeLayout>(Resource.Id.rlStatesImages);
            var llTexts = inflatedView.FindViewById<LinearLayout>(Resource.Id.llStatesTexts);

            ivLeft.SetImageDrawable(Activity.GetDrawable(Resource.Drawable.quickguide_bottom_bar));
            ivRight.SetImageDrawable(Activity.GetDrawable(Resource.Drawable.quickguide_bottom_bar));

            ivLeft.Post(() => 
            {
                // The margin comes from the unscaled 70 by integer division (70 / 6 = 11) before
                // the size is converted to pixels. At density 2.0 the checkmark becomes 140 px,
                // while the margin stays 11 px.
                int sizeCheckmarks = 70;
                int margin = sizeCheckmarks / 6;
                sizeCheckmarks = (int)(sizeCheckmarks * Resources.DisplayMetrics.Density);

                var cardL = (CardView)ivLeft.Parent;
                var cardR = (CardView)ivRight.Parent;
                var cardParent = (RelativeLayout)cardL.Parent;
                RelativeLayout layoutParent = (RelativeLayout)cardR.Parent;
                // The vertical offset adds the Top of two laid-out containers to the margin, so
                // the checkmarks follow where the images and the bottom area ended up.
                var margin_top = rlStatesImages.Top + rlBottom.Top + margin;

                // Both checkmarks align to the parent's right edge and are placed by their right
                // margin. The right one uses the right card's Left plus the margin. The left one
                // also adds the Right of the left card's parent.
                var paramsR = (RelativeLayout.LayoutParams)ivStateRightCheckmark.LayoutParameters;
                paramsR.AddRule(LayoutRules.AlignParentRight);
                paramsR.TopMargin = margin_top;
                paramsR.Width = sizeCheckmarks;
                paramsR.Height = sizeCheckmarks;
                paramsR.RightMargin = cardR.Left + margin;
                // A new LayoutParams built from the edited one is assigned, so the view picks up
                // the changed values.
                ivStateRightCheckmark.LayoutParameters = new RelativeLayout.LayoutParams(paramsR);

                var paramsL = (RelativeLayout.LayoutParams)ivStateLeftCheckmark.LayoutParameters;
                paramsL.AddRule(LayoutRules.AlignParentRight);
                paramsL.TopMargin = margin_top;
                paramsL.Width = sizeCheckmarks;
                paramsL.Height = sizeCheckmarks;
                paramsL.RightMargin = cardL.Left + cardParent.Right + margin ;
                ivStateLeftCheckmark.LayoutParameters = new RelativeLayout.LayoutParams(paramsL);
            });
        }
    }
}
