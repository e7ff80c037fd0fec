/*
 * Read-only strings for a data scheme and the login and logout redirect URIs.
 */
namespace LanlaZa.Mobile.Managers
{
    public interface IAuthenticationSettings
    {
        string DataScheme { get; }
        string AuthenticationRedirectUri { get; }
        string LogoutRedirectUri { get; }
    }
}
