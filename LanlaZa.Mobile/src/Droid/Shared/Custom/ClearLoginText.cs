/*
 * Builds a single-line text field with a clear button from the clear_login_text layout. The button
 * is shown while the field has text, and it is hidden when the field loses focus or is emptied.
 * The control registers itself as the field's text watcher so that each edit updates the button,
 * and pressing the button empties the field. Text, EditText and ClearButton expose the inner views
 * to callers.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using LanlaZa.Mobile.Droid.Shared.UI;

namespace LanlaZa.Mobile.Droid.Shared.Custom
{
    public class ClearLoginText : FrameLayout, ITextWatcher, INoCopySpan
    {
        EditText _loginEditText;
        ImageButton _clearImageButton;

        public ClearLoginText(Context context) : this(context, null)
        {
            
        }

        public ClearLoginText(Context context, IAttributeSet attributeSet) : this(context, attributeSet, 0)
        {
            
        }

        public ClearLoginText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            // Every constructor path runs InitViews, because the inner views and handlers exist
            // only after it.
            InitViews();
        }

        public ClearLoginText(System.IntPtr intPtr, JniHandleOwnership jniHandleOwnership) : base(intPtr, jniHandleOwnership)
        {
            InitViews();
        }

        void InitViews()
        {
            // Inflating with this as the root attaches the layout's children to this FrameLayout,
            // so the lookups below search this control.
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.clear_login_text, this);
            _loginEditText = view.FindViewById<EditText>(Resource.Id.etText);
            _clearImageButton = view.FindViewById<ImageButton>(Resource.Id.btnClear);
            // Starts hidden because the field starts empty.
            _clearImageButton.Visibility = ViewStates.Invisible;

            _loginEditText.SetSingleLine();
            _loginEditText.FocusChange += (sender, e) =>
            {
                // Gaining focus with text already present shows the button, and every other focus
                // change, including losing focus, hides it.
                if (e.HasFocus && _loginEditText.Text.Length > 0)
                {
                    _clearImageButton.Visibility = ViewStates.Visible;
                    return;
                }
                _clearImageButton.Visibility = ViewStates.Invisible;
            };

            _clearImageButton.Click+= (sender, e) =>
            {
                // Clearing the text also raises OnTextChanged with length 0, which hides the
                // button as well.
                _loginEditText.Text = string.Empty;
                _clearImageButton.Visibility = ViewStates.Invisible;
            };

            _loginEditText.AddTextChangedListener(this);
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
           
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            // Runs on every edit, whether or not the field has focus, so text set by code also
            // shows the button.
            _clearImageButton.Visibility = s.Length() > 0 ? ViewStates.Visible : ViewStates.Invisible;
        }

        /// <summary>
        /// Reads the inner field each time, so it always returns the current text.
        /// </summary>
        public string Text => _loginEditText.Text;

        public EditText EditText => _loginEditText;

        public ImageButton ClearButton => _clearImageButton;
    }
}
