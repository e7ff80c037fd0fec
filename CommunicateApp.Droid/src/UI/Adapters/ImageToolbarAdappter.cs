using System;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;

namespace CommunicateApp.Droid.UI.Adapters
{
    /// <summary>
    /// The image editor's tools: three pen colours, of which one is chosen (red at first), then
    /// undo and clear all.
    /// </summary>
    public class ImageToolbarAdappter : RecyclerView.Adapter
    {
        private static readonly EditImageViewType[] Tools = (EditImageViewType[])Enum.GetValues(typeof(EditImageViewType));
        private EditImageViewType _selectedColor = EditImageViewType.Red;

        /// <summary>
        /// The rows take their texts and colours from their own resources.
        /// </summary>
        public ImageToolbarAdappter(Context resourceContext)
        {
        }

        public Action<EditImageViewType> OnTap { get; set; }

        public override int ItemCount => Tools.Length;

        public void Reset()
        {
            _selectedColor = EditImageViewType.Red;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
            new EditImageViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_edit_image_tool, parent, false), Tap);

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((EditImageViewHolder)holder).UpdateImage(Tools[position], Tools[position] == _selectedColor);
        }

        private void Tap(EditImageViewType tool)
        {
            if (tool == EditImageViewType.Red || tool == EditImageViewType.Black || tool == EditImageViewType.Blue)
            {
                _selectedColor = tool;
                NotifyDataSetChanged();
            }

            OnTap?.Invoke(tool);
        }
    }
}
