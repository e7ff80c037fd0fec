/*
 * Classifies table rows as header, element, footer or placeholder entries.
 */
namespace CommunicateApp.Droid.UI.Adapters
{
    public enum TableViewType
    {
        Header,
        Element,
        Footer,
        Placeholder
    }
}
