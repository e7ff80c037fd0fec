using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using LanlaZa.Mobile.Managers;

namespace CommunicateApp.Droid.Services;

/// <summary>
/// Servicio que indica si hay que mostrar el mensaje de fin de vida
/// </summary>
public class EndOfLifeService
{
    /// <summary>
    /// These flags live only in memory, so both return to false when the process restarts.
    /// </summary>
    private bool _bannerAlreadyShown = false;
    private bool _ucDialogAlreadyShown = false;
    /// <summary>
    /// Lazy gives a single instance created on first use, with thread-safe initialisation.
    /// </summary>
    private static readonly Lazy<EndOfLifeService> _lazyEndOfLifeService = new(() =>  new EndOfLifeService());

    /// <summary>
    /// Singleton instance
    /// </summary>
    public static EndOfLifeService Instance => _lazyEndOfLifeService.Value;

    /// <summary>
    /// Default private constructor
    /// </summary>
    private EndOfLifeService()
    {
    }

    public async void OpenUniteCloudUrl()
    {
        await Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.lanlaza.unitecloud");
    }

    public bool NeedShowBanner()
    {
        return false;
    }

    public async Task<bool> NeedShowUcDialog()
    {
        // Requires a clinic user with accepted consents, and the dialog not yet marked shown in
        // this process.
        var hasConsents = await UserManager.Instance.AreConsentsAccepted();
        // User needs to verify if is a clinic and with consents
        return UserManager.Instance.User.IsClinic && hasConsents && !_ucDialogAlreadyShown;
    }

    public void MarkBannerShown()
    {
        _bannerAlreadyShown = true;
    }
    
    public void MarkUcDialogShown()
    {
        _ucDialogAlreadyShown = true;
    }

    public void RestoreBanner()
    {
        _bannerAlreadyShown = false;
    }

    public void RestoreUcDialog()
    {
        _ucDialogAlreadyShown = false;
    }
}
