// The start of the app on this machine. It plays Android's part and no more: it builds MyApplication and
// runs OnCreate through Instrumentation, starts the launcher activity, follows the browser sign-in to the
// server the app is pointed at and hands the redirect back to the activity whose intent filter takes it,
// starts the activities the app asks for, and lets a person use the screen with typed commands and play the
// system's events (other apps' answers, permission prompts, push messages, notification taps, leaving and returning).
using System;
using System.IO;
using System.Threading;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Managers;
using Microsoft.Maui.Storage;

namespace Communicate.Device;

public static class Program
{
    public const string Commands = "commands: show | tap <id> [n] | doubletap <id> [n] | type <id> [n] <text> | swipe <id> [n] left|right | slide <id> [n] <percent> | pinch <id> [n] <factor> | page <id> [n] <page> | overscroll <id> [n] <pixels> | pull <id> [n] | back | result ok [<file>]|cancel | permission grant|deny | push <caseId> | token <value> | notification <caseId> | home | return | quit";

    private const string Usage =
        "usage: Communicate.Device <server address, e.g. http://127.0.0.1:5080> [--seed <seed file>] [--data <folder>]\n" + Commands;

    public static DeviceSynchronizationContext MainContext { get; } = new DeviceSynchronizationContext();

    public static int Main(string[] args)
    {
        if (args.Length < 1 || !Uri.TryCreate(args[0], UriKind.Absolute, out var server))
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }

        var dataIndex = Array.IndexOf(args, "--data");
        var dataFolder = dataIndex >= 0 && dataIndex + 1 < args.Length
            ? Path.GetFullPath(args[dataIndex + 1])
            : Path.Combine(Path.GetTempPath(), "communicate-device", Guid.NewGuid().ToString("N"));
        FileSystem.Root = dataFolder;

        // With --seed the server stand-in starts here too, at that address, from that seed.
        var seedIndex = Array.IndexOf(args, "--seed");
        if (seedIndex >= 0 && seedIndex + 1 < args.Length)
            global::Communicate.Server.Program.Build(new[] { "--urls", server.GetLeftPart(UriPartial.Authority), "--seed", Path.GetFullPath(args[seedIndex + 1]) }).StartAsync().Wait();

        var device = new Device(dataFolder);
        var context = MainContext;
        SynchronizationContext.SetSynchronizationContext(context);
        Android.App.Application.SynchronizationContext = context;

        device.Boot(() => UserSettingsManager.Instance.Update(Endpoints(server.ToString().TrimEnd('/'))));
        device.Show();
        Console.WriteLine(Usage);

        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var command = line;
                context.Post(_ => device.Command(command), null);
                if (command.Trim() == "quit")
                    break;
            }

            context.Post(_ => device.Command("quit"), null);
            // An app stuck on its main thread never reads the quit; the device is switched off then.
            Thread.Sleep(3000);
            Environment.Exit(0);
        }) { IsBackground = true };
        reader.Start();

        context.Run(device);
        return 0;
    }

    /// <summary>
    /// Every service of the server stand-in sits under the one address; the metadata discovery,
    /// case origin and active regions APIs under its /api.
    /// </summary>
    private static EndpointConfiguration Endpoints(string address)
    {
        var current = UserSettingsManager.Instance;
        return new EndpointConfiguration(current.ClientApplicationId, current.ClientApplicationSecret)
        {
            CaseApiServerChoice = current.CaseApiServerChoice,
            UserApiEndPoint = address,
            DataServiceEndPoint = address,
            TreatmentGroupsServiceEndpoint = address,
            ConnectionServiceEndPoint = address,
            IdentityApiEndPoint = address,
            IntegrationApiEndPoint = address,
            CaseOriginApiEndPoint = address + "/api",
            MetadataDiscoveryApiEndPoint = address + "/api",
            ActiveRegionsApiEndPoint = address + "/api",
            ConsentsApiEndPoint = address,
            UserProfileUrl = address + "/user",
            ResetPasswordWebUrl = address + "/account/forgotpassword"
        };
    }
}
