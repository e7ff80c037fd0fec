/*
 * Callback contract that receives a focus state and a new text string.
 */
namespace CommunicateApp.Droid.UI.Custom
{
    public interface ISearchChangedtListener
    {
        void OnFocusChanged(bool hasFocus);

    	void OnTextChanged(string text);
    }
}
