using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Droid.Shared.UI.Fragments.Login
{
    /// <summary>
    /// The fragment an AuthActivity declares as its login screen.
    /// </summary>
    public interface ILoginFragment
    {
        void Setup(UserManager userManager, IEnvironmentSettings environmentSettings);

        /// <summary>
        /// Shown while a sign-in that came back from the browser is being completed.
        /// </summary>
        void ShowProgress(bool show);
    }
}
