/*
 * Callback contract that receives a newly chosen CutOffDate value.
 */
using LanlaZa.Mobile.Managers.Models;

namespace CommunicateApp.Droid.UI.Fragments
{
    public interface ISettingsRefresh
    {
        void OnCutoffChange(CutOffDate cutoff);
    }
}
