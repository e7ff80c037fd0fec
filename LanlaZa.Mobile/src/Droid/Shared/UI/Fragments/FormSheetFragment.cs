/*
 * Presents a dialog-style fragment in one of three ways: as a sized popover dialog, as a
 * full-screen fragment added over the activity content with a back-stack entry, or as a plain
 * dialog without animation. Dismiss closes it in the matching way, popping the back stack only in
 * the full-screen case, and enables the presenter button that OnCreate disabled. Localized text
 * goes through the InitLocalizedResources hook, which runs on every resume and on each language
 * change and uses a language-specific ResourceContext. The static LanguageChanged subscription
 * made in OnCreate is removed in OnDestroy.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using System;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.Utils;
using static LanlaZa.Mobile.Droid.Shared.UI.Fragments.FragmentPresenterExtensions;

namespace LanlaZa.Mobile.Droid.Shared.UI.Fragments
{
    /// <summary>
    /// Inherit and override the InitLocalizedResources method.
    /// </summary>
    public class FormSheetFragment : DialogFragment
    {
        /// <summary>
        /// Invoked from OnDestroy, not from Dismiss, so it runs when the fragment is torn down,
        /// whichever way it was closed.
        /// </summary>
        public Action DismissAction;
        public Context ResourceContext { get; set; }
        /// <summary>
        /// Read by OnResume to decide whether the dialog window is styled and sized, and by Dismiss
        /// to choose between dialog dismissal and popping the back stack.
        /// </summary>
        public bool IsPopover { get; private set; }
        /// <summary>
        /// Set only by ShowDialog; makes Dismiss close the fragment as a dialog even though
        /// IsPopover is false.
        /// </summary>
        private bool _shownAsDialog;
        /// <summary>
        /// Disabled in OnCreate and enabled again in Dismiss, so the button stays inactive while
        /// this sheet is open.
        /// </summary>
        public Button PresenterButton { get; set; }
        protected ScreenOrientation ScreenOrientationBefore { get; set; } = (ScreenOrientation)(-1);

        public void Show(FragmentActivity activity, bool showAsPopover, FragmentTransition transition = FragmentTransition.SlideIn)
        {
            // IsPopover has to be set before the fragment reaches OnResume, which reads it.
            IsPopover = showAsPopover;
            if (IsPopover)
            {
                Show(activity.SupportFragmentManager, null);
                PopupStateHandler.AddPopup(this);
            }
            else
            {
                this.ShowFullScreen(activity, transition);
            }

            // Need to set this at opening since fragment base does not recognize app installed language.
            this.ResourceContext = LanguageHelper.CreateLanguageContext(activity);
        }

        /// <summary>
        /// For fragments where we dont want animated transition
        /// </summary>
        public void ShowDialog(FragmentActivity activity)
        {
            IsPopover = false;
            _shownAsDialog = true;
            // Added with an empty tag and no back stack entry, so Dismiss closes it as a dialog
            // rather than popping the back stack.
            activity.SupportFragmentManager.BeginTransaction().Add(this, "").Commit();
            PopupStateHandler.AddPopup(this);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (PresenterButton != null)
            {
                PresenterButton.Enabled = false;
            }
            // Removes the dialog title area; theme 0 keeps the default theme for that style.
            SetStyle((int)DialogFragmentStyle.NoTitle, 0);

            // Need to set this at opening since fragment base does not recognize app installed language.
            this.ResourceContext = LanguageHelper.CreateLanguageContext(Activity);

            // Static event: the subscription keeps this fragment reachable until OnDestroy removes
            // it.
            LanguageHelper.LanguageChanged += OnLanguageChanged;
        }

        public override void OnResume()
        {
            base.OnResume();

            ScreenOrientationBefore = Activity.RequestedOrientation;

            if (IsPopover)
            {
                // Popover only: a tap outside cancels the dialog, the window background turns
                // transparent so only the fragment's layout shows, and the window gets the dialog
                // animation and the size from SetFrameSize.
                Dialog.SetCanceledOnTouchOutside(true);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                Dialog.Window.SetWindowAnimations(Resource.Style.DialogFragmentAnimation);
                SetFrameSize(Dialog.Window);
            }

            // Runs on every resume, so subclasses rebuild their texts each time the fragment comes
            // back to the foreground.
            InitLocalizedResources();
        }

        public override void OnDestroy()
        {
            LanguageHelper.LanguageChanged -= OnLanguageChanged;
            DismissAction?.Invoke();
            base.OnDestroy();
        }

        public override void Dismiss()
        {
            // Popover and ShowDialog instances have no back-stack entry of their own, so they
            // close through the base dialog dismissal.
            if (IsPopover || _shownAsDialog)
            {
                base.Dismiss();
            }
            else
            {
                // Full-screen instances were added with AddToBackStack, so popping the top entry
                // removes the most recently added one; if the fragment is detached, Activity is
                // null and nothing is popped.
                Activity?.SupportFragmentManager.PopBackStack();
            }

            if (PresenterButton != null)
            {
                PresenterButton.Enabled = true;
            }
        }

        private void SetFrameSize(Window window)
        {
            Point size = CalculateDialogWidthHeight();

            // Set the dialog size
            window.SetLayout(size.X, size.Y);
        }

        /// <summary>
        /// Uses the shorter screen side so the popover keeps one size in both orientations; a 1080
        /// by 2340 screen gives 1080, so the dialog is 756 wide and 864 high.
        /// </summary>
        private Point CalculateDialogWidthHeight()
        {
            int screenWidth = Resources.DisplayMetrics.WidthPixels;
            int screenHeight = Resources.DisplayMetrics.HeightPixels;

            int minLength = Math.Min(screenWidth, screenHeight);

            int width = (int)(minLength * 0.7);
            int height = (int)(minLength * 0.8);

            return new Point(width, height);
        }

        /// <summary>
        /// Empty hook for subclasses; when it runs, ResourceContext already matches the current app
        /// language.
        /// </summary>
        public virtual void InitLocalizedResources()
        {
        }

        private void OnLanguageChanged()
        {
            this.ResourceContext = LanguageHelper.CreateLanguageContext(Activity);
            InitLocalizedResources();
        }
    }

    public static class FragmentPresenterExtensions
    {
        public enum FragmentTransition
        {
            Open,
            SlideIn,
            None,
            // Named by callers for their screens; shown like None.
            Replace,
            FlowForward,
            SlideFromBottom,
            MarginUpAndDown
        }

        public static void ShowFullScreen(this Fragment fragment, FragmentActivity activity, FragmentTransition transition = FragmentTransition.SlideIn)
        {
            FragmentTransaction transaction = activity.SupportFragmentManager.BeginTransaction();
            // Open uses the platform open transition, SlideIn uses custom enter, exit, pop-enter
            // and pop-exit animators, and None or any other value adds the fragment without
            // animation.
            switch (transition)
            {
                case FragmentTransition.Open:
                    transaction.SetTransition((int)FragmentTransit.FragmentOpen);
                    break;

                case FragmentTransition.SlideIn:
                    transaction.SetCustomAnimations(
                        Resource.Animator.slide_in_from_right,
                        Resource.Animator.slide_out_to_left,
                        Resource.Animator.slide_in_from_left,
                        Resource.Animator.slide_out_to_right);
                    break;

                case FragmentTransition.None:
                    break;

                default:
                    break;
            }
            // Adds into the activity's root content view rather than replacing it, so the previous
            // screen stays underneath; the back-stack entry lets Back or PopBackStack remove it.
            transaction.Add(global::Android.Resource.Id.Content, fragment).AddToBackStack(null).Commit();
        }
    }
}
