/*
 * Inflates the toggle-buttons layout into itself and attaches it, so that layout's views become
 * children of this LinearLayout; it adds no behaviour of its own.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using CommunicateApp.Droid.Common;

namespace CommunicateApp.Droid.UI.Custom
{
    public class CustomSwitchItem : LinearLayout
    {
        public CustomSwitchItem(Context context) : this(context, null) { }

        public CustomSwitchItem( Context context, IAttributeSet attributeSet ) : this( context, attributeSet, 0 ) { }

        public CustomSwitchItem( Context context, IAttributeSet attrs, int defStyle ) : base( context, attrs, defStyle )
        {
            InitViews();
        }

        public CustomSwitchItem( nint intPtr, JniHandleOwnership jniHandleOwnership ) : base( intPtr, jniHandleOwnership )
        {
            InitViews();
        }

        private void InitViews()
        {
            // Passing this with attach set to true makes the inflated views children of this
            // layout instead of a detached tree.
            LayoutInflater.From( Context )!.Inflate( R.Layout.UI_ToggleButtons, this, true );
        }
    }
}
