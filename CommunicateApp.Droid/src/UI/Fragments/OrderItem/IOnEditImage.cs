/*
 * Callback contract that receives a Bitmap through ShowEditImage.
 */
using Android.Graphics;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem
{
    public interface IOnEditImage
    {
        void ShowEditImage(Bitmap image);
    }
}
