/*
 * Adapts a case's comments to an expandable list that uses groups only: one group row per comment,
 * no child rows. The comments are copied from the case when the adapter is built, and Refresh
 * reads the case again from CaseManager before copying them anew. Group rows reuse a
 * CommentViewHolder kept in the row view's Tag.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Comments;
using LanlaZa.Mobile.Managers;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters
{
    /// <summary>
    /// The case's comments, oldest first, one row each with its images; comments have no child
    /// rows.
    /// </summary>
    public class CommentListAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// A copy of the case's comments; later changes to the case show only after Refresh.
        /// </summary>
        private List<Comment> _comments;

        public CommentListAdapter(OrderItemFragment fragment, Case order)
        {
            Order = order;
            _comments = order.Comments.ToList();
        }

        public Case Order { get; private set; }

        /// <summary>
        /// Reads the case again, so comments added or sent since show.
        /// </summary>
        public void Refresh()
        {
            // When the lookup has no value, the case held so far is kept and its comments are
            // copied again.
            var order = CaseManager.Instance.TryGetCaseById(Order.Id, true);
            if (order.HasValue)
                Order = order.Value;
            _comments = Order.Comments.ToList();
            NotifyDataSetChanged();
        }

        public override int GroupCount => _comments.Count;

        /// <summary>
        /// Ids are plain positions, so they are not stable across a refresh.
        /// </summary>
        public override bool HasStableIds => false;

        /// <summary>
        /// No group has children, so the child methods below are never asked for real rows.
        /// </summary>
        public override int GetChildrenCount(int groupPosition) => 0;

        public override Java.Lang.Object GetGroup(int groupPosition) => null;

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => null;

        public override long GetGroupId(int groupPosition) => groupPosition;

        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => false;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_comment, parent, false);
            // A reused convertView brings its holder in Tag; a new view gets a new holder stored
            // there.
            var holder = view.Tag as CommentViewHolder ?? new CommentViewHolder(view);
            view.Tag = holder;
            holder.Comment = _comments[groupPosition];
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent) =>
            convertView ?? new View(parent.Context);
    }
}
