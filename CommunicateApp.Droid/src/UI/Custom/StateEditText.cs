using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Keycode = Android.Views.Keycode;

namespace CommunicateApp.Droid.UI.Custom
{
    // When using either a comment or an annotation, and a user touches the comment, we need to eat the first
    // back press that the keyboard sends, to mimic fullscreen behavior.
    public class StateEditText : EditText
    {
        public StateEditText(Context context) : base(context) { }

        public StateEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler BackPressed;

        /// <summary>
        /// Pre-IME handling sees the back key before the keyboard consumes it to close itself.
        /// </summary>
        public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only key-up is reported, so a single press raises the event once. Returning the base
            // result leaves the key's normal handling in place.
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up)
            {
                BackPressed?.Invoke(this, new EventArgs());
            }

            return base.OnKeyPreIme(keyCode, e);
        }
    }
}
