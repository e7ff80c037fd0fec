// Stand-in for Google.Android.Material, Firebase (messaging), Javax.Microedition.Khronos.Egl, Microsoft.AppCenter,
// AndroidSwipeLayout, Android.Media.ExifInterface and Android.Renderscripts: they keep values and do nothing else, but
// Firebase hands the messages and tokens the start delivers to the app's messaging service.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Shape
{
    public enum CornerFamily { Rounded = 0, Cut = 1 }

    public class ShapeAppearanceModel : Java.Lang.Object
    {
        internal float[] Corners { get; } = new float[4];
        internal CornerFamily[] Families { get; } = new CornerFamily[4];

        public static Builder InvokeBuilder() => new Builder(new ShapeAppearanceModel());
        public Builder ToBuilder() => new Builder(this);

        public class Builder : Java.Lang.Object
        {
            private readonly ShapeAppearanceModel _model = new ShapeAppearanceModel();

            internal Builder(ShapeAppearanceModel from)
            {
                Array.Copy(from.Corners, _model.Corners, 4);
                Array.Copy(from.Families, _model.Families, 4);
            }

            private Builder Set(int i, CornerFamily family, float size) { _model.Families[i] = family; _model.Corners[i] = size; return this; }
            public Builder SetAllCornerSizes(float size) { for (var i = 0; i < 4; i++) _model.Corners[i] = size; return this; }
            public Builder SetTopLeftCorner(CornerFamily family, float size) => Set(0, family, size);
            public Builder SetTopRightCorner(CornerFamily family, float size) => Set(1, family, size);
            public Builder SetBottomRightCornerSize(float size) { _model.Corners[2] = size; return this; }
            public Builder SetBottomLeftCornerSize(float size) { _model.Corners[3] = size; return this; }
            /// <summary>
            /// This returns the builder's single model each time, so later setter calls change a
            /// model that was already built. Material's build() makes a new ShapeAppearanceModel.
            /// </summary>
            public ShapeAppearanceModel Build() => _model;
        }
    }
}

namespace Google.Android.Material.Card
{
    public class MaterialCardView : AndroidX.CardView.Widget.CardView
    {
        public MaterialCardView(Context context) : base(context) { }
        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MaterialCardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public int StrokeColor { get; set; }
        public int StrokeWidth { get; set; }
        public Google.Android.Material.Shape.ShapeAppearanceModel ShapeAppearanceModel { get; set; } = new Google.Android.Material.Shape.ShapeAppearanceModel();
    }
}

namespace Google.Android.Material.ImageView
{
    public class ShapeableImageView : AndroidX.AppCompat.Widget.AppCompatImageView
    {
        public ShapeableImageView(Context context) : base(context) { }
        public ShapeableImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ShapeableImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public Google.Android.Material.Shape.ShapeAppearanceModel ShapeAppearanceModel { get; set; } = new Google.Android.Material.Shape.ShapeAppearanceModel();
        public ColorStateList StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public NavigationView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetBehavior : AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.Behavior
    {

        /// <summary>
        /// Any view gets a behaviour here. Material's from() throws IllegalArgumentException when
        /// the view is not a CoordinatorLayout child with a BottomSheetBehavior.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, BottomSheetBehavior> Behaviors
            = new System.Runtime.CompilerServices.ConditionalWeakTable<View, BottomSheetBehavior>();

        public int PeekHeight { get; set; }

        /// <summary>The behaviour of the view (one per view, kept while the view lives).</summary>
        public static BottomSheetBehavior From(View view) => Behaviors.GetValue(view, _ => new BottomSheetBehavior());
    }
}

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        private FirebaseApp() { }
        /// <summary>
        /// This returns a new object on every call and reads no options. Firebase keeps one default
        /// app and returns null when no options are found.
        /// </summary>
        public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
    }
}

namespace Firebase.Messaging
{
    /// <summary>The device's messaging registration: a token made for this install, dropped on DeleteToken.</summary>
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        private string _token;
        private FirebaseMessaging() { }

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Task<Java.Lang.Object> GetToken()
        {
            // The token is a random GUID written as 32 hex digits. It is made on first use and
            // kept until DeleteToken or Renew, and no server is contacted.
            lock (this) _token ??= Guid.NewGuid().ToString("N");
            return Task.FromResult<Java.Lang.Object>(_token);
        }

        public Task<Java.Lang.Object> DeleteToken()
        {
            lock (this) _token = null;
            return Task.FromResult<Java.Lang.Object>(null);
        }

        internal void Renew(string token) { lock (this) _token = token; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public FirebaseMessagingService() { }

        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }

        /// <summary>
        /// What Firebase does with an intent the system hands its service: a new registration token (NEW_TOKEN, extra
        /// "token") becomes the install's token and goes to OnNewToken; a message (RECEIVE) goes to OnMessageReceived with
        /// its data.
        /// </summary>
        public void HandleIntent(Intent intent)
        {
            // Every action except NEW_TOKEN is delivered as a message, not only RECEIVE.
            if (intent.Action != "com.google.firebase.messaging.NEW_TOKEN")
            {
                OnMessageReceived(new RemoteMessage(intent.Extras.Strings()));
                return;
            }
            var token = intent.Extras.GetString("token");
            FirebaseMessaging.Instance.Renew(token);
            OnNewToken(token);
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public IDictionary<string, string> Data { get; }

    }
}

namespace Android.Gms.Extensions
{
    /// <summary>Google Play tasks are .NET tasks here, so they are awaited as they are.</summary>
    public static class TasksExtensions { }
}

namespace Javax.Microedition.Khronos.Egl
{
    public class EGLDisplay : Java.Lang.Object { }
    public class EGLConfig : Java.Lang.Object { }
    public class EGLSurface : Java.Lang.Object { }

    public class EGLContext : Java.Lang.Object
    {
        public static IEGL EGL { get; } = new Egl10Impl();
    }

    public interface IEGL : IJavaObject { }

    public interface IEGL10 : IEGL
    {
        bool EglChooseConfig(EGLDisplay display, int[] attribList, EGLConfig[] configs, int configSize, int[] numConfig);
        EGLContext EglCreateContext(EGLDisplay display, EGLConfig config, EGLContext shareContext, int[] attribList);
        EGLSurface EglCreateWindowSurface(EGLDisplay display, EGLConfig config, Java.Lang.Object nativeWindow, int[] attribList);
        bool EglDestroyContext(EGLDisplay display, EGLContext context);
        bool EglDestroySurface(EGLDisplay display, EGLSurface surface);
        EGLContext EglGetCurrentContext();
        EGLSurface EglGetCurrentSurface(int readdraw);
        EGLDisplay EglGetDisplay(Java.Lang.Object nativeDisplay);
        bool EglInitialize(EGLDisplay display, int[] majorMinor);
        bool EglMakeCurrent(EGLDisplay display, EGLSurface draw, EGLSurface read, EGLContext context);
        bool EglSwapBuffers(EGLDisplay display, EGLSurface surface);
        bool EglTerminate(EGLDisplay display);
    }

    public static class EGL10
    {
        public const int EglAlphaSize = 0x3021, EglBlueSize = 0x3022, EglGreenSize = 0x3023, EglRedSize = 0x3024,
            EglDepthSize = 0x3025, EglStencilSize = 0x3026, EglNone = 0x3038, EglRenderableType = 0x3040, EglDraw = 0x3059;
        public static Java.Lang.Object EglDefaultDisplay { get; } = new Java.Lang.Object();
        public static EGLContext EglNoContext { get; } = new EGLContext();
        public static EGLDisplay EglNoDisplay { get; } = new EGLDisplay();
        public static EGLSurface EglNoSurface { get; } = new EGLSurface();
    }

    /// <summary>An EGL that hands out display, config, context and surface objects and tracks the current pair.</summary>
    internal sealed class Egl10Impl : Java.Lang.Object, IEGL10
    {
        private EGLContext _current = EGL10.EglNoContext;
        private EGLSurface _draw = EGL10.EglNoSurface;

        public bool EglChooseConfig(EGLDisplay display, int[] attribList, EGLConfig[] configs, int configSize, int[] numConfig)
        {
            // This always reports one matching config and success, whatever attributes are asked
            // for.
            if (configs != null && configs.Length > 0 && configSize > 0) configs[0] = new EGLConfig();
            if (numConfig != null && numConfig.Length > 0) numConfig[0] = 1;
            return true;
        }

        public EGLContext EglCreateContext(EGLDisplay display, EGLConfig config, EGLContext shareContext, int[] attribList) => new EGLContext();
        public EGLSurface EglCreateWindowSurface(EGLDisplay display, EGLConfig config, Java.Lang.Object nativeWindow, int[] attribList) => new EGLSurface();
        public bool EglDestroyContext(EGLDisplay display, EGLContext context) { if (_current == context) _current = EGL10.EglNoContext; return true; }
        public bool EglDestroySurface(EGLDisplay display, EGLSurface surface) { if (_draw == surface) _draw = EGL10.EglNoSurface; return true; }
        public EGLContext EglGetCurrentContext() => _current;
        public EGLSurface EglGetCurrentSurface(int readdraw) => _draw;
        public EGLDisplay EglGetDisplay(Java.Lang.Object nativeDisplay) => new EGLDisplay();
        public bool EglInitialize(EGLDisplay display, int[] majorMinor)
        {
            if (majorMinor != null && majorMinor.Length >= 2) { majorMinor[0] = 1; majorMinor[1] = 4; }
            return true;
        }
        /// <summary>
        /// Only the context and the draw surface are recorded; the read surface is dropped. As a
        /// result, EglGetCurrentSurface returns the draw surface for any readdraw value.
        /// </summary>
        public bool EglMakeCurrent(EGLDisplay display, EGLSurface draw, EGLSurface read, EGLContext context) { _current = context; _draw = draw; return true; }
        public bool EglSwapBuffers(EGLDisplay display, EGLSurface surface) => true;
        public bool EglTerminate(EGLDisplay display) => true;
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>Events are written to the error output (there is no analytics service here).</summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
            => Console.Error.WriteLine("Analytics: " + name + (properties == null ? string.Empty : " " + string.Join(", ", properties)));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>
        /// Properties and attachments are ignored; only the exception's type name and message are
        /// written.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params object[] attachments)
            => Console.Error.WriteLine("Crashes: " + exception?.GetType().Name + ": " + exception?.Message);
    }
}

namespace AndroidSwipeLayout
{
    /// <summary>A row whose surface (its last child) swipes aside to show the views under it; nothing swipes here.</summary>
    public class SwipeLayout : FrameLayout
    {
        public SwipeLayout(Context context) : base(context) { }
        public SwipeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SwipeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        /// <summary>
        /// This event is never raised in this stub, and Close does nothing.
        /// </summary>
        public event EventHandler<OpeningEventArgs> Opening;

        public bool ClickToClose { get; set; }
        public View SurfaceView => GetChildAt(ChildCount - 1);

        public void Close() { }
        public void Close(bool smooth) { }

        public class OpeningEventArgs : EventArgs
        {
            public OpeningEventArgs(SwipeLayout layout) { Layout = layout; }
            public SwipeLayout Layout { get; }
        }

    }
}

namespace Android.Media
{
    public enum Orientation { Undefined = 0, Normal = 1, Rotate180 = 3, Rotate90 = 6, Rotate270 = 8 }

    /// <summary>Reads the orientation tag of a JPEG file's EXIF block.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        private readonly int _orientation;

        public ExifInterface(string filename)
        {
            // A missing file gives an orientation of 0, so every tag reads as its default.
            // Android's ExifInterface throws an IOException for a file it cannot open.
            _orientation = System.IO.File.Exists(filename) ? ReadOrientation(System.IO.File.ReadAllBytes(filename)) : 0;
        }

        /// <summary>
        /// Only the orientation tag is answered, and every other tag gives defaultValue. An
        /// orientation of 0 is treated as absent.
        /// </summary>
        public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && _orientation != 0 ? _orientation : defaultValue;

        /// <summary>
        /// Only JPEG files are parsed here. Other formats that Android's ExifInterface reads give
        /// 0.
        /// </summary>
        private static int ReadOrientation(byte[] d)
        {
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return 0;
            var i = 2;
            while (i + 4 < d.Length && d[i] == 0xFF)
            {
                var marker = d[i + 1];
                var len = d[i + 2] << 8 | d[i + 3];
                if (marker == 0xE1 && i + 10 < d.Length && d[i + 4] == 'E' && d[i + 5] == 'x' && d[i + 6] == 'i' && d[i + 7] == 'f')
                {
                    var t = i + 10;
                    var little = d[t] == 'I';
                    int U16(int at) => little ? d[at] | d[at + 1] << 8 : d[at] << 8 | d[at + 1];
                    int U32(int at) => little ? d[at] | d[at + 1] << 8 | d[at + 2] << 16 | d[at + 3] << 24 : d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];
                    var ifd = t + U32(t + 4);
                    var count = U16(ifd);
                    for (var e = 0; e < count; e++)
                    {
                        var entry = ifd + 2 + e * 12;
                        if (entry + 10 > d.Length) break;
                        if (U16(entry) == 0x0112) return U16(entry + 8);
                    }
                    return 0;
                }
                i += 2 + len;
            }
            return 0;
        }
    }
}

namespace Android.Renderscripts
{
    public class RenderScript : Java.Lang.Object
    {
        public static RenderScript Create(Context context) => new RenderScript();
        public void Destroy() { }
    }

    public class Element : Java.Lang.Object
    {
        public static Element U8_4(RenderScript rs) => new Element();
    }

    public class Allocation : Java.Lang.Object
    {
        private Allocation(Bitmap bitmap) { Bitmap = bitmap; }
        internal Bitmap Bitmap { get; }
        public static Allocation CreateFromBitmap(RenderScript rs, Bitmap b) => new Allocation(b);
        /// <summary>
        /// This leaves b untouched. RenderScript would copy the allocation's pixels into it, so a
        /// blur through this stub returns the bitmap unchanged.
        /// </summary>
        public void CopyTo(Bitmap b) { }
        public void Destroy() { }
    }

    /// <summary>The blur keeps its radius; the output allocation is not changed (no pixels here).</summary>
    public class ScriptIntrinsicBlur : Java.Lang.Object
    {
        public float Radius { get; private set; }
        public static ScriptIntrinsicBlur Create(RenderScript rs, Element e) => new ScriptIntrinsicBlur();
        public void SetRadius(float radius)
        {
            if (radius <= 0 || radius > 25) throw new Java.Lang.IllegalArgumentException("Radius out of range (0 < r <= 25).");
            Radius = radius;
        }
        public void SetInput(Allocation ain) { }
        public void ForEach(Allocation aout) { }
        public void Destroy() { }
    }
}
