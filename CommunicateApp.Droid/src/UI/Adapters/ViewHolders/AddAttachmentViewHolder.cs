/*
 * A tap anywhere on the add-attachment container invokes the callback passed in by the adapter,
 * which the holder keeps for its lifetime.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
    public class AddAttachmentViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        private Action _onAddAttachment;

        public RelativeLayout AddAttachment { get; set; }

        public AddAttachmentViewHolder(View itemView, Action onAddAttachment) : base(itemView)
        {
            AddAttachment = base.ItemView.FindViewById<RelativeLayout>(Resource.Id.frame_layout_container);
            AddAttachment.SetOnClickListener(this);
            _onAddAttachment = onAddAttachment;
        }

        public void OnClick(View v)
        {
            // Invoked without a null check, so the adapter must supply a callback.
            _onAddAttachment.Invoke();
        }
    }
}
