/*
 * Base for sectioned lists. For each section, Configure flattens the subclass's data into Data as
 * a header, then either one placeholder or one element per row, then a footer. The stored ViewType
 * decides which abstract factory OnCreateViewHolder calls. ExpandCollapse moves a section's
 * element and placeholder models between Data and a hidden list and sends range notifications, and
 * Update(true) rebuilds everything from scratch.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommunicateApp.Droid.UI.Adapters
{
    public class TableModel
    {
        public int Id { get; set; }
        public TableViewType ViewType { get; set; }
        public int Section { get; set; }
        public int Row { get; set; }
    }

    public abstract class TableViewAdapter : RecyclerView.Adapter
    {
        private List<TableModel> _hiddenSections;

        public List<TableModel> Data { get; private set; }

        public abstract int NumberOfSections { get; }

        public abstract int RowsInSection(int section);

        public abstract RecyclerView.ViewHolder GetViewForHeader(ViewGroup parent);

        public abstract RecyclerView.ViewHolder GetCell(ViewGroup parent);

        public abstract RecyclerView.ViewHolder GetViewForFooter(ViewGroup parent);

        /// <summary>
        /// Throws unless overridden, so a subclass whose UsePlaceholder returns true must supply
        /// this view.
        /// </summary>
        public virtual RecyclerView.ViewHolder GetPlaceholderView(ViewGroup parent) { throw new NotSupportedException(); }

        /// <summary>
        /// A section counts as hidden only while it has stashed models, so collapsing a section
        /// with no rows or placeholder leaves it reported as visible.
        /// </summary>
        public bool Hidden(int section)
            => _hiddenSections.Any(x => x.Section == section);

        public virtual bool UsePlaceholder(int section)
            => false;

        public TableViewAdapter()
        {
            _hiddenSections = new List<TableModel>();
            Data = new List<TableModel>();
        }

        public override int ItemCount => Data.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((TableViewType)viewType)
            {
                case TableViewType.Header:
                    return GetViewForHeader(parent);
                case TableViewType.Element:
                    return GetCell(parent);
                case TableViewType.Footer:
                    return GetViewForFooter(parent);
                case TableViewType.Placeholder:
                    return GetPlaceholderView(parent);
                default:
                    throw new Exception("ViewType is unknown");
            }
        }

        public override int GetItemViewType(int position)
        {
            return (int)Data[position].ViewType;
        }

        public void Update(bool reload)
        {
            if (reload)
            {
                // Rebuilding also clears the hidden list, so every collapsed section comes back
                // expanded.
                Configure();
            }
            NotifyDataSetChanged();
        }

        protected void ExpandCollapse(int section)
        {
            // EXPAND
            if (_hiddenSections.Any(x => x.Section == section))
            {
                // This sequence is evaluated lazily over _hiddenSections, so the insert and the
                // count must run before the RemoveAll below empties it.
                var hiddenSection = _hiddenSections.Where(x => x.Section == section);
                for (int i = 0; i < Data.Count; i++)
                {
                    // A section's first model is its header, so the stashed rows go back directly
                    // after it.
                    if (Data[i].Section == section)
                    {
                        Data.InsertRange(i + 1, hiddenSection);
                        NotifyItemRangeInserted(i + 1, hiddenSection.Count());
                        break;
                    }
                }
                _hiddenSections.RemoveAll(x => x.Section == section);
            }
            // COLLAPSE CELLS AND PLACEHOLDERS
            else
            {
                _hiddenSections.AddRange(Data.Where(x => x.Section == section && (x.ViewType == TableViewType.Element || x.ViewType == TableViewType.Placeholder)));
                Data.RemoveAll(x => x.Section == section && (x.ViewType == TableViewType.Element || x.ViewType == TableViewType.Placeholder));
                var hiddenRows = _hiddenSections.Where(x => x.Section == section);
                // The section's header is now its first remaining model, so the removed range
                // starts one past it and spans the stash's count.
                NotifyItemRangeRemoved(Data.FindIndex(x => x.Section == section) + 1, hiddenRows.Count());
            }
        }

        protected void Configure()
        {
            Data.Clear();
            _hiddenSections.Clear();
            // Ids run from 0 in list order. For example, section 0 with two rows and section 1
            // using a placeholder give Header 0, Element 1, Element 2, Footer 3, Header 4,
            // Placeholder 5, Footer 6.
            var id = -1;
            for (int j = 0; j < NumberOfSections; j++)
            {
                Data.Add(new TableModel { Id = ++id, ViewType = TableViewType.Header, Section = j });
                if (UsePlaceholder(j))
                {
                    Data.Add(new TableModel { Id = ++id, ViewType = TableViewType.Placeholder, Section = j });
                }
                else
                {
                    for (int k = 0; k < RowsInSection(j); k++)
                    {
                        Data.Add(new TableModel { Id = ++id, ViewType = TableViewType.Element, Section = j, Row = k });
                    }
                }
                Data.Add(new TableModel { Id = ++id, ViewType = TableViewType.Footer, Section = j });
            }
        }
    }
}
