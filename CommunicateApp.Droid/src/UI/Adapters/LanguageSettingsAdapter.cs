/*
 * Lists language options one row each, and on a tap sets IsSelected so only the tapped option is
 * true before passing it to the callback given at construction.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using LanlaZa.Mobile.Apps.Shared.Models;

namespace CommunicateApp.Droid.UI.Adapters
{
    /// <summary>
    /// One row per language; tapping a row marks it, unmarks the others and reports its language.
    /// </summary>
    public class LanguageSettingsAdapter : RecyclerView.Adapter
    {
        private IList<LanguageOptionModel> _languages;
        private readonly Action<LanguageOptionModel> _onSelected;

        public LanguageSettingsAdapter(IList<LanguageOptionModel> languages, Action<LanguageOptionModel> onSelected)
        {
            _languages = languages;
            _onSelected = onSelected;
        }

        /// <summary>
        /// A null list counts as no rows instead of failing.
        /// </summary>
        public override int ItemCount => _languages?.Count ?? 0;

        public void UpdateLanguages(IList<LanguageOptionModel> languages)
        {
            _languages = languages;
            // The whole list is replaced, so every row is rebound.
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new LanguageSettingsViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_language, parent, false));
            // Subscribed once per holder, when it is created; the handler reads _languages at tap
            // time, so it sees a list swapped in by UpdateLanguages.
            holder.ItemClicked += language =>
            {
                foreach (var option in _languages)
                    option.IsSelected = option == language;
                // Selection flags are set before the callback runs, so the callback already sees
                // the new state.
                _onSelected?.Invoke(language);
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((LanguageSettingsViewHolder)holder).Language = _languages[position];
        }
    }
}
