/*
 * Lays out a row of company logos, supplied as image byte arrays, inside a constraint layout.
 * Setting ImageSources, or a layout pass whose bounds changed, rebuilds every child through
 * Initialize. Initialize makes one round, stroked image view per entry and pins each one by a left
 * margin computed from the view's current width. It then reverses the drawing order so earlier
 * logos overlap later ones. Sizes are read from resources in OnLayout, and bitmaps are decoded off
 * the UI thread and set on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.ImageView;
using Microsoft.Maui.ApplicationModel;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;

namespace CommunicateApp.Droid.UI.Custom
{
    // Used to display the logos of companies
    public class LogoView : AndroidX.ConstraintLayout.Widget.ConstraintLayout
    {
        int _imageSize;
        float _imageCornerRadius;
        int _maxWidth;
        int _strokeWidth;

        private List<byte[]> _imageSources;
        public List<byte[]> ImageSources
        {
            get => _imageSources;
            set
            {
                _imageSources = value;
                // Rebuilds at once, using whatever sizes and width the view currently holds.
                Initialize();
            }
        }

        public LogoView(Android.Content.Context context) : this(context, (IAttributeSet)null)
        { }

        public LogoView(Android.Content.Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public LogoView(Android.Content.Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public LogoView(IntPtr intPtr, JniHandleOwnership jniHandleOwnership) : base(intPtr, jniHandleOwnership)
        {
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            if (changed)
            {
                _imageSize = (int)Context.Resources.GetDimension(Resource.Dimension.companyLogoSize);
                // A corner radius of half the side turns each square image view into a circle.
                _imageCornerRadius = (float)(_imageSize * 0.5);
                _maxWidth = (int)Context.Resources.GetDimension(Resource.Dimension.maxLogoViewWidth);
                _strokeWidth = (int)Context.Resources.GetDimension(Resource.Dimension.strokeWidth);

                Initialize();
            }
        }

        void Initialize()
        {
            // Clearing first keeps repeated rebuilds from stacking duplicate logos.
            this.RemoveAllViews();

            if (ImageSources == null)
                return;

            for (int i = 0; i < ImageSources.Count; ++i)
            {
                var image = CreateImageView(ImageSources[i]);
                AddView(image);

                int marginLeft = GetMarginLeft(i, GetSpacing());
                SetConstraintToView(image, marginLeft);
            }

            // Walking backwards reverses the child order. For children A, B, C this gives C, B, A,
            // so the first logo is drawn on top.
            for (int i = ChildCount - 1; i >= 0; i--)
                GetChildAt(i).BringToFront();

            // A single logo shrinks the view to one image width; two or more use the fixed maximum
            // width.
            if (ImageSources.Count == 1)
                LayoutParameters.Width = _imageSize;
            else
                LayoutParameters.Width = _maxWidth;
        }

        void SetConstraintToView(ImageView view, int spacing)
        {
            var constraintSet = new ConstraintSet();

            // Cloning copies the constraints already placed on other children, so applying the set
            // keeps them.
            constraintSet.Clone(this);
            constraintSet.Connect(view.Id, ConstraintSet.Left, this.Id, ConstraintSet.Left, spacing);
            constraintSet.ApplyTo(this);
        }

        float GetSpacing()
        {
            float spacing = 0;

            // Spreads the leftover width over the gaps. For example, width 260, size 80 and 3
            // logos gives (260 - 240) / 2 = 10, with integer division.
            if (ImageSources?.Count > 1)
                spacing = (Width - (_imageSize * ImageSources.Count)) / (ImageSources.Count - 1);

            return spacing;
        }

        ImageView CreateImageView(byte[] imageSource)
        {
            var imageView = new ShapeableImageView(Context)
            {
                LayoutParameters = new ConstraintLayout.LayoutParams(_imageSize, _imageSize),
                ShapeAppearanceModel = Google.Android.Material.Shape.ShapeAppearanceModel.InvokeBuilder().SetAllCornerSizes(_imageCornerRadius).Build(),
                StrokeColor = AndroidX.Core.Content.ContextCompat.GetColorStateList(Context, Resource.Color.gray),
                StrokeWidth = _strokeWidth,
                Id = View.GenerateViewId()
            };

            imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
            imageView.SetBackgroundColor(Android.Graphics.Color.White);

            // The decode runs in the background, so the view is returned before its image is
            // ready.
            Task.Run(async () =>
            {
                await SetImage(imageView, imageSource);
            });

            return imageView;
        }

        int GetMarginLeft(int position, float spacing)
        {
            // With size 80 and spacing 10, positions 0, 1 and 2 get margins 0, 90 and 180.
            return (int)((_imageSize + spacing) * position);
        }

        async Task SetImage(ShapeableImageView image, byte[] bytes)
        {
            var bitmap = await ImageHelpers.ToImage(bytes);

            // The bitmap is applied on the main thread; a null result shows the empty-logo
            // placeholder instead.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (bitmap != null)
                {
                    image.SetImageBitmap(bitmap);
                }
                else
                {
                    image.SetImageResource(Resource.Drawable.emptylogoplaceholder);
                }
            });
        }
    }
}
