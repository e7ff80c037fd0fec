/*
 * Binds a settings option row. Assigning OptionModel sets the title, hides the company name, and
 * hides the right arrow only for the LogOut type. A tap on the row passes the bound model to the
 * onSelectOption callback.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using LanlaZa.Mobile.Apps.Shared.Models;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
	public class SettingsOptionsViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
	{
		public TextView Title { get; set; }
		public TextView CompanyName { get; set; }
		public ImageView Arrow { get; set; }
		private readonly Action<SettingsOptionModel> _onSelectOption;
		public SettingsOptionsViewHolder(View itemView, Action<SettingsOptionModel> onSelectOption) : base(itemView)
		{
			_onSelectOption = onSelectOption;
			Title = ItemView.FindViewById<TextView>(Resource.Id.tvTitle);
			CompanyName = ItemView.FindViewById<TextView>(Resource.Id.tvCompanyName);
			Arrow = ItemView.FindViewById<ImageView>(Resource.Id.icRightarrow);
			ItemView.SetOnClickListener(this);
		}

		private SettingsOptionModel _optionModel;
		public SettingsOptionModel OptionModel
		{
			get => _optionModel;
			set
			{
				_optionModel = value;

				// Update dereferences the model without a check, so a non-null model is expected
				// here.
				Update();
			}
		}

		private void Update()
		{
			// The company name is always hidden and emptied, so a recycled row never shows an
			// older value.
			CompanyName.Visibility = ViewStates.Gone;
			Arrow.Visibility = OptionModel.Type == OptionType.LogOut ? ViewStates.Gone : ViewStates.Visible;
			CompanyName.Text = string.Empty;
			Title.Text = _optionModel.Title;
		}

		public void OnClick(View v)
		{
			_onSelectOption?.Invoke(OptionModel);
		}
	}
}
