/*
 * Lets the user choose between following the device language and picking a specific one. A
 * two-segment stepper flips the language service between Device and Custom, and a recycler view
 * lists selectable languages only in Custom mode. The list held in _languages feeds the adapter,
 * and MoveFooter repositions the footer to match the mode. Choosing a language, or switching back
 * to Device, hands the activity to LanguageHelper and stores the selected index in the intent,
 * where ScrollToSelectedItem reads it.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Widget;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Custom;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.Droid.Shared.Utils;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;
using Action = System.Action;

namespace CommunicateApp.Droid.UI.Activities
{
    [Activity(Theme = "@style/AppTheme")]
    public class LanguageSettingsActivity : FragmentActivity
    {
        /// <summary>
        /// This is a new service instance per activity, and every mode and language value read or
        /// written here goes through it.
        /// </summary>
        private readonly ILanguageService _languageService = new LanguageService();

        private IList<LanguageOptionModel> _languages;
        private LanguageSettingsAdapter _languageSettingsAdapter;
        private RecyclerView _recyclerView;
        private CustomStepper _stepper;
        private ImageButton _backButton;
        private RelativeLayout _footer;
        private View _separator;
        private int _indexSelected;
        private TextView _titleTextView;
        private TextView _sectionTitleTextView;
        private TextView _footerTitle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CommunicateApp_p3s_mobile_apps_activity_languageSettings);

            // Languages load before Initialize because InitLanguages builds the adapter from
            // _languages. Localized texts come last because they need the views that Initialize
            // looks up.
            LoadLanguages();
            Initialize();
            InitLocalizedResources();
        }

        private void Initialize()
        {
            _titleTextView = FindViewById<TextView>(Resource.Id.p3s_mobile_apps_language_settings_title);
            _sectionTitleTextView = FindViewById<TextView>(Resource.Id.p3s_mobile_apps_language_settings_section_title);
            _stepper = FindViewById<CustomStepper>(Resource.Id.p3s_mobile_apps_language_settings_stepper);
            _stepper.ValueChanged += Stepper_ValueChanged;
            // The enum value is cast straight to a segment index, so the stepper's segment order
            // has to match the LanguageType values.
            _stepper.ItemIndexSelected = (int)_languageService.SelectedLanguageType;
            _backButton = (ImageButton)FindViewById(Resource.Id.p3s_mobile_apps_language_settings_back_button);
            _backButton.Click += OnBackClick;
            _recyclerView = (RecyclerView)FindViewById(Resource.Id.p3s_mobile_apps_language_settings_recyclerview);
            _footer = (RelativeLayout)FindViewById(Resource.Id.p3s_mobile_apps_language_settings_footer);
            _separator = FindViewById(Resource.Id.p3s_mobile_apps_language_settings_separator);
            _footerTitle = FindViewById<TextView>(Resource.Id.p3s_mobile_apps_language_settings_footer_subtitle);

            var dividerItemDecoration = new DividerItemDecoration(_recyclerView.Context,DividerItemDecoration.Vertical);
            dividerItemDecoration.Drawable = Resources.GetDrawable(Resource.Drawable.p3s_mobile_apps_divider,null);

            _recyclerView.AddItemDecoration(dividerItemDecoration);

            InitLanguages();
            MoveFooter();

            _recyclerView.SetLayoutManager(new LinearLayoutManager(this)
            {
                Orientation = LinearLayoutManager.Vertical
            });
            
            ScrollToSelectedItem();
        }

        private void InitLocalizedResources()
        {
            _titleTextView.Text = Resources?.GetString(Resource.String.p3s_mobile_apps_language_settings_activity_title);
            _sectionTitleTextView.Text = Resources?.GetString(Resource.String.p3s_mobile_apps_language_settings_section_texts_label);
            _stepper.TitleSegment1 = Resources?.GetString(Resource.String.p3s_mobile_apps_common_language_settings_language_settings_option);
            _stepper.TitleSegment2 = Resources?.GetString(Resource.String.p3s_mobile_apps_common_editing_conflict_situation_options);
            _footerTitle.Text = Resources?.GetString(Resource.String.p3s_mobile_apps_language_settings_section_footer_label);
        }
        
        private void ScrollToSelectedItem()
        {
            // The extra exists only after ReloadActivity has written it to this intent; without
            // it, the list keeps its initial position.
            if (Intent.HasExtra("_indexSelected"))
            {
                var index = Intent.GetIntExtra("_indexSelected", 0);
                _recyclerView.ScrollToPosition(index);
            }
        }

        private void OnBackClick(object sender, System.EventArgs e)
        {
            Finish();
        }

        protected override void AttachBaseContext(Context @base)
        {
            // Wrapping the base context here, before any resource is read, makes this activity's
            // string lookups go through the context that LanguageHelper builds.
            base.AttachBaseContext(LanguageHelper.CreateLanguageContext(@base));
        }

        void Stepper_ValueChanged()
        {
            // The handler ignores which segment was tapped and simply flips the mode, so each
            // ValueChanged has to correspond to a real segment change. Going to Device also clears
            // the stored language code.
            _languageService.SelectedLanguageType = _languageService.SelectedLanguageType == LanguageType.Device
                    ? LanguageType.Custom
                    : LanguageType.Device;

            if (_languageService.SelectedLanguageType == LanguageType.Device)
            {
                _languageService.LanguageCode = null;
            }

            LoadLanguages();
            RefreshLanguages();
            MoveFooter();

            // Only the switch to Device reloads right away. In Custom mode the reload waits for
            // OnItemSelected, after the user picks a language.
            if (_languageService.SelectedLanguageType == LanguageType.Device)
            {
                ReloadActivity();
            }
        }

        private void InitLanguages()
        {
            _languageSettingsAdapter = new LanguageSettingsAdapter(_languages, OnItemSelected);

            _recyclerView.SetAdapter(_languageSettingsAdapter);
        }

        private void LoadLanguages()
        {
            // Device mode shows an empty list instead of hiding the recycler view, so the adapter
            // always receives a non-null list.
            if(_languageService.SelectedLanguageType == LanguageType.Device)
            {
                _languages = new List<LanguageOptionModel>();
            }
            else
            {
                _languages = _languageService.GetLanguages();
            }
        }

        private void OnItemSelected(LanguageOptionModel languageSelected)
        {
            _languageService.LanguageCode = languageSelected.Code;
            // IndexOf finds the position only if the model is one of the instances in _languages,
            // which holds because the adapter was built from that list.
            _indexSelected = _languages.IndexOf(languageSelected);

            ReloadActivity();
        }

        private void RefreshLanguages()
        {
            _languageSettingsAdapter.UpdateLanguages(_languages);
            _languageSettingsAdapter.NotifyDataSetChanged();
        }

        private void MoveFooter()
        {
            var layout = (RelativeLayout.LayoutParams)_footer.LayoutParameters;

            // In Device mode the footer sits directly under the empty list, with the separator
            // hidden but still taking space. In Custom mode the footer is pinned to the parent's
            // bottom and the separator is shown. Each branch removes the other branch's rule, so
            // the two rules never apply together.
            if (_languageService.SelectedLanguageType == LanguageType.Device)
            {
                layout.AddRule(LayoutRules.Below, Resource.Id.p3s_mobile_apps_language_settings_recyclerview);
                layout.RemoveRule(LayoutRules.AlignParentBottom);
                _separator.Visibility = ViewStates.Invisible;
            }
            else
            {
                layout.AddRule(LayoutRules.AlignParentBottom);
                layout.RemoveRule(LayoutRules.Below);
                _separator.Visibility = ViewStates.Visible;
            }

            // Reassigning the parameters makes the footer lay out again with the changed rules.
            _footer.LayoutParameters = layout;
        }

        private void ReloadActivity()
        {
            LanguageHelper.ChangeLanguage(this);
            ApplicationUISetup.SetupFonts(MyApplication.Instance);

			// Storing the index on the activity's own intent lets ScrollToSelectedItem find it
			// when the activity is created again from that intent.
			Intent.PutExtra("_indexSelected", _indexSelected);
        }
    }
}
