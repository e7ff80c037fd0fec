using System.Reflection;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Communicate.Server;
using Communicate.Tests.App;
using Communicate.Tests.Managers;
using Communicate.Tests.ThreeD;
using CommunicateApp.Droid;
using CommunicateApp.Droid.UI.Activities;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Dialogs;
using CommunicateApp.Droid.UI.Fragments;
using CommunicateApp.Droid.UI.Fragments.Guides;
using CommunicateApp.Droid.UI.Fragments.OrderItem;
using CommunicateApp.Droid.UI.Fragments.OrderItem.Models;
using CommunicateApp.Droid.UI.Fragments.OrderList;
using CommunicateApp.Droid.UI.Fragments.Settings;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.HttpHandling.Cases;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.ThreeD.Handlers;
using LanlaZa.Mobile.ThreeD.ThreeDHandlers;
using Silk.NET.Maths;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Communicate.Tests.Screens;

/// <summary>
/// Every screen opened the way MainActivity reaches it, on the app started as the start starts it and signed in
/// through the server stand-in, with a case (a comment, an image, a cached 3D model) in CaseManager. A screen
/// that throws while opening, or looks up a view its layout lacks, fails its route.
/// </summary>
[Collection("Managers")]
public class ScreensTests : IClassFixture<AppStartTests.Phone>
{
    private const string CaseId = "case-1";
    private readonly AppStartTests.Phone _phone;

    public ScreensTests(AppStartTests.Phone phone) => _phone = phone;

    /// <summary>Waits for the app; with a <paramref name="screen"/> a touch on it lets the work the app posted for later run.</summary>
    private static async Task Until(Func<bool> condition, View screen = null)
    {
        for (var waited = 0; !condition(); waited += 50)
        {
            Assert.True(waited < 20000, "timed out");
            await Task.Delay(50);
            screen?.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, 0, 0, 0));
        }
    }

    /// <summary>A case of the clinic's group changed days ago, with a crown design (the test model file), for the server.</summary>
    private static SeedCase ServerCase(string patient, int daysAgo) => new()
    {
        Id = Guid.NewGuid(), RegionId = 1, TreatmentGroups = { new Guid(AppStartTests.Group) }, PatientName = patient, State = "Designed",
        StateFlag = "Sent", Created = DateTime.UtcNow.AddDays(-daysAgo), UpdatedOn = DateTime.UtcNow.AddDays(-daysAgo),
        Designs = new() { new Design { Id = Guid.NewGuid(), Type = "Crown", FileType = "dcm" } }
    };

    /// <summary>
    /// With just these cases on the server, signs the clinic user in through the browser and starts the main screen
    /// the app asks for.
    /// </summary>
    private async Task<MainActivity> Main(params SeedCase[] onServer)
    {
        lock (_phone.Store.Lock)
        {
            _phone.Store.Cases.Clear();
            foreach (var serverCase in onServer)
            {
                _phone.Store.Files[serverCase.Designs[0].Id] = Encoding.UTF8.GetBytes(DcmModelFileTests.ModelXml("CA", DcmModelFileTests.Strip32));
                _phone.Store.AddCase(serverCase, new());
            }
        }

        if (UserManager.Instance.IsAuthenticated)
            await UserManager.Instance.FinishLogout();
        var auth = _phone.Launch<CommunicateAuthActivity>();
        var starts = _phone.Instrumentation.Starts.Count;
        var opened = Microsoft.Maui.ApplicationModel.Browser.OpenedAddresses.Count;
        auth.FindViewById<Button>(Resource.Id.login_button).PerformClick();
        await _phone.FollowBrowser(auth, opened);
        await Until(() => _phone.Instrumentation.Starts.Skip(starts).Any(s => s.Intent.Component == typeof(MainActivity)));

        var @case = AppData.NewCase(CaseId, "Ann Lee", 1, "lab-1", "Margin is short");
        @case.AttachmentInfo.Add(new AttachmentInfo("image-1", AttachmentType.Jpg, "AB", "photo.jpg", CaseId));
        var model = Path.GetTempFileName();
        File.WriteAllText(model, DcmModelFileTests.ModelXml("CA", DcmModelFileTests.Strip32));
        await CaseManager.Instance.AddResource(CaseId, model, @case.ModelElements.Single());
        CaseManager.Instance.AddCase(@case);
        var main = _phone.Launch<MainActivity>(_phone.Instrumentation.Starts.Skip(starts).First(s => s.Intent.Component == typeof(MainActivity)).Intent);
        // The first download's list updates come on the thread it ends on: the screen is used once it has ended.
        var download = (ICaseDownloader)typeof(OrderListMainFragment).GetField("_caseDownloader", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(main.SupportFragmentManager.FindFragmentByTag(nameof(OrderListMainFragment)));
        await Until(() => !download.InProgress);
        await CaseRow(main, rows => rows.FirstOrDefault());
        return main;
    }

    private static bool IsShown(Fragment fragment) => fragment.IsAdded && !fragment.IsHidden && (fragment is DialogFragment { Dialog: not null } d
        ? Dialog.ShowingDialogs.Contains(d.Dialog) : fragment.View?.Visibility == ViewStates.Visible);

    private static T Shown<T>(FragmentManager manager) where T : Fragment
    {
        var fragment = manager.Fragments.OfType<T>().LastOrDefault();
        Assert.True(fragment != null, typeof(T).Name + " is not open");
        Assert.True(IsShown(fragment), typeof(T).Name + " is not shown");
        return fragment;
    }

    private static IEnumerable<View> Views(View view) =>
        new[] { view }.Concat(view is ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => Views(g.GetChildAt(i))) : Enumerable.Empty<View>());

    private static View Row(View root, int recyclerId, string title) =>
        Views(root.FindViewById<RecyclerView>(recyclerId)).OfType<TextView>().First(t => t.Text == title).Parent as View;

    /// <summary>Waits until the case list's download has finished and it shows a row that matches.</summary>
    private static async Task<View> CaseRow(MainActivity main, Func<IEnumerable<View>, View> match)
    {
        var list = main.SupportFragmentManager.FindFragmentByTag(nameof(OrderListMainFragment)).ChildFragmentManager.Fragments.OfType<OrderListFragment>().Single();
        View row = null;
        await Until(() =>
        {
            try { row = list.Refreshing ? null : match(Views(list.View.FindViewById<RecyclerView>(Resource.Id.recycler)).Where(v => v.Id == Resource.Id.itemOrderContainerView)); }
            catch (InvalidOperationException) { row = null; }
            return row != null;
        });
        return row;
    }

    private static string Patient(View row) => row.FindViewById<TextView>(Resource.Id.patientNameTextView).Text;

    /// <summary>Waits until the case list shows just these patients.</summary>
    private static Task ListShows(MainActivity main, params string[] patients) =>
        CaseRow(main, rows => rows.Select(Patient).Order().SequenceEqual(patients) ? rows.FirstOrDefault() : null);

    /// <summary>Taps the patient's row once the list's download has finished; returns the case screen.</summary>
    private static async Task<OrderItemFragment> OpenCase(MainActivity main, string patient)
    {
        Tap(await CaseRow(main, rows => rows.FirstOrDefault(r => Patient(r) == patient)));
        return Shown<OrderItemFragment>(main.SupportFragmentManager);
    }

    private static void Tap(View view)
    {
        view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 1, 1, 0));
        view.DispatchTouchEvent(MotionEvent.Obtain(0, 10, MotionEventActions.Up, 1, 1, 0));
    }

    private static Dialog ShowingDialog(string text) =>
        Dialog.ShowingDialogs.LastOrDefault(d => Views(d.Window.DecorView).OfType<TextView>().Any(t => t.Text == text))
        ?? throw new Xunit.Sdk.XunitException($"no dialog shows \"{text}\"");

    [Theory]
    [InlineData("Cases", typeof(OrderListMainFragment))]
    [InlineData("Create case", typeof(CreatePatientFragment))]
    [InlineData("Settings", typeof(SettingsFragment))]
    [InlineData("Help center", typeof(HelpCenterFragment))]
    public async Task MenuEntryShowsItsScreen(string entry, Type screen)
    {
        var main = await Main();
        main.FindViewById(Resource.Id.menuButton).PerformClick();
        Row(main.Window.DecorView, Resource.Id.menu_recycler_view, entry).PerformClick();

        var shown = main.SupportFragmentManager.Fragments.Where(f => !f.IsHidden && f.View?.Visibility == ViewStates.Visible).ToList();
        Assert.Contains(shown, f => f.GetType() == screen);
        Assert.Equal(entry, main.FindViewById<TextView>(Resource.Id.navigationTitle).Text);
    }

    [Fact]
    public async Task CaseTapOpensTheCaseWithItsCommentsImagesModelAndImageEditor()
    {
        var main = await Main();
        var caseScreen = await OpenCase(main, "Ann Lee");
        Assert.Contains(Views(caseScreen.View).OfType<TextView>(), t => t.Text == "Margin is short");
        // The case opens on its images (a page per image; a tap shows it full screen) while the model loads.
        var images = caseScreen.ChildFragmentManager.Fragments.OfType<Model2DFragment>().Single();
        var pager = images.View.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.vpSlider);
        Views(pager).OfType<ImageView>().Single().PerformClick();
        var fullScreen = Shown<FullScreenImageFragment>(main.SupportFragmentManager);
        fullScreen.View.FindViewById(Resource.Id.ibBackFullScreenImage).PerformClick();
        Assert.DoesNotContain(main.SupportFragmentManager.Fragments, f => f is FullScreenImageFragment);

        // Once the cached model is loaded (again after the case's update from the server) the case shows it, and the
        // 2D/3D switch appears.
        var model = caseScreen.ChildFragmentManager.Fragments.OfType<Model3DFragment>().Single();
        var switch2D3D = caseScreen.View.FindViewById(Resource.Id.ibSwitch2D3D);
        await Until(() => model.IsReady);
        for (var i = 0; i < 60 && !(IsShown(model) && switch2D3D.Visibility == ViewStates.Visible); i++)
            await Task.Delay(50);
        // A load that ends before the screen is attached leaves it on the images (the stand-in resumes awaits on pool
        // threads, not after the transaction as a main looper would); the switch then shows the loaded model.
        if (!IsShown(model))
            switch2D3D.PerformClick();
        Shown<Model3DFragment>(caseScreen.ChildFragmentManager);

        // A tap maximises the model, which stays on screen; its help is the 3D guide (the screenshot guide only while
        // taking one).
        Tap(model.View.FindViewById(Resource.Id.flModel3D));
        await Until(() => model.IsMaximized, caseScreen.View);
        Assert.True(model.View.IsShown);
        model.View.FindViewById(Resource.Id.ibHelp).PerformClick();
        Assert.Equal(GuideType.Model3D, Shown<HelpCenterFragment>(main.SupportFragmentManager).GuideType);
        main.OnBackPressed();
        main.OnBackPressed();
        await Until(() => !model.IsMaximized, caseScreen.View);

        // The comment's image button offers the 3D screenshot, which leads to the image editor and its guide.
        caseScreen.View.FindViewById(Resource.Id.buttonAddComment)?.PerformClick();
        caseScreen.View.FindViewById(Resource.Id.buttonAddImage).PerformClick();
        var attachment = Shown<AttachmentAlertDialog>(main.SupportFragmentManager);
        Assert.Equal(("3D model", "Take picture", "Import photo"), (attachment.Dialog.FindViewById<Button>(Resource.Id.takeScreenshot).Text,
            attachment.Dialog.FindViewById<Button>(Resource.Id.takePhoto).Text, attachment.Dialog.FindViewById<Button>(Resource.Id.importPhoto).Text));
        attachment.Dialog.FindViewById(Resource.Id.takeScreenshot).PerformClick();
        await Until(() => model.IsMaximized, caseScreen.View);
        model.View.FindViewById(Resource.Id.ibHelp).PerformClick();
        Assert.Equal(GuideType.Screenshot, Shown<HelpCenterFragment>(main.SupportFragmentManager).GuideType);
        main.OnBackPressed();
        model.View.FindViewById(Resource.Id.ibScreenshot).PerformClick();
        var editor = Shown<EditImageFragment>(main.SupportFragmentManager);
        editor.View.FindViewById(Resource.Id.ibInfoEditImage).PerformClick();
        Assert.Equal(GuideType.ImageFlow, Shown<HelpCenterFragment>(main.SupportFragmentManager).GuideType);

        // Approving asks first, with the title as title and the confirm label on the button.
        caseScreen.View.FindViewById(Resource.Id.approveButton).PerformClick();
        var ask = ShowingDialog(main.GetString(Resource.String.orderItemFragmentApproveTitle));
        Assert.Contains(Views(ask.Window.DecorView).OfType<Button>(), b => b.Text == main.GetString(Resource.String.orderItemFragmentApprove));
        ask.Cancel();
    }

    [Fact]
    public async Task ACaseFromTheServerOpensWithItsModelVisibleAndFramedAndNoError()
    {
        var maria = ServerCase("Maria Jensen", 2);
        var main = await Main(maria);
        var toasts = Toast.Shown.Count;
        var caseScreen = await OpenCase(main, "Maria Jensen");
        var model = caseScreen.ChildFragmentManager.Fragments.OfType<Model3DFragment>().Single();
        // Once the model is loaded (the 2D/3D switch shows) no error was shown; the model is drawn opaque.
        await Until(() => caseScreen.View.FindViewById(Resource.Id.ibSwitch2D3D).Visibility == ViewStates.Visible, caseScreen.View);
        Assert.Empty(Toast.Shown.Skip(toasts).Select(t => Views(t.View).OfType<TextView>().First().Text));

        var handler = (ModelHandler)typeof(Model3DFragment).GetField("_modelHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(model);
        Assert.Equal(1f, handler.CurrentOpacity(maria.Designs[0].Id.ToString()));
        // The camera looks at the middle of the model's bounds.
        var camera = ((Renderer)handler.Renderer).Camera;
        var centre = Vector4D.Transform(new Vector4D<float>(0.5f, 0.5f, 0.25f, 1), camera.View * camera.Projection);
        Assert.Equal((0f, 0f), (MathF.Round(centre.X / centre.W, 3), MathF.Round(centre.Y / centre.W, 3)));
    }

    [Fact]
    public async Task PullingTheCommentsPastTheTopBringsTheCommentAddedOnTheServer()
    {
        Comment Lab(string text) => new() { Id = Guid.NewGuid(), ShortComment = text, Author = "Lab", Timestamp = DateTime.UtcNow, Attachments = new List<Attachment>() };
        var maria = ServerCase("Maria Jensen", 2);
        maria.Comments = new() { Lab("The crown design is ready") };
        var caseScreen = await OpenCase(await Main(maria), "Maria Jensen");
        // Once the update the case started on opening is done (its spinner gone), the lab comments on the server (a
        // second ago: the app asks for the changes up to the current whole second).
        await Until(() => caseScreen.View.FindViewById(Resource.Id.progressBarRefresh).Visibility != ViewStates.Visible, caseScreen.View);
        var comment = Lab("Contacts are lighter now");
        lock (_phone.Store.Lock)
            _phone.Store.AddUpdate(_phone.Store.Cases[maria.Id], change => change.Comments.Add(comment)).UpdatedTime -= TimeSpan.FromSeconds(1);
        maria.Comments.Insert(0, comment);

        var comments = caseScreen.View.FindViewById<ListView>(Resource.Id.comments);
        comments.Overscroll(300);
        await Until(() => Views(comments).OfType<TextView>().Any(t => t.Text == comment.ShortComment), caseScreen.View);
    }

    [Fact]
    public async Task SettingsRowsOpenTheirScreensClearingTheCacheBringsBackTheCasesAndAShorterCutoffDropsOlderOnes()
    {
        var main = await Main(ServerCase("Maria Jensen", 3), ServerCase("Peter Nielsen", 5), ServerCase("Sofie Larsen", 12));
        await ListShows(main, "Ann Lee", "Maria Jensen", "Peter Nielsen", "Sofie Larsen");
        main.FindViewById(Resource.Id.menuButton).PerformClick();
        Row(main.Window.DecorView, Resource.Id.menu_recycler_view, "Settings").PerformClick();
        var settings = Shown<SettingsFragment>(main.SupportFragmentManager);

        Row(settings.View, Resource.Id.option_recycler, "Language").PerformClick();
        Shown<LanguageSettingsFragment>(main.SupportFragmentManager);
        main.OnBackPressed();
        settings.View.FindViewById(Resource.Id.page_setting_container_notification).PerformClick();
        Shown<NotificationSettingsFragment>(main.SupportFragmentManager);
        main.OnBackPressed();

        // Clearing the cache brings back every case of the server inside the cut-off (the app's own is gone), not
        // just those changed since the last download.
        Row(settings.View, Resource.Id.option_recycler, "Clear cache").PerformClick();
        await ListShows(main, "Maria Jensen", "Peter Nielsen", "Sofie Larsen");

        // A week's cut-off drops the case of 12 days ago.
        Row(settings.View, Resource.Id.option_recycler, "Show cases of the last").PerformClick();
        var cutoff = Shown<CommunicateApp.Droid.UI.Fragments.Settings.CutoffFragment>(main.SupportFragmentManager);
        Row(cutoff.View, Resource.Id.sync_option_recycler, "1 week").PerformClick();
        main.OnBackPressed();
        await ListShows(main, "Maria Jensen", "Peter Nielsen");
    }

    [Fact]
    public async Task FiltersCreatePatientDialogLockScreenPushDialogAndLogoutOpenOverTheMainScreen()
    {
        var main = await Main();
        main.FindViewById(Resource.Id.menuButton).PerformClick();
        Row(main.Window.DecorView, Resource.Id.menu_recycler_view, "Create case").PerformClick();
        Shown<CreatePatientFragment>(main.SupportFragmentManager).View.FindViewById(Resource.Id.addAttachmentRelativeLayout).PerformClick();
        var starts = _phone.Instrumentation.Starts.Count;
        var buttons = Views(ShowingDialog("Add attachment").Window.DecorView).OfType<Button>().ToList();
        Assert.Equal(new[] { "Choose from gallery", "Take picture", "Cancel" }, buttons.Select(b => b.Text));
        buttons[1].PerformClick();
        _phone.Instrumentation.AnswerPrompt(true); // the camera permission, granted
        Assert.Equal(Android.Provider.MediaStore.ActionImageCapture, _phone.Instrumentation.Starts.Skip(starts).Single().Intent.Action);

        main.FindViewById(Resource.Id.filtersButton).PerformClick();
        var filters = (FiltersFragment)main.SupportFragmentManager.FindFragmentById(Resource.Id.filtersFragment);
        Assert.Contains(Views(filters.View).OfType<TextView>(), t => t.Text == "Newest first");

        main.ShowLockScreen(true);
        Shown<LockScreenFragment>(main.SupportFragmentManager);
        main.ShowLockScreen(false);

        main.OnUpdateForCaseReceived(CaseId); // as a push comes: from another thread, shown on the main thread
        await Until(() => main.SupportFragmentManager.Fragments.OfType<PushNotificationDialog>().Any());
        Shown<PushNotificationDialog>(main.SupportFragmentManager);

        main.FindViewById(Resource.Id.logout).PerformClick();
        ShowingDialog(main.GetString(Resource.String.logout_Title)).Cancel();
    }

    [Fact]
    public async Task OnATabletSettingsAndHelpOpenAsFormSheetsAndACaseBesideTheList()
    {
        _phone.Instrumentation.Configuration.SmallestScreenWidthDp = 800;
        try
        {
            var main = await Main();
            main.FindViewById(Resource.Id.menuButton).PerformClick();
            Row(main.Window.DecorView, Resource.Id.menu_recycler_view, "Settings").PerformClick();
            Assert.True(Shown<SettingsFragment>(main.SupportFragmentManager).IsPopover);
            main.OnBackPressed();
            main.FindViewById(Resource.Id.menuButton).PerformClick();
            Row(main.Window.DecorView, Resource.Id.menu_recycler_view, "Help center").PerformClick();
            Assert.True(Shown<HelpCenterFragment>(main.SupportFragmentManager).IsPopover);
            main.OnBackPressed();

            var caseList = main.SupportFragmentManager.FindFragmentByTag(nameof(OrderListMainFragment));
            var list = caseList.ChildFragmentManager.Fragments.OfType<OrderListFragment>().Single();
            await Until(() => !list.Refreshing);
            list.OpenCaseDetail(CaseId);
            Shown<OrderItemFragment>(caseList.ChildFragmentManager);
            Assert.True(list.IsAdded && list.IsVisible); // the list stays beside the case
        }
        finally
        {
            _phone.Instrumentation.Configuration.SmallestScreenWidthDp = 540;
        }
    }
}
