using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using CommunicateApp.Droid.UI.Fragments.Guides;

namespace CommunicateApp.Droid.UI.Adapters
{
    /// <summary>
    /// The pages of a help-centre guide: the general guide shows plain pages, the 3D and image
    /// guides pages with an arrow label and side texts.
    /// </summary>
    public class HelpCenterAdapter : RecyclerView.Adapter
    {
        private readonly List<GuideModel> _guides;

        /// <summary>
        /// The list is the fragment's own, so titles it fills in later show on the next bind.
        /// </summary>
        public HelpCenterAdapter(HelpCenterFragment fragment, List<GuideModel> guides)
        {
            _guides = guides;
        }

        public GuideType GuideType { get; set; }

        public override int ItemCount => _guides.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            return GuideType == GuideType.General
                ? new HelpCenterGeneralViewHolder(inflater.Inflate(Resource.Layout.item_help_center_general, parent, false))
                : new TwoTitlesViewHolder(inflater.Inflate(Resource.Layout.item_two_titles, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var guide = _guides[position];
            switch (holder)
            {
                case HelpCenterGeneralViewHolder generalHolder:
                    generalHolder.Guide = guide;
                    break;
                case TwoTitlesViewHolder twoTitlesHolder:
                    // The holder reads the arrow and the side texts when the guide is set.
                    twoTitlesHolder.GuideArrow = guide.GuideArrow;
                    twoTitlesHolder.DescriptionType = (TwoTitlesViewHolder.LeftDescriptionType)(int)guide.DescriptionType;
                    twoTitlesHolder.Guide = guide;
                    break;
            }
        }
    }
}
