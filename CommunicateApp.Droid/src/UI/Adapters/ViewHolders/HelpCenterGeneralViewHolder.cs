/*
 * Holds the views of one help-center guide row and fills them from a GuideModel, copying its
 * title, description and screenshot drawable.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders;

public class HelpCenterGeneralViewHolder : RecyclerView.ViewHolder
{
    public TextView Title { get; private set; }

    public TextView Description { get; private set; }

    public ImageView Screenshot { get; private set; }

    public HelpCenterGeneralViewHolder(View itemView) : base(itemView)
    {
        Title = ItemView.FindViewById<TextView>(Resource.Id.guide_Title);
        Description = ItemView.FindViewById<TextView>(Resource.Id.guide_Description);
        Screenshot = ItemView.FindViewById<ImageView>(Resource.Id.guide_screenshot);
    }

    /// <summary>
    /// Write-only: each assignment pushes the guide's values into the views, and no reference to
    /// the guide is kept.
    /// </summary>
    public GuideModel Guide
    {
        set
        {
            Title.Text = value.Title;
            Description.Text = value.Description;
            Screenshot.SetImageDrawable(value.Drawable);
        }
    }

    /// <summary>
    /// Names four general guide pages.
    /// </summary>
    public enum GuidePageGeneral
    {
        CasesOverview,
        Filters,
        Chat,
        SmileDesign,
    }
}
