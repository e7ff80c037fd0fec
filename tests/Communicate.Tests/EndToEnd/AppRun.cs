using System.Diagnostics;
using System.Text;
using Communicate.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Communicate.Tests.EndToEnd;

/// <summary>
/// One run of the app from the start: the server stand-in on a free loopback port with the seed the
/// test writes, and stubs/Device (the start, its own process) pointed at it, driven by typed commands
/// and read from what it prints.
/// </summary>
public sealed class AppRun : IAsyncDisposable
{
    public const string Clinic = "6f1c2a4e-0d2b-4c35-9a55-1d0c5a7e0a01";
    public const string Group = "c7d8e9f0-1a2b-4c3d-9e4f-5a6b7c8d9e01", Company = "b0a1c3d5-7e9f-4a2b-8c4d-2e6f8a0b1c01";
    public const string Maria = "a1b2c3d4-0001-4e5f-8a9b-0c1d2e3f4a01", Peter = "a1b2c3d4-0002-4e5f-8a9b-0c1d2e3f4a02";
    private const string Lab = "c7d8e9f0-1a2b-4c3d-9e4f-5a6b7c8d9e02", Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

    /// <summary>
    /// A clinic doctor and the demo user in a treatment group connected to a lab, with the lab's crown design to review since
    /// today (a comment, the model) and a case received three days ago (two photos).
    /// </summary>
    private const string Seed = $$"""
        { "clients": [ { "id": "Communicate.App.Android.Production", "secret": "YOUR_PRODUCTION_CLIENT_SECRET" } ],
          "signInUser": "{{Clinic}}", "regions": [ { "id": 1, "countries": [ "DK" ] } ],
          "users": [
            { "id": "{{Clinic}}", "firstName": "Anna", "lastName": "Berg", "email": "anna@clinic.example", "roles": [ "Clinic" ], "regionId": "eu", "companyId": "{{Company}}" },
            { "id": "6f1c2a4e-0d2b-4c35-9a55-1d0c5a7e0a03", "firstName": "Demo", "lastName": "Doctor", "email": "demo@clinic.example", "roles": [ "Clinic" ], "regionId": "eu", "companyId": "{{Company}}", "showcaseUser": "communicate" } ],
          "companies": [ { "id": "{{Company}}", "name": "Harbour Dental Clinic", "country": "DK", "roles": [ "Clinic" ] } ],
          "treatmentGroups": [ { "id": "{{Group}}", "companyId": "{{Company}}", "members": [ "{{Clinic}}", "6f1c2a4e-0d2b-4c35-9a55-1d0c5a7e0a03" ], "connections": [ "{{Lab}}" ] },
            { "id": "{{Lab}}", "name": "Fjord Dental Lab", "connections": [ "{{Group}}" ] } ],
          "cases": [
            { "id": "{{Maria}}", "regionId": 1, "treatmentGroups": [ "{{Group}}", "{{Lab}}" ], "patientName": "Maria Jensen", "created": "now-3d", "updatedOn": "now", "state": "Designed", "stateFlag": "Sent",
              "actors": [ { "id": "{{Lab}}", "roles": [ "Designer" ], "name": "Lars Holm" } ], "modelElements": [ { "restorations": [ { "restorationType": "Crown", "unn": "11" } ] } ],
              "designs": [ { "id": "f0e1d2c3-0001-4b5a-9c8d-7e6f5a4b3c01", "type": "Crown", "fileType": "dcm" } ],
              "comments": [ { "id": "d1e2f3a4-0001-4b5c-8d9e-0f1a2b3c4d01", "author": "Lars Holm", "timestamp": "now-1d", "importance": "Normal", "shortComment": "Margin is short on 11." } ] },
            { "id": "{{Peter}}", "regionId": 1, "treatmentGroups": [ "{{Group}}" ], "patientName": "Peter Nielsen", "created": "now-9d", "updatedOn": "now-3d", "state": "Scanned", "stateFlag": "Received",
              "attachments": [ { "id": "e5f6a7b8-0001-4c2d-9e3f-4a5b6c7d8e01", "name": "front.png", "fileType": "png", "created": "now-9d" }, { "id": "e5f6a7b8-0002-4c2d-9e3f-4a5b6c7d8e02", "name": "side.png", "fileType": "png", "created": "now-9d" } ] } ],
          "files": [ { "id": "f0e1d2c3-0001-4b5a-9c8d-7e6f5a4b3c01", "path": "model.dcm" }, { "id": "e5f6a7b8-0001-4c2d-9e3f-4a5b6c7d8e01", "base64": "{{Png}}" }, { "id": "e5f6a7b8-0002-4c2d-9e3f-4a5b6c7d8e02", "base64": "{{Png}}" } ] }
        """;

    private readonly string _folder = Directory.CreateTempSubdirectory("communicate-e2e").FullName;
    private readonly StringBuilder _output = new();
    private int _read;
    private Process _device;

    public WebApplication Server { get; private set; }
    public Store Store => Server.Services.GetRequiredService<Store>();
    /// <summary>Every request the server was sent, as "METHOD /path?query".</summary>
    public List<string> Requests { get; } = new();

    /// <summary>Starts the server (arrange adds to it before it starts), then the start against it, up to the login screen.</summary>
    public static async Task<AppRun> StartAsync(Action<WebApplication> arrange = null)
    {
        var run = new AppRun();
        var seedFile = Path.Combine(run._folder, "seed.json");
        File.WriteAllText(seedFile, Seed);
        File.WriteAllText(Path.Combine(run._folder, "model.dcm"), ThreeD.DcmModelFileTests.ModelXml("CA", ThreeD.DcmModelFileTests.Strip32));
        run.Server = Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", seedFile });
        run.Server.Use((context, next) =>
        {
            lock (run.Requests)
                run.Requests.Add($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString}");
            return next(context);
        });
        arrange?.Invoke(run.Server);
        await run.Server.StartAsync();
        StartDevice(run);
        return run;
    }

    /// <summary>Quits the start and starts it again on the same data folder, up to the login screen.</summary>
    public AppRun Restart()
    {
        Send("quit")._device.WaitForExit();
        StartDevice(this);
        return this;
    }

    private static void StartDevice(AppRun run)
    {
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var argument in new[] { Path.Combine(AppContext.BaseDirectory, "Communicate.Device.dll"), Program.Addresses(run.Server).Single(), "--data", Path.Combine(run._folder, "device") })
            start.ArgumentList.Add(argument);
        run._device = Process.Start(start);
        DataReceivedEventHandler keep = (sender, e) => { lock (run._output) run._output.AppendLine(e.Data); };
        run._device.OutputDataReceived += keep;
        run._device.ErrorDataReceived += keep;
        run._device.BeginOutputReadLine();
        run._device.BeginErrorReadLine();
        run.Expect("CommunicateAuthActivity");
    }

    /// <summary>The requests made to the server that start with this text.</summary>
    public List<string> Sent(string start)
    {
        lock (Requests)
            return Requests.Where(r => r.StartsWith(start, StringComparison.Ordinal)).ToList();
    }

    /// <summary>Types a command to the start (show, tap, type, pull, back).</summary>
    public AppRun Send(string command)
    {
        _device.StandardInput.WriteLine(command);
        _device.StandardInput.Flush();
        return this;
    }

    /// <summary>Waits until the output after the last expected text shows this text; returns that output.</summary>
    public string Expect(string text, int seconds = 60)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            lock (_output)
            {
                var output = _output.ToString(_read, _output.Length - _read);
                var at = output.IndexOf(text, StringComparison.Ordinal);
                if (at >= 0)
                {
                    _read += at + text.Length;
                    return output.Substring(0, at + text.Length);
                }

                if (DateTime.UtcNow > until || _device.HasExited)
                    Assert.Fail($"the start did not show \"{text}\"; it printed:\n{output}");
            }

            Thread.Sleep(50);
        }
    }

    /// <summary>Prints the screen until it shows the text, and is as <paramref name="until"/> asks (work the app started may still be running); returns it.</summary>
    public string Screen(string text, Func<string, bool> until = null)
    {
        for (var tries = 0; ; tries++)
        {
            int from;
            lock (_output)
                from = _output.Length;
            Send("show");
            Thread.Sleep(500);
            lock (_output)
            {
                var output = _output.ToString(from, _output.Length - from);
                if (output.Contains(text, StringComparison.Ordinal) && (until == null || until(output)) || tries == 60)
                {
                    _read = _output.Length;
                    Assert.Contains(text, output);
                    Assert.True(until == null || until(output), "the screen did not come to what the test waits for:\n" + output);
                    return output;
                }
            }
        }
    }

    /// <summary>Tap sign-in on the login screen: the browser sign-in runs, MainActivity opens and is allowed the notifications it asks for.</summary>
    public AppRun SignIn()
    {
        Send("tap login_button").Expect("> permission prompt: android.permission.POST_NOTIFICATIONS");
        Send("permission grant");
        return this;
    }

    public async ValueTask DisposeAsync()
    {
        if (!_device.HasExited)
        {
            Send("quit");
            if (!_device.WaitForExit(5000))
                _device.Kill(true);
        }

        await Server.StopAsync();
        await Server.DisposeAsync();
        Directory.Delete(_folder, true);
    }
}
