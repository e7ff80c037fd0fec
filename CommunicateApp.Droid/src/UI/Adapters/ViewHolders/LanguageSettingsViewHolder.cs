/*
 * Shows one language row: assigning a LanguageOptionModel to Language fills in the name, picks a
 * regular or a semibold font and sets the radio state. A tap anywhere on the row raises
 * ItemClicked with whatever model is bound at that moment.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;
using System;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.Droid.Shared.UI.Custom;


namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
	public class LanguageSettingsViewHolder : RecyclerView.ViewHolder
	{
		public LanguageSettingsViewHolder(View itemView) : base(itemView)
		{
			Name = ItemView.FindViewById<TextView>(Resource.Id.tvName);
			RadioButton = ItemView.FindViewById<RadioView>(Resource.Id.RadioViewCheckBox);

			itemView.Click += ItemView_Click;
		}

		private LanguageOptionModel _language;
		public LanguageOptionModel Language
		{
			get => _language;
			set
			{
				// Recycled holders are rebound through this setter, so every assignment refreshes
				// the views.
				_language = value;

				Update();
			}
		}

		public TextView Name { get; private set; }
		public RadioView RadioButton { get; private set; }

		public event Action<LanguageOptionModel> ItemClicked;

		private void Update()
		{
			// A null model leaves the views showing the values of the row they were last bound to.
			if (Language == null) return;

			Name.Text = Language.Name;
			if (Language.IsOrdinary) Name.Typeface = ItemView.Context.Resources.GetFont(Resource.Font.spartan_font_family_regular);
			else Name.Typeface = ItemView.Context.Resources.GetFont(Resource.Font.spartan_font_family_semibold);
			RadioButton.IsSelected = Language.IsSelected;
		}

		private void ItemView_Click(object sender, EventArgs e)
		{
			ItemClicked?.Invoke(Language);
		}
	}
}
