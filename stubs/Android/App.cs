// Stand-in for Android.App: Application, Activity, Instrumentation (how the start plays Android's part), Dialog, AlertDialog,
// NotificationManager, Service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// Lifecycle callbacks run only when the start calls Instrumentation's Call methods, and
    /// activity starts, permission prompts and finish requests are queued in it for the start to
    /// act on, where Android's system would act on its own.
    /// </summary>
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public enum FragmentTransit { None = 0, FragmentOpen = 4097, FragmentClose = 8194, FragmentFade = 4099 }

    public enum DialogFragmentStyle { Normal = 0, NoTitle = 1, NoFrame = 2, NoInput = 3 }

    public class Application : ContextWrapper
    {
        private static Context _context;

        /// <summary>The main thread's context: the start's loop sets it; without it Handler plays the main thread.</summary>
        public static System.Threading.SynchronizationContext SynchronizationContext { get; set; }

        public Application() : base(null) { }
        public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>The application context of the process.</summary>
        public static Context Context => _context;

        internal Instrumentation Instrumentation { get; set; }

        internal void Attach(Context @base, Instrumentation instrumentation)
        {
            Instrumentation = instrumentation;
            AttachBase(@base);
            _context = this;
        }

        public virtual void OnCreate() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
    }

    /// <summary>A start of an activity the app asked for (StartActivity/StartActivityForResult), for the start to act on.</summary>
    public sealed class ActivityStart
    {
        internal ActivityStart(Context source, Intent intent, int requestCode)
        {
            Source = source; Intent = intent; RequestCode = requestCode;
        }

        public Context Source { get; }
        public Intent Intent { get; }
        public int RequestCode { get; }
        /// <summary>Set when the source called FinishActivity(RequestCode).</summary>
        public bool FinishRequested { get; internal set; }
    }

    /// <summary>A runtime permission prompt the app raised (RequestPermissions), on screen until the user answers it.</summary>
    public sealed class PermissionPrompt
    {
        internal PermissionPrompt(Activity activity, string[] permissions, int requestCode)
        {
            Activity = activity; Permissions = permissions; RequestCode = requestCode;
        }

        public Activity Activity { get; }
        public string[] Permissions { get; }
        public int RequestCode { get; }
    }

    /// <summary>
    /// Plays the system's part: makes the application and activities and runs their lifecycle methods; records the
    /// activity starts the app asks for (<see cref="Starts"/>) and the permission prompts it raises (<see cref="Prompts"/>).
    /// </summary>
    public class Instrumentation
    {
        private readonly List<ActivityStart> _starts = new List<ActivityStart>();
        private readonly List<PermissionPrompt> _prompts = new List<PermissionPrompt>();
        private readonly HashSet<string> _granted = new HashSet<string>();
        private AppContextImpl _baseContext;

        public Instrumentation() : this("communicate.app", null) { }

        public Instrumentation(string packageName, string dataDirectory)
        {
            PackageName = packageName;
            DataDirectory = dataDirectory ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-data", packageName);
            Directory.CreateDirectory(DataDirectory);
            if (File.Exists(GrantsFile)) _granted.UnionWith(File.ReadAllLines(GrantsFile));
        }

        public string PackageName { get; }
        public string DataDirectory { get; }
        public Application Application { get; private set; }
        public Configuration Configuration { get; } = new Configuration();

        /// <summary>Activity starts the app asked for, oldest first.</summary>
        public IReadOnlyList<ActivityStart> Starts { get { lock (_starts) return _starts.ToList(); } }

        /// <summary>Takes the oldest start request not yet acted on, or null.</summary>
        public ActivityStart TakeStart()
        {
            lock (_starts)
            {
                var s = _starts.FirstOrDefault();
                if (s != null) _starts.RemoveAt(0);
                return s;
            }
        }

        internal void RecordStart(Context source, Intent intent, int requestCode)
        {
            lock (_starts) _starts.Add(new ActivityStart(source, intent, requestCode));
        }

        /// <summary>Permission prompts on screen, oldest first.</summary>
        public IReadOnlyList<PermissionPrompt> Prompts { get { lock (_prompts) return _prompts.ToList(); } }

        /// <summary>Grants stay with the app's data, as they stay with an installed app.</summary>
        private string GrantsFile => System.IO.Path.Combine(DataDirectory, "granted-permissions");

        internal bool IsGranted(string permission) { lock (_granted) return _granted.Contains(permission); }

        internal void Prompt(Activity activity, string[] permissions, int requestCode)
        {
            lock (_prompts) _prompts.Add(new PermissionPrompt(activity, permissions, requestCode));
        }

        /// <summary>The user's answer to the newest prompt: its permissions are granted or stay denied, and its activity gets the result.</summary>
        public PermissionPrompt AnswerPrompt(bool grant)
        {
            PermissionPrompt prompt;
            lock (_prompts)
            {
                prompt = _prompts.LastOrDefault();
                if (prompt == null) return null;
                _prompts.Remove(prompt);
            }
            if (grant) lock (_granted) { _granted.UnionWith(prompt.Permissions); File.WriteAllLines(GrantsFile, _granted); }
            prompt.Activity.PerformRequestPermissionsResult(prompt.RequestCode, prompt.Permissions,
                prompt.Permissions.Select(p => IsGranted(p) ? Permission.Granted : Permission.Denied).ToArray());
            return prompt;
        }

        internal void RecordFinish(Context source, int requestCode)
        {
            lock (_starts)
                foreach (var s in _starts.Where(s => s.Source == source && s.RequestCode == requestCode))
                    s.FinishRequested = true;
            FinishRequested?.Invoke(source, requestCode);
        }

        /// <summary>Raised when an activity calls FinishActivity(requestCode): the start finishes what it started with it.</summary>
        public event Action<Context, int> FinishRequested;

        /// <summary>Set when an activity moves the app's task to the back (MoveTaskToBack): the start sends the app to the background.</summary>
        public bool MovedToBack { get; set; }

        private AppContextImpl BaseContext => _baseContext ??= new AppContextImpl(this, new Resources(Configuration), new Dictionary<string, Java.Lang.Object>
        {
            [Context.NotificationService] = new NotificationManager(),
            [Context.InputMethodService] = new InputMethodManager(),
            [Context.WindowService] = new WindowManagerImpl(),
        });

        public Application NewApplication(Type type)
        {
            var app = (Application)Create(type);
            BaseContext.Application = app;
            app.Attach(BaseContext, this);
            Application = app;
            return app;
        }

        public void CallApplicationOnCreate(Application app) => app.OnCreate();

        public Activity NewActivity(Type type, Intent intent)
        {
            var activity = (Activity)Create(type);
            activity.Attach(this, Application, BaseContext, intent ?? new Intent(BaseContext, type));
            return activity;
        }

        private static object Create(Type type)
        {
            var ctor = type.GetConstructor(Type.EmptyTypes);
            if (ctor != null) return ctor.Invoke(null);
            return Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        }

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);
        public void CallActivityOnPostCreate(Activity activity, Bundle icicle) => activity.PerformPostCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.PerformStart();
        public void CallActivityOnRestart(Activity activity) => activity.PerformRestart();
        public void CallActivityOnResume(Activity activity) => activity.PerformResume();
        public void CallActivityOnPause(Activity activity) => activity.PerformPause();
        public void CallActivityOnStop(Activity activity) => activity.PerformStop();
        public void CallActivityOnDestroy(Activity activity) => activity.PerformDestroy();
        public void CallActivityOnNewIntent(Activity activity, Intent intent) => activity.PerformNewIntent(intent);

        /// <summary>Hands an activity the result of the activity it started for a result.</summary>
        public void CallActivityOnActivityResult(Activity activity, int requestCode, Result resultCode, Intent data)
            => activity.PerformActivityResult(requestCode, resultCode, data);
    }

    public class Activity : ContextThemeWrapper
    {
        private Instrumentation _instrumentation;
        private Window _window;
        private LayoutInflater _inflater;

        public Activity() { }
        public Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        internal void Attach(Instrumentation instrumentation, Application application, Context @base, Intent intent)
        {
            _instrumentation = instrumentation;
            Application = application;
            Intent = intent;
            AttachBase(@base);
        }

        public Application Application { get; private set; }
        public Intent Intent { get; set; }
        public Window Window => _window ??= new Window(this);
        public virtual LayoutInflater LayoutInflater => _inflater ??= new LayoutInflater(this);
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        /// <summary>
        /// Always true here, whatever activities came before.
        /// </summary>
        public virtual bool IsTaskRoot => true;
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        /// <summary>
        /// Always null here; Android returns the focused view of the window.
        /// </summary>
        public View CurrentFocus => null;
        public Result ResultCode { get; private set; } = Result.Canceled;
        public Intent ResultData { get; private set; }

        public virtual View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual void SetContentView(int layoutResID)
        {
            Window.ContentParent.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.ContentParent, true);
        }

        public virtual void SetContentView(View view)
        {
            Window.ContentParent.RemoveAllViews();
            Window.ContentParent.AddView(view);
        }

        public void RunOnUiThread(Action action) => Handler.RunOnMainThread(action);

        /// <summary>
        /// Nothing is launched: the intent is only queued in Instrumentation.Starts, with
        /// requestCode -1 as Android uses for a start without result.
        /// </summary>
        public override void StartActivity(Intent intent) => _instrumentation.RecordStart(this, intent, -1);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => _instrumentation.RecordStart(this, intent, requestCode);
        public virtual void StartActivityForResult(Type activityType, int requestCode)
            => StartActivityForResult(new Intent(this, activityType), requestCode);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual void FinishActivity(int requestCode) => _instrumentation.RecordFinish(this, requestCode);
        /// <summary>
        /// Only sets IsFinishing; pause, stop and destroy come later from the start, where
        /// Android's system would run them.
        /// </summary>
        public virtual void Finish() => IsFinishing = true;
        /// <summary>
        /// Ignores nonRoot and always returns true; Android returns false when the activity is not
        /// the task root and nonRoot is false.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) { _instrumentation.MovedToBack = true; return true; }
        public void SetResult(Result resultCode) => ResultCode = resultCode;
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        /// <summary>Permissions already granted answer at once; others prompt the user (Instrumentation.Prompts).</summary>
        public virtual void RequestPermissions(string[] permissions, int requestCode)
        {
            // With every permission granted, the result is delivered synchronously inside this
            // call; Android always delivers it later.
            if (permissions.Any(p => CheckSelfPermission(p) != Permission.Granted)) _instrumentation.Prompt(this, permissions, requestCode);
            else OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => CheckSelfPermission(p)).ToArray());
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnUserInteraction() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        /// <summary>A touch's down is the user's interaction; the start hands the touch itself to the view under the finger.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            if (ev.ActionMasked == MotionEventActions.Down) OnUserInteraction();
            return false;
        }

        /// <summary>Fragments follow the activity through these (FragmentActivity).</summary>
        internal virtual void DispatchState(int state) { }

        internal void PerformCreate(Bundle b) { Handler.Enter(); try { OnCreate(b); DispatchState(1); } finally { Handler.Exit(); } }
        internal void PerformPostCreate(Bundle b) { Handler.Enter(); try { OnPostCreate(b); } finally { Handler.Exit(); } }
        internal void PerformStart() { Handler.Enter(); try { OnStart(); DispatchState(3); } finally { Handler.Exit(); } }
        internal void PerformRestart() { Handler.Enter(); try { OnRestart(); } finally { Handler.Exit(); } }
        /// <summary>
        /// Global layout is raised right after OnResume, while Android lays out on a later frame.
        /// </summary>
        internal void PerformResume() { Handler.Enter(); try { OnResume(); DispatchState(4); Window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout(); } finally { Handler.Exit(); } }
        internal void PerformPause() { Handler.Enter(); try { DispatchState(3); OnPause(); } finally { Handler.Exit(); } }
        internal void PerformStop() { Handler.Enter(); try { DispatchState(2); OnStop(); } finally { Handler.Exit(); } }
        internal void PerformDestroy() { Handler.Enter(); try { DispatchState(0); OnDestroy(); IsDestroyed = true; } finally { Handler.Exit(); } }
        internal void PerformNewIntent(Intent intent) { Handler.Enter(); try { OnNewIntent(intent); } finally { Handler.Exit(); } }
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { Handler.Enter(); try { OnActivityResult(requestCode, resultCode, data); } finally { Handler.Exit(); } }
        internal void PerformRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { Handler.Enter(); try { OnRequestPermissionsResult(requestCode, permissions, grantResults); } finally { Handler.Exit(); } }
    }

    public class Service : ContextWrapper
    {
        /// <summary>A service runs in the process's application.</summary>
        public Service() : base(Android.App.Application.Context) { }

        public Application Application => Android.App.Application.Context as Application;
    }

    /// <summary>
    /// The app posts no notifications of its own here (pushes arrive through FirebaseService), so there is nothing to cancel;
    /// notifications are enabled while POST_NOTIFICATIONS is granted (Android 13).
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        public void CancelAll() { }
        public bool AreNotificationsEnabled() => Application.Context.CheckSelfPermission(Android.Manifest.Permission.PostNotifications) == Permission.Granted;
    }

    /// <summary>A window of content over the activity; while shown it is in <see cref="ShowingDialogs"/> for the start.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private static readonly List<Dialog> Showing = new List<Dialog>();

        public Dialog(Context context) : this(context, 0) { }
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Window = new Window(context);
        }

        /// <summary>Dialogs now on screen, most recent last.</summary>
        public static IReadOnlyList<Dialog> ShowingDialogs { get { lock (Showing) return Showing.ToList(); } }

        public Context Context { get; }
        public Window Window { get; }
        private bool _showing;
        /// <summary>
        /// Neither flag is read here: nothing cancels a dialog by Back or by a touch outside,
        /// unlike Android.
        /// </summary>
        private bool _cancelable = true;
        private bool _canceledOnTouchOutside = true;

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        public void SetContentView(View view) { Window.ContentParent.RemoveAllViews(); Window.ContentParent.AddView(view); }
        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public void SetCancelable(bool flag) => _cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) => _canceledOnTouchOutside = cancel;

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        private bool _created;

        public virtual void Show()
        {
            if (!_created) { _created = true; OnCreate(null); }
            if (_showing) return;
            _showing = true;
            lock (Showing) Showing.Add(this);
            Window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout();
        }

        public virtual void Dismiss()
        {
            if (!_showing) return;
            _showing = false;
            lock (Showing) Showing.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>
        /// Hide dismisses here: the dialog leaves ShowingDialogs and raises DismissEvent, where
        /// Android only hides the window and keeps the dialog.
        /// </summary>
        public void Hide() => Dismiss();
    }

    /// <summary>A dialog with a title, message or custom view and up to three buttons (android:id button1..3).</summary>
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<DialogButtonType, Button> _buttons = new Dictionary<DialogButtonType, Button>();

        protected AlertDialog(Context context) : this(context, 0) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public Button GetButton(int whichButton) => _buttons.TryGetValue((DialogButtonType)whichButton, out var b) ? b : null;
        public Button GetButton(DialogButtonType whichButton) => GetButton((int)whichButton);

        public void SetMessage(string message) => Message.Text = message;
        public void SetView(View view) { _custom.RemoveAllViews(); if (view != null) _custom.AddView(view); }

        private TextView _title;
        private TextView Message { get; set; }
        private FrameLayout _custom;

        private void Build(Builder b)
        {
            var root = new LinearLayout(Context) { Orientation = Android.Widget.Orientation.Vertical };
            _title = new TextView(Context) { Id = Android.Resource.Id.Title, Text = b.TitleText };
            Message = new TextView(Context) { Id = Android.Resource.Id.Message, Text = b.MessageText };
            _custom = new FrameLayout(Context);
            if (b.TitleText != null) root.AddView(_title);
            if (b.MessageText != null) root.AddView(Message);
            root.AddView(_custom);
            if (b.CustomView != null) _custom.AddView(b.CustomView);
            foreach (var (type, id) in new[] { (DialogButtonType.Positive, Android.Resource.Id.Button1), (DialogButtonType.Negative, Android.Resource.Id.Button2), (DialogButtonType.Neutral, Android.Resource.Id.Button3) })
            {
                if (!b.Buttons.TryGetValue(type, out var spec)) continue;
                var button = new Button(Context) { Id = id, Text = spec.Text };
                button.Click += (s, e) =>
                {
                    spec.Listener?.OnClick(this, (int)type);
                    spec.Handler?.Invoke(this, new DialogClickEventArgs((int)type));
                    Dismiss();
                };
                _buttons[type] = button;
                root.AddView(button);
            }
            SetCancelable(b.IsCancelable);
            SetContentView(root);
        }

        public class Builder : Java.Lang.Object
        {
            internal string TitleText;
            internal string MessageText;
            internal View CustomView;
            internal bool IsCancelable = true;
            internal readonly Dictionary<DialogButtonType, (string Text, IDialogInterfaceOnClickListener Listener, EventHandler<DialogClickEventArgs> Handler)> Buttons
                = new Dictionary<DialogButtonType, (string, IDialogInterfaceOnClickListener, EventHandler<DialogClickEventArgs>)>();
            private readonly int _theme;

            public Builder(Context context) : this(context, 0) { }
            public Builder(Context context, int themeResId) { Context = context; _theme = themeResId; }

            public Context Context { get; }

            public Builder SetTitle(string title) { TitleText = title; return this; }
            public Builder SetTitle(int titleId) => SetTitle(Context.GetString(titleId));
            public Builder SetMessage(string message) { MessageText = message; return this; }
            public Builder SetMessage(int messageId) => SetMessage(Context.GetString(messageId));
            public Builder SetView(View view) { CustomView = view; return this; }
            public Builder SetView(int layoutResId) => SetView(LayoutInflater.From(Context).Inflate(layoutResId, null));
            public Builder SetCancelable(bool cancelable) { IsCancelable = cancelable; return this; }

            private Builder Button(DialogButtonType type, string text, IDialogInterfaceOnClickListener l, EventHandler<DialogClickEventArgs> h)
            {
                Buttons[type] = (text, l, h);
                return this;
            }

            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Positive, text, listener, null);
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Negative, text, listener, null);
            public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Neutral, text, listener, null);
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, null, handler);

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(Context, _theme);
                dialog.Build(this);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
