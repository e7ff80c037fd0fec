/*
 * Shows a list of sync cut-off options, one holder per option, and keeps a single option selected.
 * Each holder gets the private Update method as its tap callback, and SelectedDate reads the
 * choice back out.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Managers;

namespace CommunicateApp.Droid.UI.Adapters
{
    public class SyncOptionModel
    {
        public CutOffDate Date { get; set; }
        public string Name { get; set; }
        public bool Selected { get; set; }
    }

    public class SyncOptionsAdapter : RecyclerView.Adapter
    {
        private FragmentActivity _activity;
        private List<SyncOptionModel> _options;
        /// <summary>
        /// Returns the first selected option's date, or the cut-off stored in UserSettingsManager
        /// when no option is selected.
        /// </summary>
        public CutOffDate SelectedDate =>
            _options.Where(option => option.Selected == true).FirstOrDefault()?.Date
            ?? UserSettingsManager.Instance.Cutoff;

        public SyncOptionsAdapter(List<SyncOptionModel> options)
        {
            _options = options;
        }

        private void Update(SyncOptionModel optionModel)
        {
            _options.ForEach(model => { model.Selected = false; });
            // Indexes by the numeric CutOffDate value, so the options list must be ordered by that
            // value: a date with value 2 selects _options[2].
            _options[(int)optionModel.Date].Selected = true;
            NotifyDataSetChanged();
        }

        public override int ItemCount => _options.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is SyncOptionsViewHolder syncOptionHolder)
            {
                syncOptionHolder.OptionModel = _options[position];
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_sync_option, parent, false);
            return new SyncOptionsViewHolder(view, Update);
        }
    }
}
