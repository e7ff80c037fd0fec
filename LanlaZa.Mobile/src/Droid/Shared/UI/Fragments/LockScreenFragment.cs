/*
 * Covers the activity with a blurred snapshot of its current content so the views beneath cannot
 * be used, and pins the screen orientation while active. Show runs from OnViewCreated and falls
 * back to a gray background if capture or blur fails. Dismiss releases the orientation lock and
 * removes the fragment.
 */
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using LanlaZa.Mobile.Droid.Shared.Custom;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;
using System;

namespace LanlaZa.Mobile.Droid.Shared.UI.Fragments
{
    /// <summary>
    /// Shadow of the main content. User cant interact with views.
    /// </summary>
    public class LockScreenFragment : Fragment
    {
        public bool IsActive { get; private set; }

        /// <summary>
        /// Blur radius handed to BlurredTransformation.
        /// </summary>
        private readonly int _intensity = 25;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.lock_screen_fragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Show();
        }

        private void Show()
        {
            // Skips the work when the fragment is not attached, since Activity is needed below.
            if (!IsAdded)
            {
                return;
            }

            IsActive = true;
            try
            {
                // Locks to whichever of portrait or landscape is current, so the screen does not
                // rotate under the captured snapshot.
                Activity.RequestedOrientation = (Activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait) ?
                    ScreenOrientation.Portrait :
                    ScreenOrientation.Landscape;

                // Captures the activity content as drawn at this moment; any exception from
                // capture or blur lands in the catch below.
                View.Background = new BitmapDrawable(Activity.Resources, BuildBlur(Activity.FindViewById(Android.Resource.Id.Content), _intensity));
            }
            catch (Exception)
            {
                Console.WriteLine("Lock screen failed. Will show gray background.");
                View.SetBackgroundResource(Resource.Color.tintGray);
            }
        }

        private Bitmap BuildBlur(View rootView, float intensity)
        {
            try
            {
                Bitmap screenShot = ImageHelpers.TakeScreenshot(rootView, rootView.Width, rootView.Height);
                BlurredTransformation blurTransform = new BlurredTransformation(false)
                {
                    Radius = intensity
                };

                return blurTransform.Transform(screenShot);
            }
            catch (Exception)
            {
                Console.WriteLine("Blur generation failed.");
                // Rethrows after logging so Show can apply its gray fallback.
                throw;
            }
        }

        public void Dismiss()
        {
            if (!IsAdded)
            {
                return;
            }

            IsActive = false;
            // Resets to Unspecified, not to an orientation that was set before Show.
            Activity.RequestedOrientation = ScreenOrientation.Unspecified;
            Activity.SupportFragmentManager.BeginTransaction().Remove(this).Commit();
        }
    }
}
