// Part of the start (stubs/Device), which plays Android's part on this machine: not the app's code.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Communicate.Device;

/// <summary>
/// The main thread: the app's work, its awaits' continuations and the typed commands run here one
/// after another, and after each the device acts on what the app asked for.
/// </summary>
public sealed class DeviceSynchronizationContext : SynchronizationContext
{
    private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new();

    public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

    public override void Send(SendOrPostCallback d, object state) => Post(d, state);

    public void Run(Device device)
    {
        while (!device.Quit && _queue.TryTake(out var item, Timeout.Infinite))
        {
            try
            {
                Android.OS.Handler.Dispatch(() => item.Callback(item.State));
                device.ActOnRequests();
            }
            catch (Exception e)
            {
                Console.WriteLine($"! {e.GetType().Name}: {e.Message}");
            }
        }
    }
}
