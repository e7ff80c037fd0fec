/*
 * Drives the app end to end through AppRun. Each test starts a run with its own server and seeded
 * Store and sends text commands such as taps, swipes, typing and picker results. It then waits on
 * screen text and checks either the requests the server recorded or what the Store holds. Listed
 * waits until both seeded cases show, and Unlock completes the re-login that covers the app after
 * it comes back from the background. Photo writes a PNG of a chosen size to answer pickers, and
 * Until polls the Store under its lock.
 */
using System.Buffers.Binary;
using System.Globalization;
using System.Text.RegularExpressions;
using Communicate.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Communicate.Tests.EndToEnd;

/// <summary>
/// The app's jobs from the start: stubs/Device runs the app in its own process against the server stand-in the
/// test starts, driven by the commands a person types and checked on what it prints and what the server was sent.
/// The device processes run on their own, after the in-process tests, so they do not slow those down.
/// </summary>
[Collection("EndToEnd")]
public class EndToEndTests
{
    [Fact]
    public async Task SignInFollowsTheBrowserAndOpensTheMainScreenWithTheUsersCompanyGroupsAndConnections()
    {
        await using var run = await AppRun.StartAsync();
        run.Send("tap login_button");
        // The output Expect returns on the way to the main screen must include the browser opening
        // on the local server.
        Assert.Contains("> browser opens http://127.0.0.1:", run.Expect("> started MainActivity"));
        Assert.Contains("#name \"Anna Berg\"", run.Send("tap menuButton").Screen("#company \"Harbour Dental Clinic\""));
        // Each entry is matched by method and the start of the path, covering the authorize
        // redirect, the token exchange and every request that fills the main screen.
        foreach (var call in new[] { "GET /connect/authorize?client_id=Communicate.App.Android.Production&", "POST /connect/token",
            $"GET /api/users/{AppRun.Clinic}", $"GET /api/companies/{AppRun.Company}", $"GET /api/companies/current/users/{AppRun.Clinic}/treatmentgroups?",
            $"GET /api/connections?treatmentGroupId={AppRun.Group}", $"GET /api/regions/treatmentgroups/{AppRun.Group}" })
            Assert.NotEmpty(run.Sent(call));
    }

    [Fact]
    public async Task DemoSignInTakesTheShowcaseUsersTokenFromTheProxyWithoutTheBrowser()
    {
        await using var run = await AppRun.StartAsync();
        run.Send("tap demo_button").Expect("> started MainActivity");
        Listed(run);
        // Leaving the app and coming back keeps the demo user in the case they had open.
        run.Send("permission grant").Send("tap patientNameTextView 1").Screen("#titleTexview \"Maria Jensen\"");
        run.Send("home").Send("return").Screen("#titleTexview \"Maria Jensen\"");
        Assert.Contains("#name \"Demo Doctor\"", run.Send("back").Send("tap menuButton").Screen("#company \"Harbour Dental Clinic\""));
        // The demo sign-in asks the proxy for its token exactly once and never reaches the
        // authorize endpoint.
        Assert.Single(run.Sent("GET /showcase/token?code=YOUR_PRODUCTION_CLIENT_SECRET&showcaseUser=communicate"));
        Assert.Empty(run.Sent("GET /connect/authorize"));
    }

    [Fact]
    public async Task CaseListShowsTheSeededCasesByMonthAndPullToRefreshFetchesOnlyWhatChanged()
    {
        await using var run = await AppRun.StartAsync();
        run.SignIn();
        // The month heading the list is expected to show for the older case: the month of three
        // days ago, in English and upper case.
        var month = DateTime.Now.AddDays(-3).ToString("MMMM yyyy", CultureInfo.GetCultureInfo("en")).ToUpperInvariant();
        Assert.Matches(new Regex($"\"TODAY\".*\"Maria Jensen\".*\"Design in review\".*\"{month}\".*\"Peter Nielsen\".*\"Received\"", RegexOptions.Singleline),
            Listed(run));

        // Changed a second ago: the app asks for the changes up to the current whole second.
        var added = Guid.NewGuid().ToString();
        // The Store is shared with the running server, so it is changed only under its lock.
        lock (run.Store.Lock)
            run.Store.AddCase(new SeedCase { Id = new Guid(added), RegionId = 1, TreatmentGroups = { new Guid(AppRun.Group) }, PatientName = "Karen Holm",
                Created = DateTime.UtcNow.AddSeconds(-1), UpdatedOn = DateTime.UtcNow.AddSeconds(-1), State = "Scanned", StateFlag = "Sent" }, new());
        run.Send("pull refresher");
        Assert.Matches(new Regex($"\"TODAY\".*\"Karen Holm\".*\"{month}\"", RegexOptions.Singleline), run.Screen("\"Karen Holm\""));
        // Two update queries: one at sign-in and one for the pull.
        Assert.Equal(2, run.Sent("GET /regional/1/updatedcases?").Count);
        // Splitting "GET /regional/1/cases/{id}" on '/' gives five parts with the id last, so
        // longer paths under a case are dropped and only whole-case fetches are counted.
        var fetched = run.Sent("GET /regional/1/cases/").Select(r => r.Split('/')).Where(r => r.Length == 5).Select(r => r[4]);
        // Each case is fetched exactly once: both seeded cases at sign-in, and only the added one
        // on the pull.
        Assert.Equal(new[] { AppRun.Maria, AppRun.Peter, added }.Order(), fetched.Order());
    }

    [Fact]
    public async Task SignInWithACodeTheServerNeverIssuedShowsTheLoginError()
    {
        // The browser comes back to the app with a code other than the one the server gave.
        await using var run = await AppRun.StartAsync(arrange: server => server.Use((context, next) =>
        {
            // OnStarting runs just before the headers go out, after the server has set Location,
            // so the redirect can still be rewritten here.
            context.Response.OnStarting(() =>
            {
                var location = context.Response.Headers.Location.ToString();
                // Only redirects that carry a code are touched, and the code's value up to the
                // next & is replaced, so the app brings back a code the server never issued.
                if (location.Contains("code="))
                    context.Response.Headers.Location = Regex.Replace(location, "code=[^&]+", "code=wrong");
                return Task.CompletedTask;
            });
            return next(context);
        }));
        run.Send("tap login_button");
        var output = run.Expect("Sign-in failed");
        Assert.DoesNotContain("started MainActivity", output);
        // The app still tries the token exchange once; because that fails, no user data is ever
        // requested.
        Assert.Single(run.Sent("POST /connect/token"));
        Assert.Empty(run.Sent("GET /api/users/"));
        Assert.Contains("#login_button \"Sign in\"", run.Screen("#login_button"));
    }

    [Fact]
    public async Task LogOutFromTheMenuEndsTheSessionAtTheServerAndReturnsToTheLoginScreen()
    {
        await using var run = await AppRun.StartAsync();
        run.SignIn();
        run.Send("tap menuButton").Send("tap logout").Screen("== dialog");
        run.Send("tap button1").Expect("> finished MainActivity");
        Assert.Contains("#login_button \"Sign in\"", run.Screen("#login_button"));

        // Each Sent entry starts with "GET ", so dropping those four characters and adding a host
        // gives a URI whose query can be parsed.
        var endSession = new Uri("http://server" + run.Sent("GET /connect/endsession?").Single().Substring(4));
        var query = QueryHelpers.ParseQuery(endSession.Query);
        Assert.Equal("https://mobileapps.vendor.example/android/communicate/logout", query["post_logout_redirect_uri"]);
        // The id_token_hint must pass the server's own Tokens validation and name the signed-in
        // clinic user as sub.
        Assert.Equal(AppRun.Clinic, run.Server.Services.GetRequiredService<Tokens>().Validate(query["id_token_hint"])?.FindFirst("sub")?.Value);
    }

    [Fact]
    public async Task ACaseOpensFromTheListWithItsCommentAndItsPhotosTurnPageAndZoomFullScreen()
    {
        await using var run = await AppRun.StartAsync();
        Listed(run.SignIn());
        run.Send("tap patientNameTextView 1");
        Assert.Contains("#comment_text \"Margin is short on 11.\"", run.Screen("#titleTexview \"Maria Jensen\""));
        // The second case has two photos, so its slider opens on page 1 of 2.
        run.Send("back").Send("tap patientNameTextView 2").Screen("#vpSlider [page 1/2]");
        run.Send("page vpSlider 2").Screen("#vpSlider [page 2/2]");
        // Tapping the slider opens the photo full screen, where the pinch gives zoom 2.0.
        run.Send("tap vpSlider").Send("pinch imageView 2").Screen("TouchImageView #imageView (zoom 2.0)");
    }

    [Fact]
    public async Task TheConnectionFilterKeepsTheLabsCasesAndASwipedCaseStaysHiddenAfterAPull()
    {
        await using var run = await AppRun.StartAsync();
        Listed(run.SignIn());
        run.Send("tap filtersButton").Screen("#viewProvider_Name \"Lars Holm\"");
        // Tapping the third provider and closing the filters hides the second seeded case; a
        // second tap on the same provider brings it back.
        run.Send("tap viewProvider_Root 3").Send("back");
        Assert.DoesNotContain("Peter Nielsen", run.Screen("#filtersView"));
        run.Send("tap filtersButton").Send("tap viewProvider_Root 3").Send("back").Screen("\"Peter Nielsen\"");

        // The left swipe reveals the item's action button. After the tap the case is hidden, and
        // the pull must not bring it back.
        run.Send("swipe itemOrderContainerView 2 left").Send("tap action_button 2").Send("pull refresher");
        Assert.DoesNotContain("Peter Nielsen", run.Screen("\"Maria Jensen\""));
        // Two update queries, one at sign-in and one for the pull, so the hidden case stayed
        // hidden across a real refresh.
        Assert.Equal(2, run.Sent("GET /regional/1/updatedcases?").Count);
    }

    [Fact]
    public async Task TheModelsSliderSetsItsOpacityAndADoubleTapResetsTheCameraADragTurned()
    {
        await using var run = await AppRun.StartAsync();
        run.SignIn().Screen("\"Maria Jensen\"");
        // The model is framed for the view it fills (width to height): 1080x480 in the case, the full screen maximised.
        run.Send("tap patientNameTextView 1").Screen("{drew 1: opacity 1.00;", screen => screen.Contains("aspect 2.25}"));
        // An aspect of 0.50 means the maximised view is half as wide as it is high.
        run.Send("tap flModel3D").Screen("#ibSliders", screen => screen.Contains("aspect 0.50}"));
        // A seek position of 40 gives opacity 0.40.
        run.Send("tap ibSliders").Send("slide seekBar 40").Screen("{drew 1: opacity 0.40;");
        // The camera's view matrix: a fitted camera looks straight at the model, turned it is rotated.
        const string straight = "camera 1.00 0.00 0.00 0.00 0.00 1.00 0.00 0.00 0.00 0.00 1.00 0.00";
        Assert.DoesNotContain(straight, run.Send("swipe flModel3D left").Screen("#glTextureView"));
        Assert.Contains(straight, run.Send("doubletap flModel3D").Screen("#glTextureView"));
        // Minimised, once the comments are back, it is framed for the case's model area again.
        run.Send("tap ibMinimize").Screen("#comments", screen => screen.Contains("aspect 2.25}"));
    }

    /// <summary>A photo of that size: a PNG whose header (what the Bitmap stand-in reads) says so.</summary>
    private static string Photo(int width, int height = 1)
    {
        var png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", "dent.png"));
        // In a PNG the IHDR width and height are big-endian 32-bit values at bytes 16 and 20,
        // after the 8-byte signature and the chunk's length and type; only these bytes are
        // overwritten.
        BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(16), width);
        BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(20), height);
        // The file is named by size, so calls with the same size overwrite one file.
        var file = Path.Combine(Path.GetTempPath(), $"communicate-photo-{width}x{height}.png");
        File.WriteAllBytes(file, png);
        return file;
    }

    /// <summary>
    /// Polls for up to 30 seconds and takes the Store lock for every check, because the server
    /// changes the Store from other threads; it returns false on timeout, which callers assert.
    /// </summary>
    private static bool Until(Func<bool> condition, Store store) => SpinWait.SpinUntil(() => { lock (store.Lock) return condition(); }, 30000);

    [Fact]
    public async Task ACommentTakesACameraPhotoOnceThePermissionIsGrantedAndAGalleryImage()
    {
        await using var run = await AppRun.StartAsync();
        run.SignIn().Screen("\"Maria Jensen\"");
        run.Send("tap itemOrderContainerView").Screen("#buttonAddComment");
        run.Send("tap buttonAddComment").Send("tap buttonAddImage").Send("tap takePhoto");
        run.Expect("> permission prompt: android.permission.CAMERA");
        // Denying the prompt only shows a toast, so the camera opens on a second attempt once
        // permission is granted.
        run.Send("permission deny").Expect("> toast Permission was denied.");
        run.Send("tap buttonAddImage").Send("tap takePhoto").Send("permission grant").Expect("IMAGE_CAPTURE  waits for a result");
        run.Send($"result ok {Photo(900, 1600)}").Send("tap ibOkEditImage").Send("tap buttonAddImage").Send("tap importPhoto").Expect("PICK image/* waits for a result");
        // Two previews mean both the camera photo and the gallery image were attached.
        run.Send($"result ok {Photo(420, 300)}").Send("tap ibOkEditImage").Screen("#previewImage", screen => Regex.Matches(screen, "#previewImage").Count == 2);
        run.Send("type commentInput Margin photos").Send("tap buttonSend");
        // Waits until the comment with both attachments is stored. The stored files' headers must
        // then give 900/1600 = 0.5625 and 420/300 = 1.4, in the order the photos were added.
        Assert.True(Until(() => run.Store.Cases[new Guid(AppRun.Maria)].Case.Comments.Any(c => c.ShortComment == "Margin photos" && c.Attachments.Count == 2), run.Store));
        // The stored images keep the photos' proportions (width to height).
        lock (run.Store.Lock)
            Assert.Equal(new[] { 900.0 / 1600, 420.0 / 300 }, run.Store.Cases[new Guid(AppRun.Maria)].Case.Comments.Single(c => c.ShortComment == "Margin photos").Attachments
                .Select(a => run.Store.Files[a.Id]).Select(png => 1.0 * BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)) / BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20))));
    }

    [Fact]
    public async Task APatientCaseCreatedFromTwoGalleryPhotosComesBackInTheList()
    {
        await using var run = await AppRun.StartAsync();
        // Once the first-time help has opened over the list.
        run.SignIn().Screen("#guideTitle");
        // Every picker in this test is answered with a generated photo file path.
        run.Send("tap menuButton").Send("tap tvName 2").Send("tap addAttachmentRelativeLayout").Send("tap button1").Expect("waits for a result");
        run.Send($"result ok {Photo(20)}").Screen("#frame_layout_container");
        run.Send("tap frame_layout_container").Send("tap button1").Expect("waits for a result");
        // Waits until two info images show, one for each photo.
        run.Send($"result ok {Photo(30)}").Screen("#iv_info_image", screen => Regex.Matches(screen, "#iv_info_image").Count == 2);
        run.Send("type etText 1 Karen").Send("type etText 2 Holm").Send("tap patientCreateButton");
        run.Screen("#navigateToCasesButton");
        run.Send("tap navigateToCasesButton").Screen("\"Karen Holm\"");
        lock (run.Store.Lock)
            Assert.Equal(2, run.Store.Cases.Values.Single(c => c.Case.PatientName == "Karen Holm").Case.Attachments.Count);
        // The newest case, first in the list, opens with its photos.
        Assert.Contains("#titleTexview \"Karen Holm\"", run.Send("tap patientNameTextView 1").Screen("#vpSlider [page 1/2]"));
    }

    [Fact]
    public async Task APushShowsItsCaseToGoToOnceNotificationsAreAllowedAndANewTokenReachesThePushSubscription()
    {
        await using var run = await AppRun.StartAsync();
        run.SignIn().Screen("\"Peter Nielsen\"");
        run.Send("token device-token-2");
        // The new device token must reach the server as the signed-in user's subscription.
        Assert.True(Until(() => run.Store.Subscriptions.GetValueOrDefault(new Guid(AppRun.Clinic)) == "device-token-2", run.Store));
        run.Send($"push {AppRun.Peter}").Screen("The case of Peter Nielsen was updated.");
        run.Send("tap button1").Screen("#titleTexview \"Peter Nielsen\"");
        // One that comes while the app is in the background shows once the app is back.
        Assert.Contains("The case of Peter Nielsen was updated.", Unlock(run.Send("home").Send($"push {AppRun.Peter}").Send("return")));
    }

    /// <summary>The screen once both seeded cases are listed (the list fills oldest first).</summary>
    private static string Listed(AppRun run) => run.Screen("\"Peter Nielsen\"", screen => screen.Contains("\"Maria Jensen\""));

    /// <summary>While the re-login's sign-in page waits, the lock screen covers the app; signing in there lifts it. Returns the screen then.</summary>
    private static string Unlock(AppRun run)
    {
        Assert.Contains("#lock_screen", run.Screen("waits for a result"));
        // "result ok" answers the waiting sign-in page, after which the browser must return to the
        // app's auth callback.
        run.Send("result ok").Expect("> browser comes back with https://mobileapps.vendor.example/android/communicate/auth");
        return run.Screen("== MainActivity", screen => !screen.Contains("#lock_screen"));
    }

    [Fact]
    public async Task ReturningToTheAppLocksItUntilTheReLoginAndBackingOutOfTheReLoginSignsOut()
    {
        await using (var run = await AppRun.StartAsync())
        {
            run.SignIn().Screen("\"Peter Nielsen\"");
            Assert.Contains("\"Peter Nielsen\"", Unlock(run.Send("home").Send("return")));
            // Two authorize requests: the first sign-in and the re-login.
            Assert.Equal(2, run.Sent("GET /connect/authorize").Count);
        }

        // A fresh run, so the second scenario starts with its own server and Store.
        await using (var run = await AppRun.StartAsync())
        {
            run.SignIn();
            run.Send("home").Send("return").Expect("waits for a result");
            // Backing out of the waiting re-login finishes the main screen, leaving the login
            // button.
            run.Send("back").Expect("> finished MainActivity");
            Assert.Contains("#login_button", run.Screen("#login_button"));
        }
    }

    [Fact]
    public async Task ANotificationTapInTheBackgroundOpensItsCaseAfterTheUnlock()
    {
        await using var run = await AppRun.StartAsync();
        run.SignIn().Screen("\"Peter Nielsen\"");
        Unlock(run.Send("home").Send($"notification {AppRun.Peter}"));
        run.Screen("#titleTexview \"Peter Nielsen\"");
    }

    [Fact]
    public async Task AScreenshotOfTheMaximisedModelDrawnOnAndGivenAnArrowIsSentAsAPngWithAComment()
    {
        await using var run = await AppRun.StartAsync();
        run.SignIn().Screen("\"Maria Jensen\"");
        run.Send("tap patientNameTextView 1").Screen("{drew 1: opacity 1.00;");
        run.Send("tap flModel3D").Screen("#btnAddScreenshot");
        run.Send("tap btnAddScreenshot").Screen("#ibScreenshot");
        // Draws on the screenshot, then adds an arrow, which starts at an offset of 0 20.
        run.Send("tap ibScreenshot").Send("tap ibDrawingEditImage").Send("swipe drawingView left").Send("tap ibArrowEditImage").Send("tap ibAddArrow").Screen("RotaryArrowView (moved 0 20)");
        // Dragged, the arrow moves (a third of its width); its circle dragged to the left turns it there.
        run.Send("swipe 222 right").Screen("RotaryArrowView (moved 32 20)");
        // The second drag leaves the position as it was and only turns the arrow to 270.
        run.Send("swipe 111 left").Screen("RotaryArrowView (moved 32 20) (turned 270)");
        run.Send("tap ibOkEditImage").Screen("#previewImage");
        run.Send("type commentInput Screenshot of 11").Send("tap buttonSend");
        Assert.True(Until(() => run.Store.Cases[new Guid(AppRun.Maria)].Case.Comments.Any(c => c.ShortComment == "Screenshot of 11" && c.Attachments.Count == 1), run.Store));
        lock (run.Store.Lock)
        {
            var attachment = run.Store.Cases[new Guid(AppRun.Maria)].Case.Comments.Single(c => c.ShortComment == "Screenshot of 11").Attachments.Single();
            Assert.Equal("png", attachment.FileType);
            // The first four bytes are the start of the PNG signature, so the stored file really
            // is a PNG and not only labelled png.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, run.Store.Files[attachment.Id].Take(4));
        }
    }

    [Fact]
    public async Task ARestartWithTheKeptDataFolderSignsInAgainAndReachesTheList()
    {
        await using var run = await AppRun.StartAsync();
        run.SignIn().Screen("\"Peter Nielsen\"");
        // Still authenticated, signing in again is the re-login's sign-in page.
        run.Restart().Send("tap login_button").Expect("waits for a result");
        // "result ok" answers the waiting re-login page, and the main screen then starts from the
        // kept data.
        run.Send("result ok").Expect("> started MainActivity");
        run.Screen("\"Peter Nielsen\"");
    }

    [Fact]
    public async Task APullThatAddsTodaysCaseListsTodayFirstAndACaseInProductionShowsItsState()
    {
        await using var run = await AppRun.StartAsync();
        // No case of today at first: the lab's design review is gone and a case is in production at the lab.
        lock (run.Store.Lock)
        {
            // With one seeded case removed and a five-day-old one added, no case of today exists
            // before sign-in.
            run.Store.Cases.Remove(new Guid(AppRun.Maria));
            // State Scanned with flag Approved is the combination that must list as In production.
            run.Store.AddCase(new SeedCase { Id = Guid.NewGuid(), RegionId = 1, TreatmentGroups = { new Guid(AppRun.Group) }, PatientName = "Ida Lund",
                Created = DateTime.UtcNow.AddDays(-5), UpdatedOn = DateTime.UtcNow.AddDays(-5), State = "Scanned", StateFlag = "Approved" }, new());
        }
        run.SignIn();
        Assert.Matches(new Regex("\"Ida Lund\".*\"In production\"", RegexOptions.Singleline), run.Screen("\"Ida Lund\""));

        lock (run.Store.Lock)
            run.Store.AddCase(new SeedCase { Id = Guid.NewGuid(), RegionId = 1, TreatmentGroups = { new Guid(AppRun.Group) }, PatientName = "Karen Holm",
                Created = DateTime.UtcNow.AddSeconds(-1), UpdatedOn = DateTime.UtcNow.AddSeconds(-1), State = "Scanned", StateFlag = "Sent" }, new());
        run.Send("pull refresher");
        // The pull adds today's case, so the TODAY section comes first, ahead of the older seeded
        // case.
        Assert.Matches(new Regex("\"TODAY\".*\"Karen Holm\".*\"Peter Nielsen\"", RegexOptions.Singleline), run.Screen("\"Karen Holm\""));
    }
}

/// <summary>
/// Tests in this collection never run in parallel with tests of other collections.
/// </summary>
[CollectionDefinition("EndToEnd", DisableParallelization = true)]
public class EndToEndCollection { }
