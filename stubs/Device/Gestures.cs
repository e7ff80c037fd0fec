// Part of the start (stubs/Device), which plays Android's part on this machine: not the app's code.
using System;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;

namespace Communicate.Device;

/// <summary>
/// The user's gestures on a view, played as touches the way Android delivers them: the touch goes to
/// the view under the finger (its touch listener, gesture detector, then its click) or, while a view
/// takes no down, to its nearest parent that does; the activity sees the down as the user's interaction.
/// </summary>
internal static class Gestures
{
    private const int Steps = 10, Frame = 16;

    /// <summary>One finger: down at the first point, moves through the others, up at the last (offsets from the view's centre).</summary>
    public static void Touch(Activity activity, View view, long downTime, params PointF[] points)
    {
        var (x, y) = Centre(view);
        Play(activity, view, points.Select((p, i) => MotionEvent.Obtain(downTime, downTime + i * Frame, i == 0 ? MotionEventActions.Down : MotionEventActions.Move, x + p.X, y + p.Y, 0))
            .Append(MotionEvent.Obtain(downTime, downTime + points.Length * Frame, MotionEventActions.Up, x + points[^1].X, y + points[^1].Y, 0)).ToArray());
    }

    private static void Play(Activity activity, View view, params MotionEvent[] gesture)
    {
        activity?.DispatchTouchEvent(gesture[0]);
        View.PlayGesture(view, gesture);
    }

    public static void Tap(Activity activity, View view) => Touch(activity, view, Environment.TickCount64, new PointF());

    /// <summary>Two taps, the second within the double-tap timeout of the first.</summary>
    public static void DoubleTap(Activity activity, View view)
    {
        var time = Environment.TickCount64;
        Touch(activity, view, time, new PointF());
        Touch(activity, view, time + 100, new PointF());
    }

    /// <summary>A horizontal drag over a third of the view's width, to the left or right.</summary>
    public static void Swipe(Activity activity, View view, bool left)
    {
        var width = (left ? -1 : 1) * view.Width / 3f;
        Touch(activity, view, Environment.TickCount64, Enumerable.Range(0, Steps + 1).Select(i => new PointF(width * i / Steps, 0)).ToArray());
    }

    /// <summary>A touch on a slider at the percent of its length.</summary>
    public static void Slide(Activity activity, View view, int percent)
        => Touch(activity, view, Environment.TickCount64, new PointF(view.Width * (percent - 50) / 100f, 0));

    /// <summary>Two fingers about the view's centre moving apart (factor above 1) or together.</summary>
    public static void Pinch(Activity activity, View view, float factor)
    {
        var (x, y) = Centre(view);
        var time = Environment.TickCount64;
        const float span = 200;
        MotionEvent Fingers(int i, MotionEventActions action, float s) => MotionEvent.Obtain(time + i * Frame, action, new[] { x - s / 2, x + s / 2 }, new[] { y, y });
        Play(activity, view, new[] { MotionEvent.Obtain(time, time, MotionEventActions.Down, x - span / 2, y, 0), Fingers(1, MotionEventActions.Pointer2Down, span) }
            .Concat(Enumerable.Range(1, Steps).Select(i => Fingers(i + 1, MotionEventActions.Move, span + span * (factor - 1) * i / Steps)))
            .Append(Fingers(Steps + 2, MotionEventActions.Pointer2Up, span * factor))
            .Append(MotionEvent.Obtain(time, time + (Steps + 3) * Frame, MotionEventActions.Up, x - span * factor / 2, y, 0)).ToArray());
    }

    private static (float X, float Y) Centre(View view)
    {
        var rect = new Rect();
        view.GetGlobalVisibleRect(rect);
        return (rect.CenterX(), rect.CenterY());
    }
}
