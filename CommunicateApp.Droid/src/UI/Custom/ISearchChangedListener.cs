/*
 * Callback contract receiving a search input's focus changes and changed text.
 */
namespace CommunicateApp.Droid.UI.Custom
{
    public interface ISearchChangedListener
    {
        void OnFocusChanged(bool hasFocus);
        void OnTextChanged(string text);
    }
}
