/*
 * A list row holding two switches with labels, one for background light and one for color versus
 * texture. Each switch change rewrites its label text and alignment, then pushes the new state to
 * OnSliderEvents. OnSliderEvents must therefore be assigned before the user toggles either switch.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using LanlaZa.Mobile.Droid.Shared.Custom;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters
{
    public class ToggleButtons : RecyclerView.ViewHolder
    {
        Context _context;

        public Switch SwitchLight { get; set; }
        AppCompatTextView TextViewLight { get; set; }
        public Switch SwitchColor { get; set; }
        AppCompatTextView TextViewColor { get; set; }
        /// <summary>
        /// Hiding uses Invisible rather than Gone, so the row keeps the space of the switch and its
        /// label. The label copies the switch's visibility.
        /// </summary>
        public bool ColorButtonVisible { 
            set {
                SwitchColor.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
                TextViewColor.Visibility = SwitchColor.Visibility;
            } 
        }

        public ISliderEvents OnSliderEvents;

        public ToggleButtons(View itemView, Context context) : base(itemView) {
            _context = context;
            SwitchLight = itemView.FindViewById<Switch>(Resource.Id.switchFirstTogglingButton);
            SwitchColor = itemView.FindViewById<Switch>(Resource.Id.switchFirstTogglingButtonTexture);

            TextViewLight = itemView.FindViewById<AppCompatTextView>(Resource.Id.tvTogglingButtonOrderTitle);
            TextViewColor = itemView.FindViewById<AppCompatTextView>(Resource.Id.tvTogglingButtonTexture);

            // The labels start with the texts used for the checked state.
            TextViewLight.Text = _context.Resources.GetString(Resource.String.backgroundLight);
            TextViewColor.Text = _context.Resources.GetString(Resource.String.color);

            SwitchLight.CheckedChange += UpdateBackgroundLight;
            SwitchColor.CheckedChange += ShowTexture;
        }

        public bool ColorEnabled { set => SwitchLight.Enabled = value; }

        public bool BackgroundLightEnabled { set => SwitchColor.Enabled = value; }

        void UpdateBackgroundLight(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Checked shows the background-light text aligned left; unchecked shows the gray text
            // aligned right.
            TextViewLight.Text = e.IsChecked ? _context.Resources.GetString(Resource.String.backgroundLight) : _context.Resources.GetString(Resource.String.gray);
            TextViewLight.Gravity = e.IsChecked ? GravityFlags.CenterVertical | GravityFlags.Left : GravityFlags.CenterVertical | GravityFlags.Right;
            OnSliderEvents.BackgroundLightEnabledAnimated = e.IsChecked;
        }

        void ShowTexture(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Checked shows the color text aligned left; unchecked shows the texture text aligned
            // right. Unlike the light switch, this one also asks for the rendering to be
            // refreshed.
            TextViewColor.Text = e.IsChecked ? _context.Resources.GetString(Resource.String.color) : _context.Resources.GetString(Resource.String.texture);
            TextViewColor.Gravity = e.IsChecked ? GravityFlags.CenterVertical | GravityFlags.Left : GravityFlags.CenterVertical | GravityFlags.Right;
            OnSliderEvents.TextureEnabled = e.IsChecked;
            OnSliderEvents.UpdateRendering();
        }
    }
}
