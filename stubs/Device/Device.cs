// Part of the start (stubs/Device), which plays Android's part on this machine: not the app's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using CommunicateApp.Droid;
using Firebase.Messaging;
using Microsoft.Maui.ApplicationModel;

namespace Communicate.Device;

/// <summary>
/// The activity stack and the system's answers to what the app asks for: activity starts and
/// finishes, browser pages, and intents for the activity whose filter takes their address; the
/// other apps (camera, gallery, browser) that answer starts for a result, permission prompts,
/// Firebase's messages, the notification tap, and leaving and returning to the app.
/// </summary>
public sealed class Device
{
    private readonly Instrumentation _instrumentation;
    private readonly List<Entry> _stack = new();
    private readonly HttpClient _browser = new(new HttpClientHandler { AllowAutoRedirect = false });
    private readonly HashSet<PermissionPrompt> _prompted = new();
    private Application _application;
    private int _toastsShown;
    private ActivityStart _waiting;
    private bool _background;

    private sealed record Entry(Activity Activity, Activity Caller, int RequestCode);

    public Device(string dataFolder)
    {
        _instrumentation = new Instrumentation("communicate.app", dataFolder);
        _instrumentation.FinishRequested += OnFinishRequested;
        Browser.Opened += (sender, address) => SynchronizationContextPost(() => FollowBrowser(address));
    }

    public bool Quit { get; private set; }

    private Activity Top => _stack.LastOrDefault()?.Activity;

    /// <summary>
    /// Makes the application and runs its OnCreate, lets the start point it at the server, then
    /// starts the launcher activity.
    /// </summary>
    public void Boot(Action pointAtServer)
    {
        _application = _instrumentation.NewApplication(typeof(MyApplication));
        _instrumentation.CallApplicationOnCreate(_application);
        pointAtServer();

        var intent = LaunchIntent();
        Start(intent.Component, intent, null, -1);
        ProcessLifecycleOwner.Get().Lifecycle.Move(Lifecycle.State.Resumed);
    }

    /// <summary>The intent the launcher starts the app with: its main launcher activity.</summary>
    private Intent LaunchIntent()
    {
        var launcher = AppActivities().First(t => t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
        var intent = new Intent(_application, launcher) { Action = Intent.ActionMain };
        return intent.AddCategory(Intent.CategoryLauncher);
    }

    public void Command(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;

        // A view is named by its id and, where several show, its place among them from 1 (`tap tvName 3`); a gesture's
        // value (text, direction, percent, factor, page, pixels) comes last.
        var takesValue = words[0] is "type" or "swipe" or "slide" or "pinch" or "page" or "overscroll";
        var counted = words.Length > (takesValue ? 3 : 2) && int.TryParse(words[2], out _);
        var nth = counted ? int.Parse(words[2]) : 1;
        var rest = string.Join(' ', words.Skip(counted ? 3 : 2));
        var view = words.Length > 1 && words[0] is not ("show" or "back" or "quit" or "result" or "permission" or "push" or "token" or "notification") ? Find(words[1], nth) : null;
        var touched = Dialog.ShowingDialogs.Count == 0 ? Top : null;
        switch (words[0])
        {
            case "show":
                Show();
                break;
            case "tap" when view != null:
                Gestures.Tap(touched, view);
                break;
            case "doubletap" when view != null:
                Gestures.DoubleTap(touched, view);
                break;
            case "swipe" when view != null && (rest == "left" || rest == "right"):
                Gestures.Swipe(touched, view, rest == "left");
                break;
            case "slide" when view is SeekBar && int.TryParse(rest, out var percent):
                Gestures.Slide(touched, view, percent);
                break;
            case "pinch" when view != null && float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var factor):
                Gestures.Pinch(touched, view, factor);
                break;
            case "page" when Page(view) != null && int.TryParse(rest, out var page):
                for (var turned = Page(view); Page(view) != page - 1; turned = Page(view))
                {
                    Gestures.Swipe(touched, view, Page(view) < page - 1);
                    if (Page(view) == turned)
                        break;
                }
                break;
            case "overscroll" when view is ListView list && int.TryParse(rest, out var pixels):
                list.Overscroll(pixels);
                break;
            case "type" when view is TextView field:
                field.Text = rest;
                break;
            case "pull" when view is AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout refresher:
                refresher.PullToRefresh();
                break;
            case "back" when _waiting != null:
            case "result" when words.Length > 1 && _waiting?.RequestCode >= 0:
                Answer(words[0] == "result" && words[1] == "ok", rest);
                break;
            case "back" when _instrumentation.Prompts.Count > 0:
            case "permission" when words.Length > 1:
                AnswerPrompt(words[0] == "permission" && words[1] == "grant");
                break;
            case "push" when words.Length > 1:
                Messaging().HandleIntent(new Intent("com.google.android.c2dm.intent.RECEIVE").PutExtra("UpdateForCaseId", words[1]));
                break;
            case "token" when words.Length > 1:
                Messaging().HandleIntent(new Intent("com.google.firebase.messaging.NEW_TOKEN").PutExtra("token", words[1]));
                break;
            case "notification" when words.Length > 1:
                Notify(words[1]);
                break;
            case "home" when !_background && Top != null:
                ToBackground();
                break;
            case "return" when _background:
                Return();
                break;
            case "back":
                if (Dialog.ShowingDialogs.LastOrDefault() is Dialog dialog)
                    dialog.Cancel();
                else
                    Top?.OnBackPressed();
                break;
            case "quit":
                Quit = true;
                break;
            default:
                if (view != null || words.Length == 1)
                    Console.WriteLine(Program.Commands);
                break;
        }
    }

    /// <summary>Prints the top activity's views, then any dialog over it.</summary>
    public void Show()
    {
        var screen = new StringBuilder();
        screen.AppendLine($"== {Top?.GetType().Name ?? "(no activity)"}");
        if (Top != null)
            Print(Top.Window.DecorView, 0, screen);
        foreach (var dialog in Dialog.ShowingDialogs)
        {
            screen.AppendLine("== dialog");
            Print(dialog.Window.DecorView, 0, screen);
        }

        foreach (var prompt in _instrumentation.Prompts)
            screen.AppendLine($"== permission prompt: {string.Join(", ", prompt.Permissions)}");
        if (_waiting != null)
            screen.AppendLine($"== {_waiting.Intent.Action} {_waiting.Intent.Type ?? _waiting.Intent.DataString} ({(_waiting.RequestCode >= 0 ? "waits for a result" : "until back")})");

        Console.Write(screen.ToString());
    }

    /// <summary>
    /// Runs after every piece of main-thread work: starts the activities the app asked for and
    /// takes finished ones off the stack, handing their results back.
    /// </summary>
    public void ActOnRequests()
    {
        ActivityStart start;
        while ((start = _instrumentation.TakeStart()) != null)
        {
            if (start.Intent.Component != null)
                Start(start.Intent.Component, start.Intent, start.Source as Activity, start.RequestCode);
            else if (start.Source is Activity caller && (start.RequestCode >= 0 || start.Intent.Action == Intent.ActionView && start.Intent.Data != null))
                Await(start, caller);
            else
                Console.WriteLine($"> no activity takes {start.Intent}");
        }

        if (_instrumentation.MovedToBack)
        {
            _instrumentation.MovedToBack = false;
            Console.WriteLine($"> {Top.GetType().Name} moves the app to the background");
            ToBackground();
        }

        foreach (var prompt in _instrumentation.Prompts.Where(_prompted.Add))
        {
            prompt.Activity.OnWindowFocusChanged(false);
            Console.WriteLine($"> permission prompt: {string.Join(", ", prompt.Permissions)} (permission grant | permission deny)");
        }

        foreach (var entry in _stack.Where(e => e.Activity.IsFinishing).Reverse().ToList())
            Finish(entry);

        var toasts = Toast.Shown;
        foreach (var toast in toasts.Skip(_toastsShown))
        {
            var text = new StringBuilder();
            if (toast.View != null)
                Print(toast.View, 1, text);
            Console.Write($"> toast {toast.Text}\n{text}");
        }

        _toastsShown = toasts.Count;
    }

    private void Start(Type type, Intent intent, Activity caller, int requestCode)
    {
        var previous = Top;
        if (previous != null)
        {
            _instrumentation.CallActivityOnPause(previous);
        }

        var activity = _instrumentation.NewActivity(type, intent);
        _stack.Add(new Entry(activity, caller, requestCode));
        _instrumentation.CallActivityOnCreate(activity, null);
        if (activity.IsFinishing)
            return;

        _instrumentation.CallActivityOnStart(activity);
        _instrumentation.CallActivityOnPostCreate(activity, null);
        _instrumentation.CallActivityOnResume(activity);
        Focus(activity);
        if (previous != null)
            _instrumentation.CallActivityOnStop(previous);
        Console.WriteLine($"> started {type.Name}");
    }

    private void Finish(Entry entry)
    {
        var wasTop = entry.Activity == Top;
        _stack.Remove(entry);
        // In the background the activities are stopped already.
        if (wasTop && !_background)
            _instrumentation.CallActivityOnPause(entry.Activity);
        if (!_background)
            _instrumentation.CallActivityOnStop(entry.Activity);
        _instrumentation.CallActivityOnDestroy(entry.Activity);
        Console.WriteLine($"> finished {entry.Activity.GetType().Name}");

        if (entry.Caller != null && entry.RequestCode >= 0 && _stack.Any(e => e.Activity == entry.Caller))
            _instrumentation.CallActivityOnActivityResult(entry.Caller, entry.RequestCode, entry.Activity.ResultCode, entry.Activity.ResultData);

        if (wasTop && Top != null && !_background)
            Enter(Top);
    }

    /// <summary>The activity's window is covered (by another app, or the home screen): it loses focus, pauses and stops.</summary>
    private void Leave(Activity activity)
    {
        activity.OnWindowFocusChanged(false);
        _instrumentation.CallActivityOnPause(activity);
        _instrumentation.CallActivityOnStop(activity);
    }

    /// <summary>The activity's window is shown again: it restarts, starts, resumes and gets focus.</summary>
    private void Enter(Activity activity)
    {
        _instrumentation.CallActivityOnRestart(activity);
        _instrumentation.CallActivityOnStart(activity);
        _instrumentation.CallActivityOnResume(activity);
        Focus(activity);
    }

    /// <summary>A window gets focus unless a permission prompt is over it.</summary>
    private void Focus(Activity activity)
    {
        if (_instrumentation.Prompts.All(p => p.Activity != activity))
            activity.OnWindowFocusChanged(true);
    }

    /// <summary>The app goes to the background (home, or its task moved to the back): its top activity is covered and the process stops.</summary>
    private void ToBackground()
    {
        Leave(Top);
        ProcessLifecycleOwner.Get().Lifecycle.Move(Lifecycle.State.Created);
        _background = true;
    }

    /// <summary>The app comes back from the background: the process is in the foreground and its top activity shown.</summary>
    private void Return()
    {
        _background = false;
        ProcessLifecycleOwner.Get().Lifecycle.Move(Lifecycle.State.Resumed);
        Enter(Top);
    }

    private void AnswerPrompt(bool grant)
    {
        var prompt = _instrumentation.AnswerPrompt(grant);
        if (prompt == null)
            Console.WriteLine("no permission prompt on the screen");
        else if (prompt.Activity == Top)
            Focus(Top);
    }

    /// <summary>
    /// A start for a result that no activity of the app takes is another app's (the camera, the
    /// gallery, the browser): it covers the caller until the user answers; so does the browser a
    /// plain VIEW of an address opens, until back.
    /// </summary>
    private void Await(ActivityStart start, Activity caller)
    {
        _waiting = start;
        Leave(caller);
        if (start.RequestCode >= 0)
            Console.WriteLine($"> {start.Intent.Action} {start.Intent.Type ?? start.Intent.DataString} waits for a result (result ok [<file>] | result cancel)");
        else
            Console.WriteLine($"> {start.Intent.Action} {start.Intent.DataString} covers the app until back");
    }

    /// <summary>
    /// The other app's answer: the camera writes the file to the address it was given, the gallery
    /// hands the file's address, the browser loads the page up to the address of the app it comes
    /// back to; a cancel is Canceled. The caller gets the result (a plain start none) and is shown again.
    /// </summary>
    private async void Answer(bool ok, string file)
    {
        var start = _waiting;
        var intent = start.Intent;
        Intent data = null;
        try
        {
            if (ok && intent.Action == Android.Provider.MediaStore.ActionImageCapture)
                File.Copy(file, ((Android.Net.Uri)intent.Extras.Get(Android.Provider.MediaStore.ExtraOutput)).Path, true);
            else if (ok && intent.Type?.StartsWith("image/") == true)
                data = new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(file))) };
            else if (ok && intent.Data != null)
            {
                var back = await Follow(new Uri(intent.DataString));
                ok = back != null;
                if (ok)
                {
                    Console.WriteLine($"> browser comes back with {back.GetLeftPart(UriPartial.Path)}");
                    data = new Intent(Intent.ActionView, Android.Net.Uri.Parse(back.ToString()));
                }
            }
        }
        catch (Exception e) when (e is IOException || e is ArgumentException)
        {
            Console.WriteLine($"> {e.Message}");
            return;
        }

        _waiting = null;
        var caller = (Activity)start.Source;
        if (start.RequestCode >= 0)
            _instrumentation.CallActivityOnActivityResult(caller, start.RequestCode, ok ? Result.Ok : Result.Canceled, data);
        Enter(caller);
    }

    /// <summary>
    /// A tap on the system notification of a message: the launcher activity's intent with the
    /// message's data and clear-top, so the activities above a running launcher activity finish and
    /// it gets the intent; the app comes to the front first.
    /// </summary>
    private void Notify(string caseId)
    {
        var intent = LaunchIntent().AddFlags(ActivityFlags.ClearTop).PutExtra("UpdateForCaseId", caseId);
        var running = _stack.FirstOrDefault(e => e.Activity.GetType() == intent.Component);
        if (running == null)
        {
            Start(intent.Component, intent, null, -1);
            return;
        }

        foreach (var entry in _stack.SkipWhile(e => e != running).Skip(1).Reverse().ToList())
            Finish(entry);
        if (_background)
            Return();
        _instrumentation.CallActivityOnNewIntent(running.Activity, intent);
    }

    /// <summary>The app's Firebase messaging service (its filter takes MESSAGING_EVENT), made as the system makes a service.</summary>
    private static FirebaseMessagingService Messaging() => (FirebaseMessagingService)Activator.CreateInstance(typeof(MyApplication).Assembly.GetTypes().First(t =>
        t.GetCustomAttribute<ServiceAttribute>() != null && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT"))));

    private void OnFinishRequested(Context source, int requestCode)
    {
        foreach (var entry in _stack.Where(e => e.Caller == source && e.RequestCode == requestCode).ToList())
            entry.Activity.Finish();
    }

    /// <summary>
    /// Loads the page the app opened and follows its redirects; an address an activity's intent
    /// filter takes goes to that activity as a VIEW intent.
    /// </summary>
    private async void FollowBrowser(Uri address)
    {
        Console.WriteLine($"> browser opens {address}");
        if (await Follow(address) is Uri redirect)
            Deliver(redirect);
    }

    /// <summary>Loads the page and follows its redirects up to an address an app activity's filter takes, and returns it.</summary>
    private async Task<Uri> Follow(Uri address)
    {
        try
        {
            for (var hops = 0; hops < 10; hops++)
            {
                if (Target(address) != null)
                    return address;

                using var response = await _browser.GetAsync(address);
                if (response.Headers.Location == null)
                {
                    Console.WriteLine($"> browser shows {address} ({(int)response.StatusCode})");
                    return null;
                }

                address = response.Headers.Location.IsAbsoluteUri
                    ? response.Headers.Location
                    : new Uri(address, response.Headers.Location);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"> browser failed: {e.Message}");
        }

        return null;
    }

    private static Type Target(Uri address) => AppActivities().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
        f.Actions.Contains(Intent.ActionView) &&
        string.Equals(f.DataScheme, address.Scheme, StringComparison.OrdinalIgnoreCase) &&
        string.Equals(f.DataHost, address.Host, StringComparison.OrdinalIgnoreCase) &&
        (f.DataPath == null || f.DataPath == address.AbsolutePath)));

    private void Deliver(Uri address)
    {
        var target = Target(address);
        var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(address.ToString()));
        intent.AddCategory(Intent.CategoryBrowsable);
        Console.WriteLine($"> redirect {address.GetLeftPart(UriPartial.Path)} to {target.Name}");
        var running = _stack.LastOrDefault(e => e.Activity.GetType() == target);
        if (running != null)
            _instrumentation.CallActivityOnNewIntent(running.Activity, intent);
        else
            Start(target, intent, null, -1);
        ActOnRequests();
    }

    private static IEnumerable<Type> AppActivities() => typeof(MyApplication).Assembly.GetTypes()
        .Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>() != null);

    /// <summary>The n-th view with that id name (or number, for an id set in code) on the top screen, or on the dialog over it, among those it shows.</summary>
    private View Find(string idName, int nth)
    {
        var root = Dialog.ShowingDialogs.LastOrDefault()?.Window.DecorView ?? Top?.Window.DecorView;
        var view = root == null ? null : Shown(root, 0).Select(v => v.View).Where(v => v.Id > 0 && Name(v.Id) == idName).Skip(nth - 1).FirstOrDefault();
        if (view == null)
            Console.WriteLine($"no view '{idName}'{(nth > 1 ? " " + nth : string.Empty)} on the screen");
        return view;
    }

    /// <summary>The page a pager or a paging list shows, from 0; null for other views.</summary>
    private static int? Page(View view) => view is AndroidX.ViewPager.Widget.ViewPager pager ? pager.CurrentItem : (view as AndroidX.RecyclerView.Widget.RecyclerView)?.CurrentPage;

    /// <summary>The views the screen shows, in drawing order, with their depth: visible ones, and of a drawer layout its content and open drawers.</summary>
    private static IEnumerable<(View View, int Depth)> Shown(View view, int depth)
    {
        if (view.Visibility != ViewStates.Visible)
            yield break;

        yield return (view, depth);
        for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            if (!(group is AndroidX.DrawerLayout.Widget.DrawerLayout drawers) || i == 0 || drawers.IsDrawerOpen(group.GetChildAt(i)))
                foreach (var shown in Shown(group.GetChildAt(i), depth + 1))
                    yield return shown;
    }

    private void Print(View root, int indent, StringBuilder screen)
    {
        foreach (var (view, depth) in Shown(root, indent))
        {
            var line = new StringBuilder(new string(' ', depth * 2)).Append(view.GetType().Name);
            if (view.Id > 0)
                line.Append(" #").Append(Name(view.Id));
            if (view is TextView text && !string.IsNullOrEmpty(text.Text))
                line.Append(" \"").Append(text.Text).Append('"');
            if (view is CompoundButton toggle)
                line.Append(toggle.Checked ? " [on]" : " [off]");
            if (view is AndroidX.ViewPager.Widget.ViewPager pager && pager.Adapter != null)
                line.Append($" [page {pager.CurrentItem + 1}/{pager.Adapter.Count}]");
            if (view is AndroidX.RecyclerView.Widget.RecyclerView { CurrentPage: int shown } pages && pages.GetAdapter()?.ItemCount > 0)
                line.Append($" [page {shown + 1}/{pages.GetAdapter().ItemCount}]");
            if (view is SeekBar slider)
                line.Append(" [").Append(slider.Progress).Append("%]");
            if (view.ScaleX != 1f)
                line.Append(" (zoom ").Append(view.ScaleX.ToString("0.0", CultureInfo.InvariantCulture)).Append(')');
            if (view.TranslationX != 0f || view.TranslationY != 0f)
                line.Append(" (moved ").Append(view.TranslationX.ToString("0", CultureInfo.InvariantCulture)).Append(' ').Append(view.TranslationY.ToString("0", CultureInfo.InvariantCulture)).Append(')');
            if (view.Rotation != 0f)
                line.Append(" (turned ").Append(view.Rotation.ToString("0", CultureInfo.InvariantCulture)).Append(')');
            if (view is TextureView && Silk.NET.OpenGLES.GL.LastFrame is string frame)
                line.Append(" {").Append(frame).Append('}');
            if (!view.Enabled)
                line.Append(" (disabled)");
            screen.AppendLine(line.ToString());
        }
    }

    /// <summary>The id's resource name, or its number for an id the code sets.</summary>
    private string Name(int id)
    {
        try
        {
            return _application.Resources.GetResourceEntryName(id);
        }
        catch (Exception)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }

    private static void SynchronizationContextPost(Action action)
    {
        var context = Program.MainContext;
        context.Post(_ => action(), null);
    }
}
