/*
 * Callback that receives the changed CutOffDate from the settings screen.
 */
using LanlaZa.Mobile.DataStructures.Settings;

namespace CommunicateApp.Droid.UI.Fragments.Settings
{
    public interface ISettingsRefresh
    {
        void OnCutoffChange(CutOffDate cutoff);
    }
}
