/*
 * Draws one dot per page; Update sets the active dot, and the count too in its two-argument form,
 * then rebinds all dots, where the active one gets alpha 1 and the others 0.3.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters
{
    /// <summary>
    /// One dot per image; the active one is opaque, the others faded.
    /// </summary>
    public class PageIndicatorAdapter : RecyclerView.Adapter
    {
        private int _count;

        public int ActiveDot { get; private set; }

        public override int ItemCount => _count;

        public void Update(int active)
        {
            ActiveDot = active;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// The count is set before Update(active), so a single notification covers both changes.
        /// </summary>
        public void Update(int active, int count)
        {
            _count = count;
            Update(active);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
            new PageIndicatorViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_page_indicator, parent, false));

        /// <summary>
        /// An ActiveDot outside 0 to count−1 leaves every dot faded.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((PageIndicatorViewHolder)holder).DotView.Alpha = position == ActiveDot ? 1f : 0.3f;
        }
    }
}
