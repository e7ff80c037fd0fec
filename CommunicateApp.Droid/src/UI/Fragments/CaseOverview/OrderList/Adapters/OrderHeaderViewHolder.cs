/*
 * Shows the title of one header row in a grouped list, with the header font size and the regular
 * font. The Title setter reads ResourceContext, so that context must be set before Title is
 * assigned, which is the order the adapter's bind step uses.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;
using Resource = CommunicateApp.Droid.Resource;

namespace CommunicateApp.Droid.UI.Fragments.CaseOverview.OrderList.Adapters 
{
    public class OrderHeaderViewHolder : RecyclerView.ViewHolder 
    {
        private readonly Android.Widget.TextView _titleTextView;

        public string Title
        {
            get { return _titleTextView.Text; }
            set  {
                _titleTextView.Text = value;
                // The size is given in pixels because GetDimension returns the dimension already
                // converted to pixels.
                _titleTextView.SetTextSize(Android.Util.ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.tableview_header_title_font_size));
                _titleTextView.SetTypeface(FontHelper.RegularFont(ResourceContext), TypefaceStyle.Normal);
            }
        }

        public Context ResourceContext { get; set; }

        public OrderHeaderViewHolder(View itemView): base(itemView)
        {
            _titleTextView = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.title_txt_view);
        }
    }
}
