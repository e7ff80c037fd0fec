/*
 * Five values: three colours, plus a single clear and a clear-all option.
 */
namespace CommunicateApp.Droid.UI.Adapters
{
    public enum EditImageViewType
    {
        Red,
        Black,
        Blue,
        Clear,
        ClearAll
    }
}
