/*
 * Two callback contracts: one shows a Bitmap for editing, shows the 3D model or refreshes state
 * from the server asynchronously, and the other shows an ImageView full screen.
 */
using System.Threading.Tasks;
using Android.Graphics;
using Android.Widget;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem
{
    public interface IBottomViewListener
    {
        void ShowEditImage(Bitmap bitmap);

        void Show3DModel();

        Task UpdateStateFromServerAsync();
    }

    public interface IOnFullScreen
    {
        void OnShowFullScreenImage(ImageView image);
    }
}
