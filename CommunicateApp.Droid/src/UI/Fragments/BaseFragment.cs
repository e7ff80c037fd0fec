/*
 * Base fragment that keeps a context for the current language and reruns resource setup when the
 * language changes. OnCreate builds the context and subscribes to the shared LanguageChanged
 * event. OnResume and every language change call the overridable InitLocalizedResources. OnDestroy
 * unsubscribes.
 */
using Android.OS;
using Android.Content;
using Android.Views;
using LanlaZa.Mobile.Droid.Shared.Utils;

namespace CommunicateApp.Droid.UI.Fragments
{
    public class BaseFragment : AndroidX.Fragment.App.Fragment

    {

        public BaseFragment()
        {
        }

 

        #region Properties

        public Context ResourceContext { get; set; }
        #endregion
        #region Lifecycle


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Built from the hosting activity. Subclasses read localized resources through this
            // context rather than Activity.
            ResourceContext = LanguageHelper.CreateLanguageContext(Activity);

            LanguageHelper.LanguageChanged += OnLanguageChanged;

        }

        public override void OnResume()
        {
            base.OnResume();

            InitLocalizedResources();
        }

        public override void OnDestroy()
        {
            // Unsubscribe the event handler to prevent memory leaks
            LanguageHelper.LanguageChanged -= OnLanguageChanged;

            base.OnDestroy();
        }

        /// <summary>
        /// Empty by default. Because it runs on every resume as well as on language changes,
        /// overrides must tolerate repeated calls.
        /// </summary>
        public virtual void InitLocalizedResources()
        {
         

        }

        private void OnLanguageChanged()
        {
            // The context is rebuilt before reinitializing, so overrides read resources in the new
            // language.
            ResourceContext = LanguageHelper.CreateLanguageContext(Activity);

            // Reinitialize localized resources when the language changes
            InitLocalizedResources();
        }

        #endregion
    }
}
