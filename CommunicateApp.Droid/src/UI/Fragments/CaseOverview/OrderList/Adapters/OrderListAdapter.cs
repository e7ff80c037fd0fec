/*
 * Feeds a RecyclerView from date groups of cases, flattened so that each group row is followed by
 * its own case rows. Header rows get one view type and case rows another. SetCases,
 * AddCaseToGroup, RemoveCaseFromGroup and Clear change the groups under one semaphore, rebuild the
 * flat list and then tell the view what changed. The adapter keeps the selected case id, which
 * case rows use to draw their selected state. On tablets it selects the first case when nothing
 * listed is selected and raises SelectedCaseChanged. Case rows report taps, swipes and hides back
 * through ICaseItemListInteraction.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Custom;
using Java.Lang;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.Droid.Shared.Utils;
using LanlaZa.Mobile.Managers;
using static Android.Views.ViewGroup;

namespace CommunicateApp.Droid.UI.Fragments.CaseOverview.OrderList.Adapters 
{
    public class OrderListAdapter : RecyclerView.Adapter, ICaseItemListInteraction
    {
        /// <summary>
        /// View type numbers returned by GetItemViewType and matched again in OnCreateViewHolder;
        /// headers use 0 and cases 1.
        /// </summary>
        private int _itemType = 1;
        private int _sectionType = 0;

        /// <summary>
        /// The row whose swipe actions are open. Only one is tracked, and it is closed when another
        /// row expands or a case is selected.
        /// </summary>
        private OrderViewHolder _caseItemSwiped;
        /// <summary>
        /// Lets only one group update run at a time. SemaphoreSlim is not reentrant, so a method
        /// holding it must not call another method that waits on it.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlimTableViewUpdate = new SemaphoreSlim(1, 1);
        private readonly CaseManager _caseManager;
        private System.Action<string, bool> _openCaseDetail;
        /// <summary>
        /// An empty string means that no case is selected.
        /// </summary>
        private string _caseSelectedId = string.Empty;

        private List<CaseItemGroup> _caseGroups = new List<CaseItemGroup>();
        /// <summary>
        /// The flat list that positions refer to, rebuilt from _caseGroups by FillSourceList after
        /// every change to the groups.
        /// </summary>
        private List<object> _itemsSource = new List<object>();
    
        public Context ResourceContext { get; set; }

        public event System.Action<string> SelectedCaseChanged;

        public OrderListAdapter(Context resourceContext, CaseManager caseManager, System.Action<string, bool> openCaseDetail)
        {
            ResourceContext = resourceContext;
            _caseManager = caseManager;
            _openCaseDetail = openCaseDetail;
        }

        /// <summary>
        /// Replaces all groups, rebuilds the rows, selects a first case on tablets if needed, and
        /// then redraws the whole list.
        /// </summary>
        public void SetCases(List<CaseItemGroup> cases)
        {
            _semaphoreSlimTableViewUpdate.Wait();

            _caseGroups = cases;
            FillSourceList();

            SetSelectedCaseIfNeed();

            NotifyDataSetChanged();
            
            _semaphoreSlimTableViewUpdate.Release();
        }

        /// <summary>
        /// True only when the selected id matches a case in some group. After Clear the id is
        /// empty, so this is normally false then.
        /// </summary>
        public bool HasActiveCases => _caseGroups
            .SelectMany(g => g.Cases)
            .Any(c => c.Id == _caseSelectedId);
        public string CaseSelectedId => _caseSelectedId;

        public override int ItemCount => _itemsSource.Count;

        /// <summary>
        /// Group objects become header rows; every other item in the flat list is treated as a case
        /// row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (_itemsSource[position] is CaseItemGroup)
            {
                return _sectionType;
            }
        
            return _itemType; 
        }
        
        /// <summary>
        /// Example: group A with two cases and group B with one give the rows A, a1, a2, B, b1,
        /// five in all.
        /// </summary>
        private void FillSourceList() 
        {
            _itemsSource = new List<object>();

            foreach (CaseItemGroup group in _caseGroups) 
            {
                _itemsSource.Add(group);

                foreach (Case c in group.Cases) 
                {
                    _itemsSource.Add(c);
                }
            }
        }

        /// <summary>
        /// Returns -1 when the item is not in the flat list, so callers check for a non-negative
        /// index before notifying.
        /// </summary>
        private int IndexOf(object item) 
        {
            return _itemsSource.IndexOf(item);
        }

        /// <summary>
        /// A header row shows "today" or the month and year of its group, uppercased. A case row
        /// gets its localized labels and data, then is marked selected when its id equals the
        /// selected id.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            object sourceItem = _itemsSource[position];

            if (holder is OrderHeaderViewHolder headerViewHolder) 
            {
                // A header holder whose item at this position is not a group is left unbound.
                if (!(sourceItem is CaseItemGroup sectionItem))
                {
                    return;
                }

                headerViewHolder.ResourceContext = ResourceContext;

                if (sectionItem.IsToday) 
                {
                    headerViewHolder.Title = ResourceContext.GetString(Resource.String.calendar_today).ToUpper();
                }
                else 
                {
                    // Formats the group date as the month name followed by the four-digit year, in
                    // the app's language.
                    headerViewHolder.Title = DateTimeHelper.GetFormatDate("{0:MMMM} {0:yyyy}", LanguageHelper.LanguageCode, sectionItem.Date).ToUpper();
                }
            }
            else if (holder is OrderViewHolder orderViewHolder) 
            {
                Case order = (Case)sourceItem;

                orderViewHolder.ResourceContext = ResourceContext;
                orderViewHolder.IndicationTitle = ResourceContext.GetString(Resource.String.case_info_indication);
                orderViewHolder.ActionTitle = ResourceContext.GetString(Resource.String.case_item_action_delete);
                orderViewHolder.Update(order);
                orderViewHolder.SetSelected(CaseSelectedId == order.Id);
            }
        }
        
        /// <summary>
        /// Any view type other than the section type gets a case row. The adapter passes itself so
        /// that the row can report selection and swipes.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) 
        {
            if (viewType == _sectionType)
            {
                View headerView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CaseOverviewGroupHeader, parent, false);
                return new OrderHeaderViewHolder(headerView);
            }
        
            View caseItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CaseOverviewTableItem, parent, false);
            return new OrderViewHolder(caseItemView, this);
        }

        /// <summary>
        /// Acts on tablets only. When the selected id is not among the listed cases and at least
        /// one group exists, it selects the first case of the first group and raises
        /// SelectedCaseChanged.
        /// </summary>
        private void SetSelectedCaseIfNeed()
        {
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet && !HasActiveCases && _caseGroups.Any())
            {
                Case firstCase = _caseGroups.First().Cases.FirstOrDefault();
                _caseSelectedId = firstCase.Id;
                SelectedCaseChanged?.Invoke(_caseSelectedId);
            }
        }

        /// <summary>
        /// Searches the groups rather than the flat list, and returns null when no group holds the
        /// id.
        /// </summary>
        public Case? GetCaseById(string caseId)
        {
            Case? result = null;

            CaseItemGroup caseGroup = _caseGroups.FirstOrDefault(g => g.ContainsCaseId(caseId));

            if (caseGroup != null)
            {
                result = caseGroup.GetCase(caseId);
            }

            return result;
        }

        /// <summary>
        /// Files the case under the group date derived from its Modified time. If no group has that
        /// date, it creates one, re-sorts the groups and announces the header first. The case row
        /// is announced afterwards.
        /// </summary>
        public void AddCaseToGroup(Case newCase)
        {
            _semaphoreSlimTableViewUpdate.Wait();
            // Released however the update ends, so a failed one does not hold up the next.
            try
            {

            DateTime groupDate = CaseHelper.ToGroupDate(newCase.Modified);

            CaseItemGroup caseGroup = _caseGroups.FirstOrDefault(g => g.Date == groupDate);

            if (caseGroup == null)
            {
                caseGroup = new CaseItemGroup()
                {
                    Date = groupDate
                };

                _caseGroups.Add(caseGroup);
                // The groups are sorted by date before the flat list is rebuilt, so the new
                // header's index reflects its sorted place.
                _caseGroups = _caseGroups.OrderByDate();
                FillSourceList();

                int index = IndexOf(caseGroup);

                if (index >= 0) 
                {
                    RefreshItemCells(index);
                }
            }
            
            caseGroup.AddCase(newCase);
            // The flat list is rebuilt again so that the new case has a row before its position is
            // looked up.
            FillSourceList();

            int newItemIndex = IndexOf(newCase);

            if (newItemIndex >= 0) 
            {
                RefreshItemCells(newItemIndex);
            }

            SetSelectedCaseIfNeed();
            }
            finally
            {
            _semaphoreSlimTableViewUpdate.Release();
            }
        }

        private void RefreshItemCells(int index) 
        {
            // Example: with 10 items and index 4, it marks items 4 to 9 changed, 6 in all. An item
            // at index 9 is reported as inserted instead.
            int lastIndex = _itemsSource.Count - 1;

            if (index == lastIndex)
            {
                NotifyItemInserted(index);
                return;
            }

            NotifyItemRangeChanged(index, lastIndex - index + 1);
        }

        /// <summary>
        /// The case's position is read before the case is removed, while its row still exists. When
        /// the group becomes empty, its header row is removed as a second step.
        /// </summary>
        public void RemoveCaseFromGroup(string caseId) 
        {
            CaseItemGroup caseGroup = _caseGroups.FirstOrDefault(g => g.ContainsCaseId(caseId));

            if (caseGroup != null) 
            {
                _semaphoreSlimTableViewUpdate.Wait();

                Case caseItem = caseGroup.GetCase(caseId);
                // This index must be taken before RemoveCase and the rebuild, because afterwards
                // the case has no row.
                int index = IndexOf(caseItem);
                caseGroup.RemoveCase(caseItem);
                FillSourceList();
            
                if (index >= 0) 
                {
                    NotifyItemRemoved(index);
                }

                if (!caseGroup.Cases.Any())
                {
                    // The empty group is still in _caseGroups, so its header is still in the flat
                    // list and this index is the row to remove.
                    int groupIndex = IndexOf(caseGroup);
                    _caseGroups.Remove(caseGroup);
                    FillSourceList();

                    if (groupIndex >= 0)
                    {
                        NotifyItemRemoved(groupIndex);
                    }
                }

                _semaphoreSlimTableViewUpdate.Release();
            }
        }
        
        /// <summary>
        /// Besides emptying the rows, this drops the selection, so a later SetCases on a tablet
        /// will pick a first case again.
        /// </summary>
        public void Clear() 
        {
            _semaphoreSlimTableViewUpdate.Wait();

            _caseGroups.Clear();
            FillSourceList();    
            _caseSelectedId = string.Empty;
            NotifyDataSetChanged();
            
            _semaphoreSlimTableViewUpdate.Release();
        }

        /// <summary>
        /// On tablets, tapping the case that is already selected does nothing. Otherwise the
        /// selection is stored and announced, the detail callback runs with false as its flag, and
        /// any open swiped row is closed.
        /// </summary>
        public void OnItemSelected(OrderViewHolder itemSelected)
        {
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet && _caseSelectedId == itemSelected.Order.Id)
            {
                return;
            }
        
            _caseSelectedId = itemSelected.Order.Id;
            SelectedCaseChanged?.Invoke(_caseSelectedId);
            _openCaseDetail?.Invoke(_caseSelectedId, false);
            _caseItemSwiped?.Close(true);
        }

        /// <summary>
        /// Expanding a row closes the one that was open before it. Collapsing only forgets the
        /// tracked row.
        /// </summary>
        public void OnItemSwiped(OrderViewHolder item, bool expand)
        {
            if (expand)
            {
                _caseItemSwiped?.Close(true);
                _caseItemSwiped = item;
            }
            else 
            {
                _caseItemSwiped = null;
            }
        }

        /// <summary>
        /// Hides the case through CaseManager and removes its row. The selection is then cleared
        /// and the whole list redrawn, so no row keeps its selected look.
        /// </summary>
        public void OnItemHidden(Case order)
        {
            _caseManager.HideCase(order.Id);
            RemoveCaseFromGroup(order.Id);
            ClearActivatedCase();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Only empties the stored id. It raises no event and does not redraw any rows.
        /// </summary>
        public void ClearActivatedCase()
        {
            if (string.IsNullOrWhiteSpace(_caseSelectedId))
            {
                return;
            }

            _caseSelectedId = string.Empty;
        }
    }
}
