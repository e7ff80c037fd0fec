/*
 * Binds a sync option row. Setting OptionModel writes the name and styles it bold when Selected,
 * regular otherwise. A row tap hands the bound model to onSelectOption; the holder does not change
 * the selection itself.
 */
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using LanlaZa.Mobile.Apps.Shared.Models;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
    public class SyncOptionsViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        private SyncOptionModel _model;
        private Action<SyncOptionModel> _onSelectOption;

        public SyncOptionModel OptionModel
        {
            get => _model;
            set
            {
                _model = value;

                Update();
            }
        }

        public TextView OptionName { get; set; }

        public SyncOptionsViewHolder(View itemView, Action<SyncOptionModel> onSelectOption) : base(itemView)
        {
            _onSelectOption = onSelectOption;

            OptionName = ItemView.FindViewById<TextView>(Resource.Id.tvTitle);

            ItemView.SetOnClickListener(this);
        }

        private void Update()
        {
            OptionName.Text = OptionModel.Name;
            // A text appearance style can carry its own text size, so the size is set after it. In
            // the reverse order the style would override the 16sp dimension.
            TextViewCompat.SetTextAppearance(OptionName, OptionModel.Selected ? Resource.Style.SubtitleBold : Resource.Style.Subtitle);
            // Px because GetDimension already returns pixels.
            OptionName.SetTextSize(ComplexUnitType.Px, ItemView.Context.Resources.GetDimension(Resource.Dimension.dimen_16_sp));
        }

        public void OnClick(View v)
        {
            _onSelectOption?.Invoke(OptionModel);
        }
    }
}
