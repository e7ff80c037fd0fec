/*
 * Lets the user choose between the default language and a custom language picked from a list. A
 * two-segment stepper sets the mode, and the recycler lists languages only in custom mode. The
 * language service holds the shared state: SelectedLanguageType decides which list is loaded,
 * which segment starts selected and where the footer sits, and LanguageCode records the pick.
 * Flipping the stepper toggles the type, reloads and rebinds the list, moves the footer, and
 * applies the language at once when switching back to default. In custom mode the language is
 * applied only when a row is tapped, and each change also re-runs the app-wide font setup.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Custom;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.Droid.Shared.Utils;
using Microsoft.Maui.Devices;
using Application = Android.App.Application;

namespace CommunicateApp.Droid.UI.Fragments.Settings
{
    public class LanguageSettingsFragment : FormSheetFragment
    {
        /// <summary>
        /// Holds the mode and the chosen code; every handler below reads and writes them here
        /// instead of keeping local copies.
        /// </summary>
        private readonly ILanguageService _languageService = new LanguageService();

        private IList<LanguageOptionModel> _languages;
        private LanguageSettingsAdapter _languageSettingsAdapter;
        private RecyclerView _recyclerView;
        private CustomStepper _stepper;
        private ImageButton _backButton;
        private RelativeLayout _footer;
        private View _separator;
        private TextView _titleTextView;
        private TextView _sectionTitleTextView;
        private TextView _footerTitle;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var inflaterView = inflater.Inflate(Resource.Layout.language_settings_fragment, container, false);

            // Languages are loaded before Initialize because InitLanguages builds the adapter from
            // _languages.
            LoadLanguages();
            Initialize(inflaterView);
            // Texts are applied straight away, after Initialize has found the views they target.
            InitLocalizedResources();

            return inflaterView;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches the back handler that Initialize attached.
            _backButton.Click -= OnBackClick;
        }

        private void Initialize(View inflaterView)
        {
            // On tablets the sheet gets its own background drawable; other devices keep the
            // layout's background.
            if(DeviceInfo.Idiom == DeviceIdiom.Tablet)
                inflaterView.Background = Activity.GetDrawable(Resource.Drawable.form_sheet_background);

            _titleTextView = inflaterView.FindViewById<TextView>(Resource.Id.popup_title);
            _sectionTitleTextView = inflaterView.FindViewById<TextView>(Resource.Id.prefered_text);
            _stepper = inflaterView.FindViewById<CustomStepper>(Resource.Id.stepper);
            _stepper.ValueChanged += Stepper_ValueChanged;
            // The enum's integer value is used as the segment index, so Default and Custom must
            // line up with the first and second segments titled below.
            _stepper.ItemIndexSelected = (int)_languageService.SelectedLanguageType;

            _backButton = inflaterView.FindViewById<ImageButton>(Resource.Id.back_button);
            _backButton.Click += OnBackClick;

            _recyclerView = inflaterView.FindViewById<RecyclerView>(Resource.Id.items_recycler);
            _footer = inflaterView.FindViewById<RelativeLayout>(Resource.Id.footer_relative_layout);
            _separator = inflaterView.FindViewById<View>(Resource.Id.horizontal_separator);

            _footerTitle = inflaterView.FindViewById<TextView>(Resource.Id.available_lang_txt);

            DividerItemDecoration itemDecoration = new DividerItemDecoration(_recyclerView.Context, DividerItemDecoration.Vertical);

            // Replaces the divider's default look with a drawable taken from resources.
            itemDecoration.Drawable = Resources.GetDrawable(2131230944, null);
            _recyclerView.AddItemDecoration(itemDecoration);

            // The adapter is created and attached first, then MoveFooter places the footer for the
            // starting mode.
            InitLanguages();
            MoveFooter();

            var layoutManager = new LinearLayoutManager(Context)
            {
                Orientation = LinearLayoutManager.Vertical
            };

            _recyclerView.SetLayoutManager(layoutManager);
        }

        public override void InitLocalizedResources()
        {
            _titleTextView.Text = ResourceContext.Resources?.GetString(Resource.String.language_settings_menu_title);
            // The dimension is read in pixels and passed with the Px unit, so no further scaling
            // applies; the stepper below converts to sp instead.
            _titleTextView.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.headline5_font_size));
            _titleTextView.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

            _sectionTitleTextView.Text = ResourceContext.Resources?.GetString(Resource.String.preferred_language);
            _sectionTitleTextView.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.detail_text_size));
            _sectionTitleTextView.SetTypeface(Typeface.Monospace, TypefaceStyle.Normal);

            _stepper.TitleSegment1 = ResourceContext.Resources?.GetString(Resource.String.default_language);
            _stepper.TitleSegment2 = ResourceContext.Resources?.GetString(Resource.String.custom_language);
            _stepper.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext, Resource.Dimension.navigation_item_font_size);
            _stepper.Typeface = Typeface.Monospace;

            _footerTitle.Text = ResourceContext.Resources?.GetString(Resource.String.available_languages);
            _footerTitle.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.detail_text_size));
            _footerTitle.SetTypeface(Typeface.SansSerif, TypefaceStyle.Normal);
        }

        private void OnBackClick(object sender, EventArgs e)
        {
            Dismiss();
        }

        private void Stepper_ValueChanged()
        {
            // The event carries no value, so the mode is flipped from the stored type. This stays
            // in step only while every stepper change means exactly one switch between the two
            // segments.
            _languageService.SelectedLanguageType = _languageService.SelectedLanguageType == LanguageType.Default ? LanguageType.Custom : LanguageType.Default;

            if (_languageService.SelectedLanguageType == LanguageType.Default)
            {
                // Switching back to default clears the custom code before the language is applied
                // below.
                _languageService.LanguageCode = null;
            }

            // Reloads the list, hands it to the existing adapter and re-anchors the footer; in
            // default mode the new list is empty.
            LoadLanguages();
            RefreshLanguages();
            MoveFooter();

            // Entering custom mode changes nothing yet; the language changes only once a row is
            // picked in OnItemSelected.
            if (_languageService.SelectedLanguageType == LanguageType.Default)
            {
                ChangeLanguage();
            }
        }

        private void InitLanguages()
        {
            _languageSettingsAdapter = new LanguageSettingsAdapter(_languages, OnItemSelected);

            _recyclerView.SetAdapter(_languageSettingsAdapter);
        }

        private void LoadLanguages()
        {
            if (_languageService.SelectedLanguageType == LanguageType.Default)
            {
                // Default mode has no choices, so an empty list is used instead of null and the
                // adapter still gets a list.
                _languages = new List<LanguageOptionModel>();
            }
            else
            {
                _languages = _languageService.GetLanguages();
            }
        }

        private void OnItemSelected(LanguageOptionModel languageSelected)
        {
            // Stores the picked code, redraws every row so the selection can move, and then
            // applies the language.
            _languageService.LanguageCode = languageSelected.Code;
            _languageSettingsAdapter.NotifyDataSetChanged();

            ChangeLanguage();
        }

        private void ChangeLanguage()
        {
            // Applies the stored choice to the activity, then re-runs font setup for the whole
            // application.
            LanguageHelper.ChangeLanguage(Activity);
            ApplicationUISetup.SetupFonts(MyApplication.Instance);
        }

        private void RefreshLanguages()
        {
            _languageSettingsAdapter.UpdateLanguages(_languages);
            _languageSettingsAdapter.NotifyDataSetChanged();
        }

        private void MoveFooter()
        {
            // The cast requires the footer's parent to be a RelativeLayout.
            RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)_footer.LayoutParameters;

            // Default mode: the footer follows the list container and the separator is hidden but
            // keeps its space. Custom mode: the footer is pinned to the bottom and the separator
            // is shown. Each branch removes the other branch's rule so the two rules never both
            // apply.
            if (_languageService.SelectedLanguageType == LanguageType.Default)
            {
                layoutParams.AddRule(LayoutRules.Below, Resource.Id.languages_list_container);
                layoutParams.RemoveRule(LayoutRules.AlignParentBottom);
                _separator.Visibility = ViewStates.Invisible;
            }
            else
            {
                layoutParams.AddRule(LayoutRules.AlignParentBottom);
                layoutParams.RemoveRule(LayoutRules.Below);
                _separator.Visibility = ViewStates.Visible;
            }

            // Reassigning the params makes the footer pick up the changed rules.
            _footer.LayoutParameters = layoutParams;
        }
    }
}
