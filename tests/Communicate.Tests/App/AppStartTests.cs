/*
 * Runs the real app against the local server and drives its screens from tests. The Phone fixture
 * writes a seed file, starts the server on a free loopback port, roots the app's file storage in a
 * fresh temp folder, creates MyApplication, and points every endpoint at the server. Tests open
 * activities with Launch, click buttons, and use FollowBrowser to turn each page the app opened
 * into the redirect delivered back to it. The user and settings managers, Browser.OpenedAddresses
 * and Instrumentation.Starts are shared across tests, so each test counts entries before it acts
 * and looks only at later ones. Each test ends signed out.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Communicate.Server;
using CommunicateApp.Droid;
using CommunicateApp.Droid.UI.Activities;
using CommunicateApp.Droid.UI.Fragments.Login;
using CommunicateApp.Droid.UI.Fragments.OrderList;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Managers;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Xunit;

namespace Communicate.Tests.App;

/// <summary>
/// The app started as stubs/Device starts it: MyApplication through Instrumentation, pointed at the server stand-in,
/// its screens driven through the Android stand-in. It shares the managers' singletons, so it runs with their tests.
/// </summary>
[Collection("Managers")]
public class AppStartTests : IClassFixture<AppStartTests.Phone>
{
    /// <summary>
    /// Clinic is the seed's signInUser, so every browser sign-in ends as Anna Berg of Company.
    /// </summary>
    private const string Clinic = "6f1c2a4e-0d2b-4c35-9a55-1d0c5a7e0a01", Company = "b0a1c3d5-7e9f-4a2b-8c4d-2e6f8a0b1c01";
    public const string Group = "c7d8e9f0-1a2b-4c3d-9e4f-5a6b7c8d9e01";
    /// <summary>
    /// One Phone is shared by every test in the class, so its server, app and settings carry over
    /// from test to test.
    /// </summary>
    private readonly Phone _phone;

    public AppStartTests(Phone phone) => _phone = phone;

    public sealed class Phone : IAsyncLifetime
    {
        /// <summary>
        /// GetTempFileName creates an empty file. InitializeAsync fills it and DisposeAsync deletes
        /// it.
        /// </summary>
        private readonly string _seed = Path.GetTempFileName();
        private WebApplication _server;

        public string Address { get; private set; }
        public Instrumentation Instrumentation { get; private set; }
        /// <summary>
        /// Resolved from the running server's services, so it is only usable after InitializeAsync.
        /// </summary>
        public Store Store => _server.Services.GetRequiredService<Store>();

        public async Task InitializeAsync()
        {
            // With $$, only double braces interpolate and single braces stay literal JSON. The
            // client id is the one the sign-in test expects in the authorize address. The second
            // user's showcaseUser is the name the demo sign-in asks for, which yields "Demo
            // Doctor". Both users are members of Group.
            File.WriteAllText(_seed, $$"""
            { "clients": [ { "id": "Communicate.App.Android.Production", "secret": "YOUR_PRODUCTION_CLIENT_SECRET" } ],
              "signInUser": "{{Clinic}}", "regions": [ { "id": 1, "countries": [ "DK" ] } ],
              "users": [
                { "id": "{{Clinic}}", "firstName": "Anna", "lastName": "Berg", "email": "anna@clinic.example", "roles": [ "Clinic" ], "regionId": "eu", "companyId": "{{Company}}" },
                { "id": "6f1c2a4e-0d2b-4c35-9a55-1d0c5a7e0a03", "firstName": "Demo", "lastName": "Doctor", "email": "demo@clinic.example", "roles": [ "Clinic" ], "regionId": "eu", "companyId": "{{Company}}", "showcaseUser": "communicate" } ],
              "companies": [ { "id": "{{Company}}", "name": "Harbour Dental Clinic", "country": "DK", "roles": [ "Clinic" ] } ],
              "treatmentGroups": [ { "id": "{{Group}}", "companyId": "{{Company}}", "name": "Harbour Dental Clinic",
                "members": [ "{{Clinic}}", "6f1c2a4e-0d2b-4c35-9a55-1d0c5a7e0a03" ] } ],
              "cases": [] }
            """);
            // Port 0 lets the system pick a free port. Single() then reads back the one address
            // actually bound and fails if there is not exactly one.
            _server = Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", _seed });
            await _server.StartAsync();
            Address = Program.Addresses(_server).Single();

            // Set before the application is created so everything the app writes lands in a folder
            // no earlier run has touched.
            FileSystem.Root = Directory.CreateTempSubdirectory("app").FullName;
            Instrumentation = new Instrumentation("communicate.app", FileSystem.Root);
            Instrumentation.CallApplicationOnCreate(Instrumentation.NewApplication(typeof(MyApplication)));
            // Runs after OnCreate, so these endpoints replace whatever the application configured
            // at start.
            PointAtServer();
        }

        /// <summary>As the start does: every endpoint at the server, metadata, origin and regions under its /api.</summary>
        public void PointAtServer()
        {
            var settings = UserSettingsManager.Instance;
            // The current client id and secret are carried over, so the token endpoint's client
            // check still matches the seeded client.
            settings.Update(new EndpointConfiguration(settings.ClientApplicationId, settings.ClientApplicationSecret)
            {
                UserApiEndPoint = Address, DataServiceEndPoint = Address, TreatmentGroupsServiceEndpoint = Address,
                ConnectionServiceEndPoint = Address, IdentityApiEndPoint = Address, IntegrationApiEndPoint = Address,
                ConsentsApiEndPoint = Address, CaseOriginApiEndPoint = Address + "/api",
                MetadataDiscoveryApiEndPoint = Address + "/api", ActiveRegionsApiEndPoint = Address + "/api"
            });
        }

        public T Launch<T>(Intent intent = null) where T : Activity
        {
            // The calls follow Android's launch order: create, start, post-create, resume. A null
            // bundle means a fresh start with no saved state.
            var activity = (T)Instrumentation.NewActivity(typeof(T), intent);
            Instrumentation.CallActivityOnCreate(activity, null);
            Instrumentation.CallActivityOnStart(activity);
            Instrumentation.CallActivityOnPostCreate(activity, null);
            Instrumentation.CallActivityOnResume(activity);
            return activity;
        }

        /// <summary>Follows the page the app opened in the browser to the redirect back into the app and delivers it.</summary>
        public async Task FollowBrowser(Activity target, int opened)
        {
            // opened is the count taken before the action, so the page to follow is the first one
            // added after it.
            await Until(() => Browser.OpenedAddresses.Count > opened);
            // Redirects are not followed, so the server's Location header can be read: authorize
            // points it at redirect_uri with the code, and end-session points it at
            // post_logout_redirect_uri.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var redirect = (await http.GetAsync(Browser.OpenedAddresses[opened])).Headers.Location;
            // Delivered as a VIEW intent to OnNewIntent, the way a browser hands a link back to an
            // activity that is already running.
            Instrumentation.CallActivityOnNewIntent(target, new Intent(Intent.ActionView, Android.Net.Uri.Parse(redirect.ToString())));
        }

        public async Task DisposeAsync()
        {
            await _server.StopAsync();
            File.Delete(_seed);
        }
    }

    private static async Task Until(Func<bool> condition)
    {
        // Polls every 50 ms and fails once 20000 ms have passed, that is after 400 polls.
        for (var waited = 0; !condition(); waited += 50)
        {
            Assert.True(waited < 20000, "timed out");
            await Task.Delay(50);
        }
    }

    /// <summary>
    /// Skipping the first after entries ignores MainActivity starts from earlier steps or tests.
    /// </summary>
    private ActivityStart MainActivityStart(int after) =>
        _phone.Instrumentation.Starts.Skip(after).FirstOrDefault(s => s.Intent.Component == typeof(MainActivity));

    [Fact]
    public async Task StartWiresTheBrowserAndTheDemoSignInAndTheLoginEvents()
    {
        var auth = _phone.Launch<CommunicateAuthActivity>();
        // Counted after the login screen opened, so only starts caused by the clicks below are
        // checked.
        var starts = _phone.Instrumentation.Starts.Count;

        var opened = Browser.OpenedAddresses.Count;
        auth.FindViewById<Button>(Resource.Id.login_button).PerformClick();
        await _phone.FollowBrowser(auth, opened);
        // StartsWith also pins the order of the query: client_id comes first, then the escaped
        // redirect_uri.
        Assert.StartsWith(_phone.Address + "/connect/authorize?client_id=Communicate.App.Android.Production&redirect_uri="
            + Uri.EscapeDataString("https://mobileapps.vendor.example/android/communicate/auth"), Browser.OpenedAddresses[opened].ToString());
        await Until(() => MainActivityStart(starts) != null);
        Assert.Equal(1, MainActivityStart(starts).RequestCode);
        // Anna Berg comes from signInUser, which proves the code from the browser step was
        // redeemed for that user.
        Assert.Equal((true, false, "Anna Berg"), (UserManager.Instance.IsAuthenticated, UserManager.Instance.IsDemoUser, UserManager.Instance.User.FullName));
        Assert.True(CaseManager.Instance.IsReady);

        // Logging out goes through the identity server's end-session page and back; the main screen started with code 1 closes.
        UserManager.Instance.StartLogout();
        // Logging out opens a second page, so it sits at index opened + 1.
        await _phone.FollowBrowser(auth, opened + 1);
        await Until(() => !UserManager.Instance.IsAuthenticated);
        // The same start record is checked, because logging out adds no new MainActivity start.
        Assert.True(MainActivityStart(starts).FinishRequested);

        // The count is taken again so the demo sign-in's MainActivity start is not confused with
        // the first one.
        starts = _phone.Instrumentation.Starts.Count;
        auth.FindViewById<Button>(Resource.Id.demo_button).PerformClick();
        await Until(() => MainActivityStart(starts) != null);
        Assert.Equal((true, true, "Demo Doctor"), (UserManager.Instance.IsAuthenticated, UserManager.Instance.IsDemoUser, UserManager.Instance.User.FullName));
        // Only the login and logout pages were opened, which shows the demo sign-in needed no
        // browser.
        Assert.Equal(opened + 2, Browser.OpenedAddresses.Count);
        // Leaves the shared managers signed out for the next test.
        await UserManager.Instance.FinishLogout();
    }

    [Fact]
    public void LoginScreenOpensWithItsFragmentSetUpForTheEnvironments()
    {
        var auth = _phone.Launch<CommunicateAuthActivity>();
        Assert.IsType<CommunicateLoginFragment>(auth.SupportFragmentManager.FindFragmentById(Resource.Id.login_fragment));
        // Production is the environment the screen starts on.
        Assert.Equal("Production", auth.FindViewById<TextView>(Resource.Id.environment_text).Text);

        // Switching environments rewrites the shared settings, which the assertion shows by the
        // staging identity address and client id.
        auth.FindViewById<Button>(Resource.Id.environment_staging).PerformClick();
        try
        {
            Assert.Equal(("Staging", ServerChoice.Staging, "https://staging-identity.vendor.example", "Communicate.App.Android.Staging"),
                (auth.FindViewById<TextView>(Resource.Id.environment_text).Text, UserSettingsManager.Instance.CaseApiServerChoice,
                 UserSettingsManager.Instance.IdentityApiEndPoint, UserSettingsManager.Instance.ClientApplicationId));
        }
        finally
        {
            // Runs even if the assertion fails. Switching back alone is not enough, because the
            // endpoints then still point at production, so PointAtServer re-aims them at the local
            // server.
            auth.FindViewById<Button>(Resource.Id.environment_production).PerformClick();
            _phone.PointAtServer();
        }
    }

    [Fact]
    public async Task MainActivityBuildsItsMenuAndShowsTheCaseList()
    {
        // The name asserted below shows that passing true signs in the showcase user. No browser
        // page is followed, so waiting on IsAuthenticated is enough.
        UserManager.Instance.StartLogin(true);
        await Until(() => UserManager.Instance.IsAuthenticated);

        var main = _phone.Launch<MainActivity>();
        try
        {
            var menu = main.FindViewById<RecyclerView>(Resource.Id.menu_recycler_view);
            Assert.Equal(4, menu.GetAdapter().ItemCount);
            Assert.Equal("Demo Doctor", main.FindViewById<TextView>(Resource.Id.name).Text);
            var fragments = main.SupportFragmentManager;
            // Only the order list is visible at start; the create-patient and settings fragments
            // exist but are hidden.
            Assert.False(fragments.FindFragmentByTag(nameof(OrderListMainFragment)).IsHidden);
            Assert.True(fragments.FindFragmentByTag("CreatePatientFragment").IsHidden);
            Assert.True(fragments.FindFragmentByTag("SettingsFragment").IsHidden);
        }
        finally
        {
            // Signs out first, then runs the rest of the lifecycle in reverse order (pause, stop,
            // destroy), so the activity is torn down even when an assertion fails.
            await UserManager.Instance.FinishLogout();
            _phone.Instrumentation.CallActivityOnPause(main);
            _phone.Instrumentation.CallActivityOnStop(main);
            _phone.Instrumentation.CallActivityOnDestroy(main);
        }
    }
}
