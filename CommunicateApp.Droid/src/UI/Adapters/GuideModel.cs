/*
 * Holds one guide page's title, description, image, an arrow type paired with an int, and a
 * description type; the arrow and the description type default to None.
 */
using Android.Graphics.Drawables;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using CommunicateApp.Droid.UI.Fragments.Guides;

namespace CommunicateApp.Droid.UI.Adapters
{
    /// <summary>
    /// One page of a help-centre guide.
    /// </summary>
    public class GuideModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public Drawable Drawable { get; set; }
        public (TwoTitlesViewHolder.GuideArrowType, int) GuideArrow { get; set; } = (TwoTitlesViewHolder.GuideArrowType.None, 0);
        public LeftDescriptionType DescriptionType { get; set; } = LeftDescriptionType.None;
    }
}
