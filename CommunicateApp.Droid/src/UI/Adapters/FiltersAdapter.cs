/*
 * Feeds a two-section list from the filters view model: section 0 holds the sort filters and
 * section 1 the connection filters. The base adapter turns sections into flat Data positions, each
 * carrying a Section and a Row. Binding picks the work by holder type, so one FilterViewHolder
 * type shows sort rows as buttons and connection rows through their own Configure. Taps come back
 * through OnTap, which maps section and row to the matching filter and passes it to the view
 * model's Select.
 */
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using LanlaZa.Mobile.Apps.Shared.ViewModels;

namespace CommunicateApp.Droid.UI.Adapters
{
    /// <summary>
    /// Two sections that fold away under their headers: the date order as two buttons, and the
    /// connections with their logos (an empty row when there are none).
    /// </summary>
    public class FiltersAdapter : TableViewAdapter
    {
        /// <summary>
        /// Section indexes that RowsInSection, UsePlaceholder, binding and OnTap all compare
        /// against; NumberOfSections must stay at 2 to cover both.
        /// </summary>
        private const int SortSection = 0;
        private const int ConnectionSection = 1;

        /// <summary>
        /// Source of both filter lists; indexes into them come from model.Row, so rows must match
        /// the lists' current counts.
        /// </summary>
        private readonly FiltersViewModel _viewModel;

        public FiltersAdapter(Context resourceContext, FiltersViewModel viewModel)
        {
            ResourceContext = resourceContext;
            _viewModel = viewModel;
            // Runs after both fields are set, so any override it reaches already sees the view
            // model and the resource context.
            Configure();
        }

        public Context ResourceContext { get; set; }

        public override int NumberOfSections => 2;

        /// <summary>
        /// Any section other than SortSection counts connection filters, so only 0 and 1 are
        /// expected here.
        /// </summary>
        public override int RowsInSection(int section) =>
            section == SortSection ? _viewModel.SortFilters.Count : _viewModel.ConnectionFilters.Count;

        /// <summary>
        /// Only the connection section can show a placeholder, and only when it has no rows; an
        /// empty sort section shows none.
        /// </summary>
        public override bool UsePlaceholder(int section) =>
            section == ConnectionSection && _viewModel.ConnectionFilters.Count == 0;

        public override RecyclerView.ViewHolder GetViewForHeader(ViewGroup parent) =>
            new FilterHeaderViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_filter_header, parent, false), ExpandCollapse);

        public override RecyclerView.ViewHolder GetCell(ViewGroup parent) =>
            new FilterViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_filter, parent, false), OnTap);

        public override RecyclerView.ViewHolder GetViewForFooter(ViewGroup parent) => new FilterFooterViewHolder(new View(parent.Context));

        public override RecyclerView.ViewHolder GetPlaceholderView(ViewGroup parent) => new EmptyViewHolder(new View(parent.Context));

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The flat position resolves to a model whose Section and Row say which header or
            // filter it stands for.
            var model = Data[position];
            switch (holder)
            {
                case FilterHeaderViewHolder header:
                    header.Model = model;
                    // Header title follows the section, and Hidden(model.Section) passes in
                    // whether that section is folded.
                    header.Configure(ResourceContext.GetString(model.Section == SortSection
                        ? Resource.String.filters_by_date
                        : Resource.String.filters_by_connection), null, Hidden(model.Section));
                    break;
                // This guarded case must stay above the plain FilterViewHolder case, or sort rows
                // would be read from ConnectionFilters with a sort index. Footer and placeholder
                // holders match no case and are left as created.
                case FilterViewHolder cell when model.Section == SortSection:
                    cell.Model = model;
                    var sort = _viewModel.SortFilters[model.Row];
                    cell.ConfigureAsButton(ResourceContext.GetString(sort.ByDescending
                        ? Resource.String.filters_newest_first
                        : Resource.String.filters_oldest_first), sort.Selected);
                    break;
                case FilterViewHolder cell:
                    cell.Model = model;
                    cell.Configure(_viewModel.ConnectionFilters[model.Row]);
                    break;
            }
        }

        /// <summary>
        /// Looks up the tapped filter by section and row. For example, Section 1 and Row 2 selects
        /// ConnectionFilters[2].
        /// </summary>
        private void OnTap(TableModel model)
        {
            _viewModel.Select(model.Section == SortSection
                ? _viewModel.SortFilters[model.Row]
                : _viewModel.ConnectionFilters[model.Row]);
        }
    }
}
