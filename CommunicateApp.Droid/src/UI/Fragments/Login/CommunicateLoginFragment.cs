/*
 * Extends the shared login screen only to swap in an app-specific logo once the base view has been
 * built.
 */
using Android.Views;
using CommunicateStyle;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments.Login;
using LanlaZa.Mobile.Droid.Shared.Utils;
using LanlaZa.Droid.Extensions;

namespace CommunicateApp.Droid.UI.Fragments.Login
{
    using Android.Graphics.Drawables;
    using Android.OS;

    public class CommunicateLoginFragment : LoginFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var inflatedView = base.OnCreateView(inflater, container, savedInstanceState);

            // The logo is set after base.OnCreateView returns, so the view the base class inflates
            // already exists when SetLogo runs.
            InitUI();

            return inflatedView;
        }

        private void InitUI()
        {
            // The drawable is resolved through the host activity, so the fragment must be attached
            // when this runs.
            Drawable logo = Activity.GetDrawable(Styles.LogoResource);
            SetLogo(logo);
        }
    }
}
