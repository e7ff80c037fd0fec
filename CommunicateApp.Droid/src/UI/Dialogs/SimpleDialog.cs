/*
 * Wraps an AlertDialog in a DialogFragment with a title, a message and up to two buttons. It
 * forwards button clicks, cancel and explicit dismiss to an ISimpleDialogsListener. OnCreateDialog
 * adds a button only when its label is non-empty, and OnStart then colours and sizes whichever
 * buttons exist and centres the message. Button clicks arrive in OnClick, which routes them by the
 * platform's which code.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace CommunicateApp.Droid.UI.Dialogs
{
	public interface ISimpleDialogsListener
	{
		void SimpleDismiss( int index );
		void SimpleCancel( IDialogInterface dialog, int index );
		void SimplePositiveClick( IDialogInterface dialog );
		void SimpleNegativeClick( IDialogInterface dialog );
		void SimpleNeutralClick( IDialogInterface dialog );
	}

	public class SimpleDialog : AndroidX.Fragment.App.DialogFragment, IDialogInterfaceOnClickListener
	{
		public const int DISMISS = 1;

		/// <summary>
		/// The three click codes equal Android's DialogInterface button constants, so they serve
		/// both for GetButton and for matching which; DISMISS and BUTTON_CANCEL are this class's
		/// own codes sent to the listener.
		/// </summary>
		public const int BUTTON_CANCEL = 0;
		public const int BUTTON_CLICK_POSITIVE = -1;
		public const int BUTTON_CLICK_NEGATVE = -2;
		public const int BUTTON_CLICK_NEUTRAL = -3;

		private ISimpleDialogsListener _simpleDialogListener;
		private float _fontSize;

		/// <summary>
		/// Read in OnStart as scaled pixels for both button labels, so it must be set before the
		/// dialog starts.
		/// </summary>
		public float FontSize
		{
			get { return _fontSize; }
			set { _fontSize = value; }
		}

		string _title = "";
		string _message = "";
		string _positive = "";
		string _negative = "";

		/// <summary>
		/// Leaves the listener null, so any click made through this constructor throws; dismiss and
		/// cancel are not reported.
		/// </summary>
		public SimpleDialog()
		{
		}

		public SimpleDialog( string title, string message, string positive, string negative, ISimpleDialogsListener listener )
		{
			_title = title;
			_message = message;
			_positive = positive;
			_negative = negative;
			_simpleDialogListener = listener;
		}

		/// <summary>
		/// The dialog can be cancelled with the back key or by touching outside; both end in
		/// OnCancel.
		/// </summary>
		public override Dialog OnCreateDialog( Bundle savedInstanceState )
		{
			AlertDialog.Builder builder = new AlertDialog.Builder( Activity );
			builder.SetTitle( _title );
			builder.SetMessage( _message );
			if( !TextUtils.IsEmpty( _positive ) )
			{
				builder.SetPositiveButton( _positive, this );
			}
			if( !TextUtils.IsEmpty( _negative ) )
			{
				builder.SetNegativeButton( _negative, this );
			}

			AlertDialog dialog = builder.Create();
			dialog.SetCanceledOnTouchOutside( true );
			Cancelable = true;

			return dialog;
		}

		public override void OnCreate( Bundle savedInstanceState )
		{
			base.OnCreate( savedInstanceState );
		}

		public override void OnStart()
		{
			base.OnStart();

			// GetButton returns null for a button that was not added, so such a button is not
			// styled.
			TextView positiveButton = (TextView)( (AlertDialog)Dialog ).GetButton( BUTTON_CLICK_POSITIVE );
			if( positiveButton != null )
			{
				// Both buttons share the same colour and size but differ in typeface: monospace
				// for positive, serif for negative.
				positiveButton.SetTextColor( Color.ParseColor( "#d0004c" ) );
				positiveButton.SetTypeface( Typeface.Monospace, TypefaceStyle.Normal );
				positiveButton.SetTextSize( ComplexUnitType.Sp, _fontSize );
			}

			TextView negativeButton = (TextView)( (AlertDialog)Dialog ).GetButton( BUTTON_CLICK_NEGATVE );
			if( negativeButton != null )
			{
				negativeButton.SetTextColor( Color.ParseColor( "#d0004c" ) );
				negativeButton.SetTypeface( Typeface.Serif, TypefaceStyle.Normal );
				negativeButton.SetTextSize( ComplexUnitType.Sp, _fontSize );
			}

			// Android.Resource.Id.Message is the AlertDialog's built-in message view.
			TextView msgTxt = (TextView)Dialog.FindViewById( Android.Resource.Id.Message );
			msgTxt.Gravity = GravityFlags.Center;
		}
		
		/// <summary>
		/// Reports DISMISS only when Dismiss is called on this fragment.
		/// </summary>
		public override void Dismiss()
		{
			base.Dismiss();
			_simpleDialogListener?.SimpleDismiss( DISMISS );
		}

		/// <summary>
		/// A cancel by the back key or an outside touch reaches the listener with BUTTON_CANCEL, 0.
		/// </summary>
		public override void OnCancel( IDialogInterface dialog )
		{
			base.OnCancel( dialog );
			_simpleDialogListener?.SimpleCancel( dialog, BUTTON_CANCEL );
		}

		public void OnClick(IDialogInterface dialog, int which)
		{
			// For example, the positive button sends -1 and calls SimplePositiveClick; any value
			// outside the listed codes is reported as a cancel.
			switch( which )
			{
				case BUTTON_CLICK_POSITIVE:
					_simpleDialogListener.SimplePositiveClick( dialog );
					break;
				case BUTTON_CLICK_NEGATVE:
					_simpleDialogListener.SimpleNegativeClick( dialog );
					break;
				case BUTTON_CLICK_NEUTRAL:
					_simpleDialogListener.SimpleNeutralClick( dialog);
					break;
				case DISMISS:
					_simpleDialogListener.SimpleDismiss( which );
					break;
				default:
					_simpleDialogListener.SimpleCancel( dialog, BUTTON_CANCEL );
					break;
			}
		}
	}
}
