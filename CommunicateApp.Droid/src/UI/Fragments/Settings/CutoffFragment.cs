/*
 * Shows a form sheet that lists cut-off choices, one row per string in the cutoff_options array,
 * and hands the chosen cut-off to the SettingsRefresh receiver when its view is torn down.
 * CreateModels builds the rows, using each string's position as its CutOffDate value and marking
 * as selected the row whose position equals the stored user cut-off. InitLocalizedResources
 * renames the rows in place by position and asks the adapter to redraw. SettingsRefresh must be
 * assigned before the view is destroyed, because OnDestroyView calls it on every teardown.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.UI.Adapters;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.Managers;
using Android.Graphics;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using CommunicateApp.Droid.UI.Custom;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.Droid.Shared.Utils;
using Microsoft.Maui.Devices;

namespace CommunicateApp.Droid.UI.Fragments.Settings
{
    public class CutoffFragment : FormSheetFragment
    {
        private SyncOptionsAdapter _syncOptionsAdapter;
        /// <summary>
        /// Receiver of the final choice; the opener assigns it before showing the sheet, and
        /// OnDestroyView reads it.
        /// </summary>
        public ISettingsRefresh SettingsRefresh;

        private RecyclerView _syncOptionsRecycler;
        private TextView _titleTextView;
        private TextView _chooseSyncTextView;

        /// <summary>
        /// Rebuilt on each view creation; a row's position in this list equals the integer value of
        /// its CutOffDate.
        /// </summary>
        private List<SyncOptionModel> _syncOptions;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var baseView = inflater.Inflate(Resource.Layout.cutoff_fragment, container, false);
            Initialize(baseView);

            return baseView;
        }

        private void Initialize(View inflaterView)
        {
            _titleTextView = inflaterView.FindViewById<TextView>(2131361834);
            _chooseSyncTextView = inflaterView.FindViewById<TextView>(Resource.Id.choose_sync);
            var backImageButton = inflaterView.FindViewById<ImageButton>(Resource.Id.back_button);
            _syncOptionsRecycler = inflaterView.FindViewById<RecyclerView>(Resource.Id.sync_option_recycler);
            // The models must exist before the adapter is built from them on the next step.
            CreateModels();

            _syncOptionsAdapter = new SyncOptionsAdapter(_syncOptions);

            var layoutManager = new LinearLayoutManager(Activity)
            {
                Orientation = LinearLayoutManager.Vertical
            };

            _syncOptionsRecycler.SetLayoutManager(layoutManager);
            _syncOptionsRecycler.SetAdapter(_syncOptionsAdapter);

            backImageButton.Click += BackClick;
        }

        public override void InitLocalizedResources()
        {
            _titleTextView.Text = ResourceContext.Resources?.GetString(Resource.String.menu_cutoff_option);
            _titleTextView.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext,
                Resource.Dimension.headline5_font_size);
            _titleTextView.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

            _chooseSyncTextView.Text = ResourceContext.Resources?.GetString(Resource.String.choose_sync);
            _chooseSyncTextView.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext,
                Resource.Dimension.headline5_font_size);
            _chooseSyncTextView.SetTypeface(Typeface.Monospace, TypefaceStyle.Normal);

            SetOptionsItemsName();
            _syncOptionsAdapter.NotifyDataSetChanged();
        }

        private void CreateModels()
        {
            _syncOptions = new List<SyncOptionModel>();
            // The stored cut-off is compared by integer value with each position to choose the row
            // that starts out selected.
            var cutOff = UserSettingsManager.Instance.Cutoff;

            int index = 0;

            // Example: with three strings and a stored cut-off of value 1, the rows get Date 0, 1
            // and 2, and only the second is Selected. The cast relies on the array order matching
            // the CutOffDate values.
            foreach (var option in ResourceContext.Resources.GetStringArray(Resource.Array.cutoff_options))
            {
                _syncOptions.Add(new SyncOptionModel
                {
                    Date = (CutOffDate)index,
                    Name = option,
                    Selected = index == (int)cutOff
                });

                index++;
            }
        }

        private void SetOptionsItemsName()
        {
            // Re-reads the same array, now possibly in another language, and overwrites names by
            // position. Rows past the array's length keep their old names, and extra strings are
            // ignored.
            string[] names = ResourceContext.Resources.GetStringArray(Resource.Array.cutoff_options);

            for (int i = 0; i < _syncOptions.Count; i++)
            {
                if (i < names.Length)
                {
                    _syncOptions[i].Name = names[i];
                }
            }
        }

        private void BackClick(object sender, EventArgs e)
        {
            Dismiss();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Runs after the base teardown. The selection is handed on only after this step.
            LanlaZa.Mobile.Droid.Shared.Dialogs.PopupStateHandler.RemovePopup(this);

            // The adapter's current SelectedDate is reported on every teardown, including when the
            // user closes the sheet without changing the choice.
            SettingsRefresh.OnCutoffChange(_syncOptionsAdapter.SelectedDate);
        }
    }
}
