using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Apps.Shared.ViewModels
{
    /// <summary>
    /// The case list's filters: the date order (newest or oldest first) and the connections whose
    /// cases are shown. Every choice goes to CaseManager.UpdateFilters at once.
    /// </summary>
    public class FiltersViewModel : BaseViewModel
    {
        public List<FilterModel> SortFilters { get; } = new List<FilterModel>
        {
            new FilterModel { Id = "newest", ByDescending = true },
            new FilterModel { Id = "oldest", ByDescending = false }
        };

        public List<FilterModel> ConnectionFilters { get; private set; } = new List<FilterModel>();

        /// <summary>
        /// Told of every change; true when the lists were rebuilt, false when only a choice
        /// changed.
        /// </summary>
        public Action<bool> CollectionChanged { get; set; }

        public bool AnySelected => SortFilters.Concat(ConnectionFilters).Any(f => f.Selected);

        public FiltersViewModel()
        {
            // The filters kept from the last run are shown as chosen.
            var active = UserSettingsManager.Instance.ActiveFilters;
            if (active.TryGetValue(ActiveCase.ByRecent, out var byRecent) && byRecent is bool byDescending)
                SortFilters.First(f => f.ByDescending == byDescending).Selected = true;
            UpdateConnections();
        }

        /// <summary>
        /// Lists the connections that take part in the cached cases, keeping the ones chosen.
        /// </summary>
        public void UpdateConnections()
        {
            var chosen = ChosenConnectionIds();
            if (UserSettingsManager.Instance.ActiveFilters.TryGetValue(ActiveCase.ByConnectionsIds, out var ids) && ids is IEnumerable<string> kept)
                chosen = chosen.Concat(kept).ToList();

            var connections = UserManager.Instance.Connections;
            ConnectionFilters = CaseManager.Instance.UniqueActors
                .Select(actor => new FilterModel
                {
                    Id = actor.AccountID,
                    Type = FilterType.Connection,
                    Name = actor.Name,
                    Logo = connections.FirstOrDefault(c => c.Id == actor.AccountID).Logo,
                    Selected = chosen.Contains(actor.AccountID)
                })
                .OrderBy(f => f.Name)
                .ToList();

            CollectionChanged?.Invoke(true);
        }

        /// <summary>
        /// Choosing a date order again clears it; a connection toggles.
        /// </summary>
        public void Select(FilterModel filter)
        {
            if (SortFilters.Contains(filter))
            {
                var selected = !filter.Selected;
                SortFilters.ForEach(f => f.Selected = false);
                filter.Selected = selected;
            }
            else
            {
                filter.Selected = !filter.Selected;
            }

            CaseManager.Instance.UpdateFilters(
                SortFilters.FirstOrDefault(f => f.Selected)?.ByDescending,
                ChosenConnectionIds());
            CollectionChanged?.Invoke(false);
        }

        private List<string> ChosenConnectionIds() => ConnectionFilters.Where(f => f.Selected).Select(f => f.Id).ToList();
    }
}
