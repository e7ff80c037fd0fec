/*
 * Renders one entry of the image-editing toolbar: a colour swatch for red, black or blue, or an
 * undo or clear-all icon. UpdateImage records which option the holder shows and styles the button.
 * A tap on the whole row reports that recorded option through the callback given at construction,
 * so UpdateImage must run before a tap can report a meaningful value.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters;
using System;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
    public class EditImageViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        /// <summary>
        /// Holds the option from the last UpdateImage call; OnClick sends this value.
        /// </summary>
        private EditImageViewType _option;
        private Action<EditImageViewType> _onTap;

        private ImageButton _imageView;
        private TextView _imageTitle;

        /// <summary>
        /// Reads and writes the title TextView's text directly.
        /// </summary>
        public string Title
        {
            get { return _imageTitle.Text; }
            set { _imageTitle.Text = value; }
        }

        public EditImageViewHolder(View itemView, Action<EditImageViewType> onTap) : base(itemView)
        {
            _onTap = onTap;
            _imageView = base.ItemView.FindViewById<ImageButton>(Resource.Id.ib_image);
            _imageTitle = base.ItemView.FindViewById<TextView>(Resource.Id.tv_image_title);
            base.ItemView.SetOnClickListener(this);
        }

        public void UpdateImage(EditImageViewType viewType, bool selected)
        {
            _option = viewType;
            _imageView.Selected = selected;
            // Colour options get the shared shape icon over a ring background in their colour. The
            // two clear options only swap the icon and keep whatever background the button already
            // has.
            switch (viewType)
            {
                case EditImageViewType.Red:
                    {
                        Color color = base.ItemView.Resources.GetColor(Resource.Color.annotation_red, null);
                        _imageView.SetImageResource(Resource.Drawable.ic_shape);
                        _imageView.Background = GetRingShapeDrawable(color);
                    }
                    break;
                case EditImageViewType.Black:
                    {
                        Color color = base.ItemView.Resources.GetColor(Resource.Color.annotation_black, null);
                        _imageView.SetImageResource(Resource.Drawable.ic_shape);
                        _imageView.Background = GetRingShapeDrawable(color);
                    }
                    break;
                case EditImageViewType.Blue:
                    {
                        Color color = base.ItemView.Resources.GetColor(Resource.Color.annotation_blue, null);
                        _imageView.SetImageResource(Resource.Drawable.ic_shape);
                        _imageView.Background = GetRingShapeDrawable(color);
                    }
                    break;
                case EditImageViewType.Clear:
                    {
                        _imageView.SetImageResource(Resource.Drawable.ic_undo);
                    }
                    break;
                case EditImageViewType.ClearAll:
                    {
                        _imageView.SetImageResource(Resource.Drawable.ic_clear);
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds an oval filled with the given colour, with a 5 px transparent stroke; the corner
        /// radius comes from the annotation dimension resource.
        /// </summary>
        private Android.Graphics.Drawables.GradientDrawable GetRingShapeDrawable(Color color)
        {
            var shape = new Android.Graphics.Drawables.GradientDrawable();
            shape.SetColor((Int32)color);
            shape.SetShape(Android.Graphics.Drawables.ShapeType.Oval);
            shape.SetCornerRadius(base.ItemView.Resources.GetDimension(Resource.Dimension.clinic_annotations_corner_radius));
            shape.SetStroke(5, Color.Transparent);
            return shape;
        }

        public void OnClick(View v)
        {
            // A null callback makes taps do nothing.
            _onTap?.Invoke(_option);
        }
    }
}
