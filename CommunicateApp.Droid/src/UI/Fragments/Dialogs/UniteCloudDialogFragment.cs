/*
 * Shows a full-screen dialog with two buttons and an optional image button. One button calls
 * EndOfLifeService.Instance.OpenUniteCloudUrl and then dismisses; the other two only dismiss. On
 * phones the activity is locked to portrait from OnCreateView until OnDestroyView releases it, and
 * OnDestroyView also raises OnDialogDismissed.
 */
using Android.Graphics;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using static CommunicateApp.Droid.UI.Adapters.ViewHolders.HelpCenterGeneralViewHolder;
using static CommunicateApp.Droid.UI.Adapters.ViewHolders.TwoTitlesViewHolder;
using LanlaZa.Droid.Extensions;
using System;
using Android.Views;
using Android.Runtime;
using Microsoft.Maui.Devices;
using CommunicateApp.Droid.Services;
using CommunicateApp.Droid;

namespace CommunicateApp.Droid.UI.Fragments.Dialogs
{
    public class UniteCloudDialogFragment :  DialogFragment
    {
        /// <summary>
        /// Raised from OnDestroyView rather than from a button handler, so it fires however the
        /// dialog goes away, whether by any of the three buttons or by the dialog being closed some
        /// other way.
        /// </summary>
        public Action OnDialogDismissed { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetStyle(DialogFragment.StyleNormal, 16974124);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // Only phones get the portrait lock. Tablets keep their current orientation, and
            // OnDestroyView makes the same idiom check so it never touches a tablet's setting.
            if(Microsoft.Maui.Devices.DeviceInfo.Current.Idiom == DeviceIdiom.Phone)
            Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

            Android.Views.View view = inflater.Inflate(Resource.Layout.fragment_unitecloud, container, false);

            // Both Buttons are used without a null check, so the layout must contain them; a
            // missing id would fail when Click is attached.
            Button btn_close = view.FindViewById<Button>(Resource.Id.btn_close);
            Button btn_getUnitecloud = view.FindViewById<Button>(Resource.Id.btn_getUnitecloud);

            btn_getUnitecloud.Click += (s, e) => {
                EndOfLifeService.Instance.OpenUniteCloudUrl();
                Dismiss();
            };

            btn_close.Click += (s, e) => {
                Dismiss();
            };

            // The image button is optional in the layout. The null check lets a layout without it
            // still inflate and work with the other two buttons.
            ImageButton imgButtonClose = view.FindViewById<ImageButton>(Resource.Id.imgButtonClose);
            if (imgButtonClose != null)
                imgButtonClose.Click += (s, e) => { Dismiss(); };

			return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Makes the dialog fill the screen.
            if (Dialog.Window != null)
            {
                Dialog.Window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.MatchParent);
                Dialog.Window.SetStatusBarColor(Color.Transparent);
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Setting Unspecified undoes the portrait lock from OnCreateView, so the activity can
            // rotate again once the dialog is gone.
            if (Microsoft.Maui.Devices.DeviceInfo.Current.Idiom == DeviceIdiom.Phone)
                Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
            OnDialogDismissed?.Invoke();
        }
    }

}
