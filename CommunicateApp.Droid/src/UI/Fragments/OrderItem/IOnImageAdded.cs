/*
 * Asynchronous callback contract that takes a Bitmap; callers can await the returned Task.
 */
using Android.Graphics;
using System.Threading.Tasks;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem
{
    public interface IOnImageAdded
    {
        Task AddImageAsync(Bitmap bitmap);
    }
}
