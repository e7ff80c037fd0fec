/*
 * Server environments the app can target; Production is the zero default.
 */
namespace LanlaZa.Mobile.DataStructures.Settings
{
    public enum ServerChoice
    {
        Production,
        Staging,
        Testing
    }
}
