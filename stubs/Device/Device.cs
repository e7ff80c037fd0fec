// Part of the start (stubs/Device), which plays Android's part on this machine: not the app's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CommunicateApp.Droid;
using Microsoft.Maui.ApplicationModel;

namespace Communicate.Device;

/// <summary>
/// The activity stack and the system's answers to what the app asks for: activity starts and
/// finishes, browser pages, and intents for the activity whose filter takes their address.
/// </summary>
public sealed class Device
{
    private readonly Instrumentation _instrumentation;
    private readonly List<Entry> _stack = new();
    private readonly HttpClient _browser = new(new HttpClientHandler { AllowAutoRedirect = false });
    private Application _application;
    private int _toastsShown;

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

        var launcher = AppActivities().First(t => t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
        var intent = new Intent(_application, launcher) { Action = Intent.ActionMain };
        intent.AddCategory(Intent.CategoryLauncher);
        Start(launcher, intent, null, -1);
    }

    public void Command(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;

        // A view is named by its id and, where several show, its place among them from 1 (`tap tvName 3`); a gesture's
        // value (text, direction, percent, factor, page, pixels) comes last.
        var takesValue = words[0] is "type" or "swipe" or "slide" or "pinch" or "page" or "overscroll";
        var nth = words.Length > (takesValue ? 3 : 2) && int.TryParse(words[2], out var n) ? n : 1;
        var rest = string.Join(' ', words.Skip(words.Length > (takesValue ? 3 : 2) && int.TryParse(words[2], out _) ? 3 : 2));
        var view = words.Length > 1 && words[0] is not ("show" or "back" or "quit") ? Find(words[1], nth) : null;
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
            case "page" when view is AndroidX.ViewPager.Widget.ViewPager pager && int.TryParse(rest, out var page):
                for (var turned = pager.CurrentItem; pager.CurrentItem != page - 1; turned = pager.CurrentItem)
                {
                    Gestures.Swipe(touched, pager, pager.CurrentItem < page - 1);
                    if (pager.CurrentItem == turned)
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
            else if (start.Intent.Action == Intent.ActionView && start.Intent.Data != null)
                Console.WriteLine($"> browser: {start.Intent.Data}");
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
        activity.OnWindowFocusChanged(true);
        if (previous != null)
            _instrumentation.CallActivityOnStop(previous);
        Console.WriteLine($"> started {type.Name}");
    }

    private void Finish(Entry entry)
    {
        var wasTop = entry.Activity == Top;
        _stack.Remove(entry);
        if (wasTop)
            _instrumentation.CallActivityOnPause(entry.Activity);
        _instrumentation.CallActivityOnStop(entry.Activity);
        _instrumentation.CallActivityOnDestroy(entry.Activity);
        Console.WriteLine($"> finished {entry.Activity.GetType().Name}");

        if (entry.Caller != null && entry.RequestCode >= 0 && _stack.Any(e => e.Activity == entry.Caller))
            _instrumentation.CallActivityOnActivityResult(entry.Caller, entry.RequestCode, entry.Activity.ResultCode, entry.Activity.ResultData);

        if (wasTop && Top != null)
        {
            _instrumentation.CallActivityOnRestart(Top);
            _instrumentation.CallActivityOnStart(Top);
            _instrumentation.CallActivityOnResume(Top);
            Top.OnWindowFocusChanged(true);
        }
    }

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
        try
        {
            for (var hops = 0; hops < 10; hops++)
            {
                if (Deliver(address))
                    return;

                using var response = await _browser.GetAsync(address);
                if (response.Headers.Location == null)
                {
                    Console.WriteLine($"> browser shows {address} ({(int)response.StatusCode})");
                    return;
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
    }

    private bool Deliver(Uri address)
    {
        var target = AppActivities().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
            f.Actions.Contains(Intent.ActionView) &&
            string.Equals(f.DataScheme, address.Scheme, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(f.DataHost, address.Host, StringComparison.OrdinalIgnoreCase) &&
            (f.DataPath == null || f.DataPath == address.AbsolutePath)));
        if (target == null)
            return false;

        var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(address.ToString()));
        intent.AddCategory(Intent.CategoryBrowsable);
        Console.WriteLine($"> redirect {address.GetLeftPart(UriPartial.Path)} to {target.Name}");
        var running = _stack.LastOrDefault(e => e.Activity.GetType() == target);
        if (running != null)
            _instrumentation.CallActivityOnNewIntent(running.Activity, intent);
        else
            Start(target, intent, null, -1);
        ActOnRequests();
        return true;
    }

    private static IEnumerable<Type> AppActivities() => typeof(MyApplication).Assembly.GetTypes()
        .Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>() != null);

    /// <summary>The n-th view with that id name on the top screen, or on the dialog over it, among those it shows.</summary>
    private View Find(string idName, int nth)
    {
        var root = Dialog.ShowingDialogs.LastOrDefault()?.Window.DecorView ?? Top?.Window.DecorView;
        var view = root == null ? null : Shown(root, 0).Select(v => v.View).Where(v => v.Id > 0 && Name(v.Id) == idName).Skip(nth - 1).FirstOrDefault();
        if (view == null)
            Console.WriteLine($"no view '{idName}'{(nth > 1 ? " " + nth : string.Empty)} on the screen");
        return view;
    }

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
            if (view.Id > 0 && Name(view.Id) is string name)
                line.Append(" #").Append(name);
            if (view is TextView text && !string.IsNullOrEmpty(text.Text))
                line.Append(" \"").Append(text.Text).Append('"');
            if (view is CompoundButton toggle)
                line.Append(toggle.Checked ? " [on]" : " [off]");
            if (view is AndroidX.ViewPager.Widget.ViewPager pager && pager.Adapter != null)
                line.Append($" [page {pager.CurrentItem + 1}/{pager.Adapter.Count}]");
            if (view is SeekBar slider)
                line.Append(" [").Append(slider.Progress).Append("%]");
            if (view.ScaleX != 1f)
                line.Append(" (zoom ").Append(view.ScaleX.ToString("0.0", CultureInfo.InvariantCulture)).Append(')');
            if (view is TextureView && Silk.NET.OpenGLES.GL.LastFrame is string frame)
                line.Append(" {").Append(frame).Append('}');
            if (!view.Enabled)
                line.Append(" (disabled)");
            screen.AppendLine(line.ToString());
        }
    }

    private string Name(int id)
    {
        try
        {
            return _application.Resources.GetResourceEntryName(id);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static void SynchronizationContextPost(Action action)
    {
        var context = Program.MainContext;
        context.Post(_ => action(), null);
    }
}
