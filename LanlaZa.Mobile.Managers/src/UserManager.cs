/*
 * Keeps one shared login state for the app. It drives login, re-login, expiry and logout through
 * an auth flow chosen by a demo-user flag, and stores the resulting user and flags in a
 * repository. It raises events before and after each step, on the main thread where awaited.
 * SetupRepository and AddAuthFlow must run before any member that reads the user or the flow. The
 * authenticator reports refreshed or expired tokens back here as its listener, and an idle check
 * starts a re-login once fifteen minutes pass without a recorded interaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using LanlaZa.Mobile.DataStructures.User;
using LanlaZa.Mobile.HttpHandling.Authentication;
using LanlaZa.Mobile.HttpHandling.Consents;
using LanlaZa.Mobile.HttpHandling.Exceptions;
using LanlaZa.Mobile.HttpHandling.PushNotifications;
using LanlaZa.Mobile.HttpHandling.Users;
using LanlaZa.Mobile.Managers.Repositories;
using System.Reactive.Linq;

namespace LanlaZa.Mobile.Managers
{
    public class UserManager : IUserAuthorization, IAuthenticatorListener
    {
        /// <summary>
        /// Preferences key for the UTC time of the last interaction made while authorized; the idle
        /// timeout is measured from it.
        /// </summary>
        private const string LastInteractionTime = "LastInteractionTime";

        public event EventHandler PreStartReLogin;
        public event EventHandler<bool> PreLogin;
        public event EventHandler<bool> PostLogin;
        public event EventHandler PreLogout;
        public event EventHandler PostLogout;
        public event EventHandler<Exception> LoginError;
        public event EventHandler<Exception> RegistrationError;
        public event EventHandler UserUpdated;

        /// <summary>
        /// Creates the single instance on first access to Instance; the constructor is private.
        /// </summary>
        private static readonly Lazy<UserManager> _lazyUserManger = new Lazy<UserManager>(() => new UserManager());
        private readonly UserSettingsManager _settingsManager;
        private IUserService _userService;
        private INotificationRegistrar _registrar;
        private UserRepository _repository;
        private IDisposable _timerSubscription;
        private IAuthFlow _flow;
        private IConsentsDataClient _consentsClient;

        /// <summary>
        /// Minutes of inactivity allowed before the session counts as expired.
        /// </summary>
        private const int IdleTimeout = 15;
        /// <summary>
        /// Minutes between idle checks after the first check has fired.
        /// </summary>
        private const int IdleTimeoutCheckFrame = 1;

        /// <summary>
        /// Built on first use from the stored demo flag and then cached; FinishLogout clears the
        /// cache so the next use rebuilds it.
        /// </summary>
        private IAuthFlow Flow => _flow ??= ConstructAuthFlow(IsDemoUser);
        private IAuthenticator Authenticator => Flow.GetAuthenticator();
        /// <summary>
        /// Maps the demo flag to a factory for the matching auth flow, filled through AddAuthFlow
        /// with at most one factory per flag.
        /// </summary>
        private readonly Dictionary<bool, Func<IAuthFlow>> _authFlowFactory = new Dictionary<bool, Func<IAuthFlow>>();

        public static UserManager Instance => _lazyUserManger.Value;
        public UserSettingsManager UserSettingsManager => _settingsManager;
        public User User => _repository.Data;

        public bool IsDemoUser => _repository.Data.IsDemoUser;
        public bool IsAuthenticating => _repository.Data.IsAuthenticating;
        public bool IsAuthenticated => _repository.Data.IsAuthenticated;
        /// <summary>
        /// True only when the stored user is authenticated, the authenticator is initialized and
        /// the stored token is still active.
        /// </summary>
        public bool IsAuthorized => (IsAuthenticated && Authenticator.IsInitialized) && User.IsActiveToken;
        /// <summary>
        /// Returns a copy of the stored connections, or an empty list when none are stored, so
        /// callers never get null.
        /// </summary>
        public IReadOnlyList<Connection> Connections => _repository.Data.Connections?.ToList() ?? new List<Connection>();
        /// <summary>
        /// Write-only: true stops the idle timer, false restarts it, recomputing the first wait
        /// from the last stored interaction.
        /// </summary>
        public bool InBackground
        {
            set
            {
                if (value)
                    ResetSessionTimer();
                else
                    StartSessionTimer();
            }
        }
        public Task<string> Token => Authenticator.GetToken();

        /// <summary>
        /// Last interaction plus fifteen minutes; with no stored value the default DateTime is
        /// used, so the result falls in year 1 and the session reads as expired.
        /// </summary>
        private DateTime ExpirationDate => Preferences.Get(LastInteractionTime, new DateTime()).AddMinutes(IdleTimeout);
        private bool IsSessionExpired => DateTime.UtcNow.Ticks > ExpirationDate.Ticks;
        // When authorization is not supported eg SilentAuth not enabled this needs to be false
        public bool UnlockSupported => Flow.UnlockSupported;


        /// <summary>
        /// Subscribes to endpoint changes and builds the clients at once, so they exist before a
        /// repository or flow is set up.
        /// </summary>
        private UserManager()
        {
            _settingsManager = UserSettingsManager.Instance;
            _settingsManager.EndpointChanged += OnEndpointsChanged;
            OnEndpointsChanged();
        }

        /// <summary>
        /// Builds all three clients anew from a fresh factory on each call, so they follow the
        /// endpoints current at that moment.
        /// </summary>
        private void OnEndpointsChanged(object sender = null, EventArgs e = null)
        {
            var handlerFactory = new HandlerFactory();
            _userService = handlerFactory.CreateUserHandler(this);
            _registrar = handlerFactory.CreateNotificationHandler(this);
            _consentsClient = handlerFactory.CreateConsentsClient(this);
        }
        public void SetupRepository(UserRepository repository)
        {
            _repository = repository;
        }

        public void AddAuthFlow(bool isDemoUser, Func<IAuthFlow> authFlow)
        {
            // A second registration for the same flag is ignored, so the first factory wins.
            if (_authFlowFactory.ContainsKey(isDemoUser)) return;

            _authFlowFactory.Add(isDemoUser, authFlow);
        }

        private IAuthFlow ConstructAuthFlow(bool isDemoUser)
        {
            // The indexer throws KeyNotFoundException when no factory was added for this flag.
            var flow = _authFlowFactory[isDemoUser]();

            // Setting this manager as listener routes the authenticator's token refresh and expiry
            // callbacks to TokenRefreshed and TokenExpired.
            flow.GetAuthenticator().AuthenticatorListener = this;

            return flow;
        }

        public bool StartLogin(bool asDemoUser)
        {
            // An already authenticated user goes through re-login instead of a fresh login.
            if (IsAuthenticated)
                return StartReLogin();

            StartLoginFlow(asDemoUser);

            return true;
        }

        private void StartLoginFlow(bool asDemoUser)
        {
            // Replaces any cached flow with one for the requested mode, since the stored demo flag
            // may still describe the previous user.
            _flow = ConstructAuthFlow(asDemoUser);
            UserAuthenticating();
            Flow.StartLoginFlow(Authenticator.AuthorizationFlowEndpoint);
        }

        /// <summary>
        /// Does nothing unless a login is in progress. Canceled ends with no event, Failed raises
        /// LoginError, and any other response runs the full setup below.
        /// </summary>
        public async Task FinishLogin(AuthResponse response, string code)
        {
            if (!IsAuthenticating)
                return;

            switch (response)
            {
                case AuthResponse.Canceled:
                    break;
                case AuthResponse.Failed:
                    LoginError?.Invoke(this, new Exception("Unknown exception on login."));
                    break;
                default:
                    try
                    {
                        await MainThread.InvokeOnMainThreadAsync(() => PreLogin?.Invoke(this, true));
                        await Authenticator.SetupAsync(code);
                        // Saves the fetched user, which the settings step below needs for its demo
                        // flag and company country.
                        await UpdateUser();
                        await _settingsManager.OnNewUserAuthenticating();
                        UserAuthenticated();
                        // Must follow UserAuthenticated, since the interaction time is only stored
                        // while IsAuthorized holds.
                        UpdateUserInteraction();
                        // The timer's first wait is computed from the interaction time stored just
                        // above.
                        StartSessionTimer();
                        await MainThread.InvokeOnMainThreadAsync(() => PostLogin?.Invoke(this, true));
                    }
                    catch (Exception e)
                    {
                        await MainThread.InvokeOnMainThreadAsync(() => LoginError?.Invoke(this, e));
                        StartLogoutFlow();
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true when a re-login flow was started; without unlock support the user is logged
        /// out and false is returned.
        /// </summary>
        public bool StartReLogin()
        {
            if (Flow.UnlockSupported)
                return StartReLoginFlow();

            StartLogoutFlow();

            return false;
        }

        private bool StartReLoginFlow()
        {
            // Re-login only unlocks an existing authenticated session.
            if (!IsAuthenticated)
                return false;

            PreStartReLogin?.Invoke(this, EventArgs.Empty);
            Flow.StartReLoginFlow(Authenticator.AuthorizationFlowEndpoint);

            return true;
        }

        /// <summary>
        /// Canceled logs the user out; Failed raises LoginError with InvalidCredentialException and
        /// leaves the session as is. Otherwise the authenticator is set up from the stored token
        /// instead of a code, logo and connections are refreshed, and pending notification changes
        /// are retried.
        /// </summary>
        public async Task FinishReLogin(AuthResponse response)
        {
            switch (response)
            {
                case AuthResponse.Canceled:
                    StartLogout();
                    break;
                case AuthResponse.Failed:
                    LoginError?.Invoke(this, new InvalidCredentialException());
                    break;
                default:
                    try
                    {
                        await MainThread.InvokeOnMainThreadAsync(() => PreLogin?.Invoke(this, false));
                        await Authenticator.SetupCached(User.Token);
                        SynchronizeUser();
                        await _settingsManager.OnUserAuthenticating();
                        UserAuthenticated();
                        UpdateUserInteraction();
                        StartSessionTimer();
                        await MainThread.InvokeOnMainThreadAsync(() => PostLogin?.Invoke(this, false));
                    }
                    catch (Exception e)
                    {
                        await MainThread.InvokeOnMainThreadAsync(() => LoginError?.Invoke(this, e));
                    }
                    break;
            }
        }

        /// <summary>
        /// Marks the user as authenticating, then lets the flow handle the expired token at the
        /// authorization endpoint.
        /// </summary>
        private void StartExpirationFlow()
        {
            UserAuthenticating();
            Flow.StartExpirationFlow(Authenticator.AuthorizationFlowEndpoint);
        }

        public void StartLogout()
        {
            StartLogoutFlow();
        }

        /// <summary>
        /// With an authenticated user the idle timer is stopped first. An active token is used to
        /// set up the authenticator, blocking through Wait, before the flow goes to the logout
        /// endpoint; an expired token ends the session locally. Without an authenticated user, the
        /// session is only ended when the token is still active.
        /// </summary>
        private void StartLogoutFlow()
        {
            if (IsAuthenticated)
            {
                ResetSessionTimer();
                //if token is still active, logout
                if (User.IsActiveToken)
                {
                    Authenticator.SetupCached(User.Token).Wait();
                    Flow.StartLogoutFlow(Authenticator.LogoutFlowEndpoint);
                }
                else //if token has expired, end session
                    FinishLogout();

                return;
            }

            if (User.IsActiveToken)
                FinishLogout();
        }

        /// <summary>
        /// Clears the demo, authenticating and authenticated flags and the token in one
        /// transaction, keeping the rest of the stored user.
        /// </summary>
        public async Task FinishLogout()
        {
            await MainThread.InvokeOnMainThreadAsync(() => PreLogout?.Invoke(this, EventArgs.Empty));
            _repository.WriteTransaction((ref User u) =>
            {
                u.IsDemoUser = false;
                u.IsAuthenticating = false;
                u.IsAuthenticated = false;
                u.Token = default(Token);
            });
            // With the cache cleared, the next Flow access rebuilds from the demo flag just reset
            // to false, so a previous demo flow is not reused.
            _flow = null; //* must not be removed
            await MainThread.InvokeOnMainThreadAsync(() => PostLogout?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Clears the whole stored user, unlike FinishLogout, which resets only the login fields.
        /// </summary>
        public void Reset()
        {
            _repository.Clear();
        }

        /// <summary>
        /// Fetches the user, stamps it with the authenticator's demo flag and the token already
        /// stored, and throws for user types the authenticator restricts, so a restricted user is
        /// never saved.
        /// </summary>
        private async Task UpdateUser()
        {
            var user = await _userService.GetUserAsync();

            user.IsDemoUser = Authenticator.IsDemo;
            user.Token = _repository.Data.Token;

            if (Authenticator.RestrictedUsers.Contains(user.UserType))
            {
                throw new UserTypeNotAllowedException();
            }

            _repository.Save(user);
        }

        /// <summary>
        /// Fetches logo and connections for the stored user, writes both in one transaction, then
        /// posts UserUpdated to the main thread without waiting.
        /// </summary>
        private async Task SynchronizeUser()
        {
            var companyLogo = await _userService.GetLogoAsync(User);
            var connections = await _userService.GetConnectionsAsync(User);

            _repository.WriteTransaction((ref User u) =>
            {
                u.CompanyLogo = companyLogo;
                u.Connections = connections;
            });

            MainThread.BeginInvokeOnMainThread(() => UserUpdated?.Invoke(this, EventArgs.Empty));
        }

        private void UserAuthenticating()
        {
            _repository.WriteTransaction((ref User u) => u.IsAuthenticating = true);
        }

        private void UserAuthenticated()
        {
            _repository.WriteTransaction((ref User u) =>
            {
                u.IsAuthenticating = false;
                u.IsAuthenticated = true;
            });
        }

        /// <summary>
        /// Records the current UTC time only while authorized; calls made before login completes
        /// leave the old value.
        /// </summary>
        public void UpdateUserInteraction()
        {
            if (IsAuthorized)
                Preferences.Set(LastInteractionTime, DateTime.UtcNow);
        }

        /// <summary>
        /// Example: last interaction 10:00, now 10:04, expiry 10:15, so the first check comes 11
        /// minutes 5 seconds from now and then every minute. If already expired, the first check
        /// comes after 5 seconds; the extra 5 seconds puts the first check past the expiry time.
        /// </summary>
        private void StartSessionTimer()
        {
            ResetSessionTimer();

            var initialWait = (ExpirationDate - DateTime.UtcNow).Ticks > 0
                ? (ExpirationDate - DateTime.UtcNow).Add(TimeSpan.FromSeconds(5))
                : TimeSpan.FromSeconds(5);

            // Observable.Timer ticks on a background scheduler, so re-login is posted to the main
            // thread; it starts again on each later tick while the user stays authenticated and
            // expired.
            _timerSubscription = (System.Reactive.Linq.Observable
                .Timer(initialWait, TimeSpan.FromMinutes(IdleTimeoutCheckFrame)))
                .Subscribe(x =>
                {
                    if (IsAuthenticated && IsSessionExpired)
                        MainThread.BeginInvokeOnMainThread(() => StartReLoginFlow());
                });
        }

        private void ResetSessionTimer()
        {
            // Disposing the subscription stops further ticks; does nothing when no timer is
            // running.
            _timerSubscription?.Dispose();
            _timerSubscription = null;
        }

        /// <summary>
        /// Listener callback: stores each refreshed token so later re-logins and logouts use it.
        /// </summary>
        public void TokenRefreshed(Token token)
        {
            _repository.WriteTransaction((ref User u) => u.Token = token);
        }

        /// <summary>
        /// Listener callback: an expired token starts the expiration flow.
        /// </summary>
        public void TokenExpired()
        {
            StartExpirationFlow();
        }

        /// <summary>
        /// A null or empty token returns false without a call; a failing registration raises
        /// RegistrationError and also returns false.
        /// </summary>
        public async Task<bool> RegisterForNotifications(string token)
        {
            if (string.IsNullOrEmpty(token))
                return false;

            try
            {
                return await _registrar.RegisterToken(User.AccountID, token);
            }
            catch (Exception e)
            {
                RegistrationError?.Invoke(this, e);
            }

            return false;
        }

        /// <summary>
        /// Unlike registration, exceptions from the registrar reach the caller.
        /// </summary>
        public async Task<bool> UnregisterForNotifications()
        {
            return await _registrar.UnsubscribeUser();
        }

        /// <summary>
        /// Any error from the consents client is swallowed and reported as false.
        /// </summary>
        public async Task<bool> AreConsentsAccepted()
        {
            try
            {
                return await _consentsClient.IsAnyOfAgreementsAccepted(User.CompanyID);
            }
            catch (Exception)
            {

            }

            return false;
        }
    }
}
