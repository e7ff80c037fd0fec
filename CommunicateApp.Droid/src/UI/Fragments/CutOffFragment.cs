/*
 * Shows the cutoff choices from CutoffsArray as a single-select list, preselecting the index
 * derived from the stored cutoff. Taps only move the selection; nothing is applied until the view
 * is destroyed. A changed selection is then converted back to a CutOffDate and handed to
 * SettingsRefresh, which the caller must set first.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Droid.Shared.Adapters;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.DataStructures.Settings;
using CommunicateApp.Droid.UI.Fragments.Settings;

namespace CommunicateApp.Droid.UI.Fragments
{
    public class CutoffFragment : FormSheetFragment
    {
        private CustomSelectAdapter _selectAdapter;
        private int _previousPosition;
        public ISettingsRefresh SettingsRefresh;
        private Android.Widget.ListView _listView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View inflatedView = inflater.Inflate(Resource.Layout.FragmentCutoffSettings, container, attachToRoot: false);

            var btnBack = inflatedView.FindViewById<Android.Widget.ImageButton>(Resource.Id.buttonBack);
            _listView = inflatedView.FindViewById<Android.Widget.ListView>(Resource.Id.listCutOff);

            _selectAdapter = new CustomSelectAdapter(Activity, Resource.Array.CutoffsArray)
            {
                SelectedItem = UserSettingsManager.Instance.Cutoff.CutoffDateToInt()
            };
            // Remember the starting index so OnDestroyView can tell whether a different cutoff was
            // actually picked.
            _previousPosition = _selectAdapter.SelectedItem;
            // The empty header view takes list position 0, so every position ItemClick reports for
            // a cutoff row is one higher than its adapter index.
            _listView.AddHeaderView(new View(Activity));
            _listView.Adapter = _selectAdapter;
            _listView.ItemClick += OnListItemClick;
            btnBack.Click += BackClick;

            return inflatedView;
        }

        private void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            // Subtract one for the header: tapping the first cutoff reports position 1 and selects
            // index 0.
            _selectAdapter.SelectedItem = e.Position - 1;
            _selectAdapter.NotifyDataSetChanged();
        }

        private void BackClick(object sender, EventArgs e)
        {
            this.Dismiss();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            PopupStateHandler.RemovePopup(this);
            /* When popping back out of orders we trigger refresh of Orders, because cutoff date is updated in our app Cache. Just 
            / ask for orders and then we get all orders after cutoff date, without doing users/me grpc request again */

            if (!UserManager.Instance.IsDemoUser && _previousPosition != _selectAdapter.SelectedItem)
            {
                // Reached only for a non-demo user whose final selection differs from the starting
                // one; picking another cutoff and then returning to the original triggers no
                // refresh.
                CutOffDate cutoffDate = _selectAdapter.SelectedItem.IntToCutoffDate();
                SettingsRefresh.OnCutoffChange(cutoffDate);
            }
        }
    }
}
