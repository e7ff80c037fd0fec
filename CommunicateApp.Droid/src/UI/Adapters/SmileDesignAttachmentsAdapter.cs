/*
 * Feeds a list of image attachments, followed by one add tile, into a RecyclerView. Update
 * rebuilds the internal AttachmentModel list from the given AttachmentInfo items and refreshes
 * every row. Each model's ViewType becomes the row's view type, which OnCreateViewHolder uses to
 * choose between two holders: the add tile, which fires the constructor's callback when tapped,
 * and an image holder that loads its picture asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using LanlaZa.Mobile.DataStructures.Attachments;

namespace CommunicateApp.Droid.UI.Adapters
{
    /// <summary>
    /// Pairs a row's view type with its attachment; AttachmentInfo stays null for the add tile.
    /// </summary>
    public class AttachmentModel
    {
        public ViewType ViewType { get; set; }
        public AttachmentInfo AttachmentInfo { get; set; }
    }

    public class SmileDesignAttachmentsAdapter : RecyclerView.Adapter
    {
        private Action _onAddAttachment;
        private List<AttachmentModel> _attachments;

        public SmileDesignAttachmentsAdapter(Action onAddAttachment)
        {
            _attachments = new List<AttachmentModel>();
            _onAddAttachment = onAddAttachment;
        }

        public void Update(List<AttachmentInfo> attachments)
        {
            MapAttachments(attachments);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Null or empty input leaves zero rows and no add tile. Otherwise N attachments produce N
        /// + 1 rows: two attachments give images at positions 0 and 1 and the add tile at 2.
        /// </summary>
        private void MapAttachments(List<AttachmentInfo> attachments)
        {
            _attachments.Clear();
            if (attachments == null || attachments.Any() == false)
            {
                return;
            }

            attachments.ForEach(attachment =>
            {
                _attachments.Add(new AttachmentModel
                {
                    ViewType = ViewType.Attachment,
                    AttachmentInfo = attachment
                });
            });

            _attachments.Add(new AttachmentModel
            {
                ViewType = ViewType.AddAttachment
            });
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The add tile needs no per-position data, so only image holders are bound.
            if (holder is AttachmentViewHolder attachmentViewHolder)
            {
                attachmentViewHolder.SetImageAttachmentAsync(_attachments[position].AttachmentInfo);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((ViewType)viewType)
            {
                case ViewType.AddAttachment:
                    {
                        var image = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_add_image, parent, false);
                        return new AddAttachmentViewHolder(image, _onAddAttachment);
                    }
                default:
                    {
                        var image = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.component_image, parent, false);
                        return new AttachmentViewHolder(image);
                    }
            }
        }

        public override int ItemCount => _attachments.Count;

        public override int GetItemViewType(int position)
        {
            switch (_attachments[position].ViewType)
            {
                case ViewType.Attachment:
                    return (int)ViewType.Attachment;

                case ViewType.AddAttachment:
                    return (int)ViewType.AddAttachment;

                // Values other than the two known view types fall back to the base view type.
                default:
                    return base.GetItemViewType(position);
            }
        }
    }
}
