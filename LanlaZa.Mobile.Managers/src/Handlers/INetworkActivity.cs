/*
 * Declares two parameterless calls, Increment and Decrement.
 */
namespace LanlaZa.Mobile.Managers.Handlers
{
    public interface INetworkActivity
    {
        void Increment();
        void Decrement();
    }
}
