/*
 * Serves a pager with one ImageView page per attachment in the sorted set. Each page is built and
 * added to the container, then filled when the image cache returns its bitmap. A tap on a page
 * hands that ImageView to OnFullScreen. Since GetItemPosition always returns PositionNone,
 * notifying the pager rebuilds every page and loads each image again.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.Droid.Shared.Storage.Extensions;
using LanlaZa.Mobile.Managers;
using Microsoft.Maui.ApplicationModel;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters
{
    /// <summary>
    /// One page per image of the case; tapping a page opens it full screen.
    /// </summary>
    public class ImageSliderAdapter : PagerAdapter
    {
        private readonly FragmentActivity _activity;
        /// <summary>
        /// Page positions follow the set's sort order.
        /// </summary>
        private readonly SortedSet<AttachmentInfo> _attachments;

        public ImageSliderAdapter(FragmentActivity activity, SortedSet<AttachmentInfo> attachments)
        {
            _activity = activity;
            _attachments = attachments;
        }

        public IOnFullScreen OnFullScreen { get; set; }

        public override int Count => _attachments.Count;

        /// <summary>
        /// The page object is the ImageView itself.
        /// </summary>
        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => view == @object;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var image = new ImageView(_activity);
            image.SetScaleType(ImageView.ScaleType.CenterCrop);
            // Nothing happens when OnFullScreen is unset.
            image.Click += (sender, e) => OnFullScreen?.OnShowFullScreenImage(image);
            container.AddView(image);
            // Loading is started without waiting, so the page is returned before its image
            // arrives.
            Load(image, _attachments.ElementAt(position));
            return image;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            container.RemoveView((View)@object);
        }

        /// <summary>
        /// Images not downloaded yet stay empty until the list is notified again.
        /// </summary>
        private static async void Load(ImageView image, AttachmentInfo attachment)
        {
            var bitmap = await CaseManager.Instance.ImageCache().ImageAsync(attachment);
            // When the cache returns null, the page stays empty.
            if (bitmap != null)
                MainThread.BeginInvokeOnMainThread(() => image.SetImageBitmap(bitmap));
        }

        /// <summary>
        /// Every page counts as changed, so each is destroyed and built again on notification.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object @object) => PositionNone;
    }
}
