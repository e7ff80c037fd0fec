/*
 * Provides a search field built from one layout: an icon, an edit box and a clear button, all
 * inflated into this FrameLayout. Every constructor path runs InitViews, which wires the icon to
 * focus the box and raise the keyboard, and wires the clear button to Reset. The view also watches
 * the box's text, shows the clear button only while it is needed, and passes text and focus
 * changes to the single registered ISearchChangedListener.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using CommunicateApp.Droid.Common;

namespace CommunicateApp.Droid.UI.Custom
{
    public class ClearSearchText : FrameLayout, ITextWatcher, INoCopySpan
    {
        private EditText? _searchEditText;
        private ImageButton? _clearButton;
        private ImageView? _searchIcon;
        private InputMethodManager? _inputMethodManager;
        private ISearchChangedListener? _eventListener;

        public ClearSearchText( Context context ) : this( context, null ) { }

        public ClearSearchText( Context context, IAttributeSet attributeSet ) : this( context, attributeSet, 0 ) { }

        public ClearSearchText( Context context, IAttributeSet attrs, int defStyle ) : base( context, attrs, defStyle )
        {
            InitViews();
        }

        public ClearSearchText( nint intPtr, JniHandleOwnership jniHandleOwnership ) : base( intPtr, jniHandleOwnership )
        {
            InitViews();
        }

        public string? SearchHint
        {
            get => _searchEditText!.Hint;
            set => _searchEditText!.Hint = value;
        }

        private void InitViews()
        {
            // With this as root, the layout is attached here and the returned view is this
            // control, so the lookups below search its children.
            var view = LayoutInflater.From( Context )!.Inflate( R.Layout.UI_SearchView, this )!;
            _inputMethodManager = Context.GetSystemService( Context.InputMethodService ) as InputMethodManager;
            _searchIcon = view.FindViewById<ImageView>( R.Id.searchIcon );
            _searchEditText = view.FindViewById<EditText>( R.Id.searchText );
            _clearButton = view.FindViewById<ImageButton>( R.Id.clearSearchText );
            // Focus is requested before the keyboard is shown, since the input method shows its
            // keyboard for the focused view.
            _searchIcon!.Click += ( sender, e ) =>
            {
                _searchEditText.RequestFocus();
                _inputMethodManager.ShowSoftInput( _searchEditText, ShowFlags.Implicit );
            };
            _clearButton!.Click += ( sender, e ) =>
            {
                Reset();
            };
            _searchEditText.AddTextChangedListener( this );
            SetEditTextFocusChangeDelegate();
        }

        private void SetEditTextFocusChangeDelegate()
        {
            _searchEditText!.FocusChange += ( sender, e ) =>
            {
                _eventListener?.OnFocusChanged( e.HasFocus );
                // When the box gains focus the button shows; when it loses focus the button stays
                // only while the text is longer than one character.
                UpdateClearButton( e.HasFocus || _searchEditText.Text!.Length > 1 );
            };
        }

        /// <summary>
        /// Emptying the text runs the watcher callbacks, so the listener receives the empty text
        /// and the clear button hides before focus and keyboard are dropped.
        /// </summary>
        public void Reset()
        {
            _searchEditText!.Text = string.Empty;
            _searchEditText.ClearFocus();
            _inputMethodManager!.HideSoftInputFromWindow( _searchEditText.WindowToken, HideSoftInputFlags.None );
        }

        /// <summary>
        /// Only one listener is kept: a second call replaces the first, and the listener gets text
        /// changes as well as focus changes.
        /// </summary>
        public void SetFocusChangedListener( ISearchChangedListener eventListener )
        {
            _eventListener = eventListener;
        }

        public void AfterTextChanged( IEditable? s )
        {
            // Reports the box's whole current text rather than the editable passed in.
            _eventListener?.OnTextChanged( _searchEditText!.Text );
        }

        public void BeforeTextChanged( Java.Lang.ICharSequence? s, int start, int count, int after ) { }

        public void OnTextChanged( Java.Lang.ICharSequence? s, int start, int before, int count )
        {
            // The button shows while there is any text and hides once the text is empty.
            UpdateClearButton( s != null && s.Length() > 0 );
        }

        private void UpdateClearButton( bool visible )
        {
            _clearButton!.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
