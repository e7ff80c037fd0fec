// Part of the start (stubs/Device), which plays Android's part on this machine: not the app's code.
using System;
using System.Collections.Generic;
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
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return;

        switch (parts[0])
        {
            case "show":
                Show();
                break;
            case "tap" when parts.Length > 1:
                if (Find(parts[1]) is View view)
                    view.PerformClick();
                break;
            case "type" when parts.Length > 1:
                if (Find(parts[1]) is TextView field)
                    field.Text = parts.Length > 2 ? parts[2] : string.Empty;
                break;
            case "pull" when parts.Length > 1:
                if (Find(parts[1]) is AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout list)
                    list.PullToRefresh();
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
                Console.WriteLine("commands: show | tap <idname> | type <idname> <text> | pull <idname> | back | quit");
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

    private View Find(string idName)
    {
        var id = _application.Resources.GetIdentifier(idName, "id", _application.PackageName);
        var root = Dialog.ShowingDialogs.LastOrDefault()?.Window.DecorView ?? Top?.Window.DecorView;
        // A view the screen prints with a system id (a dialog's button1) is found by that name.
        var view = id == 0 ? (root == null ? null : Named(root, idName)) : root?.FindViewById(id);
        if (view == null)
            Console.WriteLine($"no view '{idName}' on the screen");
        return view;
    }

    private View Named(View view, string idName)
    {
        if (view.Id > 0 && Name(view.Id) == idName)
            return view;
        for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            if (Named(group.GetChildAt(i), idName) is View found)
                return found;
        return null;
    }

    private void Print(View view, int depth, StringBuilder screen)
    {
        if (view.Visibility != ViewStates.Visible)
            return;

        var line = new StringBuilder(new string(' ', depth * 2)).Append(view.GetType().Name);
        if (view.Id > 0 && Name(view.Id) is string name)
            line.Append(" #").Append(name);
        if (view is TextView text && !string.IsNullOrEmpty(text.Text))
            line.Append(" \"").Append(text.Text).Append('"');
        if (!view.Enabled)
            line.Append(" (disabled)");
        screen.AppendLine(line.ToString());

        // A drawer's views after the first are its drawers, off screen while closed.
        if (view is ViewGroup group)
            for (var i = 0; i < group.ChildCount; i++)
                if (!(group is AndroidX.DrawerLayout.Widget.DrawerLayout drawers) || i == 0 || drawers.IsDrawerOpen(group.GetChildAt(i)))
                    Print(group.GetChildAt(i), depth + 1, screen);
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
