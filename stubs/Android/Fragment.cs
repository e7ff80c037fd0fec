// Stand-in for AndroidX.Fragment.App, AndroidX.Activity(.Result) and AndroidX.AppCompat.App: fragments follow their host's
// state; a committed transaction runs the lifecycle at once (OnCreate, OnCreateView, OnViewCreated, then OnStart/OnResume
// as far as the host is) and puts the fragment's view in its container.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using AndroidX.Lifecycle;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object, ILifecycleOwner
    {
        internal const int Initializing = 0, Created = 1, ViewCreated = 2, Started = 3, Resumed = 4;
        internal int State;
        private FragmentManager _childFragmentManager;
        private LayoutInflater _inflater;

        public Fragment() { }
        public Fragment(int contentLayoutId) { ContentLayoutId = contentLayoutId; }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal int ContentLayoutId { get; }
        public FragmentActivity Activity => Host?.Activity;
        public Context Context => Host?.Activity;
        public Resources Resources => (Context ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to a context.")).Resources;
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        internal int ContainerId { get; set; }
        public View View { get; private set; }
        public bool IsAdded => Host != null && !IsRemoving;
        public bool IsHidden { get; internal set; }
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;
        internal bool IsRemoving { get; set; }
        internal bool IsInLayout { get; set; }
        /// <summary>
        /// Only stored and never read in this stub, while AndroidX keeps a retained fragment across
        /// the recreation of its activity.
        /// </summary>
        public bool RetainInstance { get; set; }
        public Fragment ParentFragment => Host?.ParentFragment;
        public FragmentManager FragmentManager => Host;
        public FragmentManager ChildFragmentManager => _childFragmentManager ??= new FragmentManager(null, this);
        public LayoutInflater LayoutInflater => _inflater ??= new LayoutInflater(Context, ChildFragmentManager);
        public AndroidX.Lifecycle.Lifecycle Lifecycle { get; } = new AndroidX.Lifecycle.Lifecycle();
        internal FragmentManager Host { get; set; }

        internal FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to an activity.");
        internal Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to a context.");

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityForResult(intent, requestCode);

        /// <summary>
        /// There is no check on when this is called, unlike AndroidX, which throws if a fragment
        /// registers after it has been created.
        /// </summary>
        public ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback)
            => new ActivityResultLauncher(() => RequireActivity(), contract, callback);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            => ContentLayoutId != 0 ? inflater.Inflate(ContentLayoutId, container, false) : null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        internal virtual void ViewMade() { }

        /// <summary>The inflater the fragment's OnCreateView gets: it places &lt;fragment&gt; tags in the child manager.</summary>
        internal virtual LayoutInflater PerformGetLayoutInflater(Bundle savedInstanceState) => LayoutInflater;

        /// <summary>Moves the fragment up or down its lifecycle to <paramref name="target"/>.</summary>
        internal void MoveToState(int target, ViewGroup container)
        {
            while (State < target)
            {
                switch (State)
                {
                    case Initializing:
                        // OnCreate here, and OnCreateView and OnViewCreated below, always get a
                        // null bundle because saved state is never handed back in this stub;
                        // AndroidX passes the saved state when it recreates a fragment.
                        OnCreate(null);
                        State = Created;
                        Lifecycle.Move(AndroidX.Lifecycle.Lifecycle.State.Created);
                        break;
                    case Created:
                        var inflater = PerformGetLayoutInflater(null);
                        View = OnCreateView(inflater, container, null);
                        if (View != null)
                        {
                            if (!IsInLayout && container != null && View.Parent == null) container.AddView(View);
                            if (IsHidden) View.Visibility = ViewStates.Gone;
                            OnViewCreated(View, null);
                        }
                        ViewMade();
                        State = ViewCreated;
                        _childFragmentManager?.DispatchState(ViewCreated);
                        _childFragmentManager?.ExecutePending();
                        break;
                    case ViewCreated:
                        OnStart();
                        State = Started;
                        Lifecycle.Move(AndroidX.Lifecycle.Lifecycle.State.Started);
                        _childFragmentManager?.DispatchState(Started);
                        break;
                    case Started:
                        OnResume();
                        State = Resumed;
                        Lifecycle.Move(AndroidX.Lifecycle.Lifecycle.State.Resumed);
                        _childFragmentManager?.DispatchState(Resumed);
                        break;
                }
            }
            while (State > target)
            {
                switch (State)
                {
                    case Resumed:
                        _childFragmentManager?.DispatchState(Started);
                        // Lifecycle observers see no pause or stop here: the move to Destroyed
                        // below sends those events all at once, while AndroidX sends each event as
                        // the fragment passes it.
                        OnPause();
                        State = Started;
                        break;
                    case Started:
                        _childFragmentManager?.DispatchState(ViewCreated);
                        OnStop();
                        State = ViewCreated;
                        break;
                    case ViewCreated:
                        _childFragmentManager?.DispatchState(Created);
                        OnDestroyView();
                        if (View?.Parent is ViewGroup parent && !IsInLayout) parent.RemoveView(View);
                        View = null;
                        State = Created;
                        break;
                    case Created:
                        _childFragmentManager?.DispatchState(Initializing);
                        _childFragmentManager = null;
                        OnDestroy();
                        State = Initializing;
                        Lifecycle.Move(AndroidX.Lifecycle.Lifecycle.State.Destroyed);
                        break;
                }
            }
        }

        public override string ToString() => GetType().Name + (Tag != null ? "{tag=" + Tag + "}" : string.Empty);
    }

    public class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;

        private bool _dismissed;

        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }
        /// <summary>
        /// Read only when the dialog is made, while AndroidX also passes a later change on to a
        /// dialog that already exists.
        /// </summary>
        public bool Cancelable { get; set; } = true;
        internal bool ShowsDialog { get; set; } = true;
        public int Style { get; private set; }
        public int Theme { get; private set; }

        /// <summary>
        /// The style is only stored and never applied to the dialog, while AndroidX removes the
        /// title for StyleNoTitle.
        /// </summary>
        public void SetStyle(int style, int theme) { Style = style; Theme = theme; }

        public virtual void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = false;
            return transaction.Add(this, tag).Commit();
        }

        public virtual void Dismiss()
        {
            if (_dismissed) return;
            _dismissed = true;
            Dialog?.Dismiss();
            if (Host != null) Host.BeginTransaction().Remove(this).Commit();
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);
        public virtual void OnCancel(IDialogInterface dialog) { }
        private void OnDismiss()
        {
            if (!_dismissed) Dismiss();
        }

        internal override LayoutInflater PerformGetLayoutInflater(Bundle savedInstanceState)
        {
            if (ShowsDialog && Dialog == null)
            {
                Dialog = OnCreateDialog(savedInstanceState);
                Dialog.SetCancelable(Cancelable);
                Dialog.CancelEvent += (s, e) => OnCancel(Dialog);
                Dialog.DismissEvent += (s, e) => OnDismiss();
            }
            return base.PerformGetLayoutInflater(savedInstanceState);
        }

        internal override void ViewMade()
        {
            if (Dialog != null && View != null && View.Parent == null) Dialog.SetContentView(View);
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog != null && !_dismissed) Dialog.Show();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if (Dialog != null)
            {
                _dismissed = true;
                Dialog.Dismiss();
                Dialog = null;
            }
        }
    }

    /// <summary>Keeps the fragments of an activity (or of a parent fragment) and runs their transactions.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<List<FragmentTransaction.Op>> _backStack = new List<List<FragmentTransaction.Op>>();
        private readonly List<(List<FragmentTransaction.Op>, bool)> _pending = new List<(List<FragmentTransaction.Op>, bool)>();
        private int _state;
        private int _pops;

        private readonly FragmentActivity _activity;

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            _activity = activity;
            ParentFragment = parent;
            _state = parent?.State ?? Fragment.Initializing;
        }

        internal FragmentActivity Activity => _activity ?? ParentFragment?.Activity;
        internal Fragment ParentFragment { get; }
        public IList<Fragment> Fragments => _added.ToList();
        public int BackStackEntryCount => _backStack.Count;
        public bool IsDestroyed { get; private set; }
        /// <summary>From the host's stop (its state is saved then) until it starts again; a commit then throws.</summary>
        public bool IsStateSaved { get; internal set; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentById(int id)
            => _added.LastOrDefault(f => f.Id == id) ?? _added.LastOrDefault(f => f.ContainerId == id && id != 0);

        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        /// <summary>Pops once the current main-thread work returns (pops are asynchronous), at once outside such work.</summary>
        public void PopBackStack()
        {
            _pops++;
            if (!Android.OS.Handler.AfterCurrentWork(() => { _pops--; PopNow(); })) { _pops--; PopNow(); }
        }

        internal void PopNow()
        {
            if (_backStack.Count == 0) return;
            var ops = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            for (var i = ops.Count - 1; i >= 0; i--) Undo(ops[i]);
            Activity?.Window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout();
        }

        /// <summary>The fragments follow the host up (each as far as it may go) and down; a destroyed host's fragments are detached.</summary>
        internal void DispatchState(int state)
        {
            var down = state < _state;
            _state = state;
            if (down && state < Fragment.Started) IsStateSaved = true;
            else if (state >= Fragment.Started) IsStateSaved = false;
            foreach (var f in _added.ToList()) MoveFragment(f, down ? Math.Min(f.State, state) : Target(f));
            if (state != Fragment.Initializing) return;
            IsDestroyed = true;
            foreach (var f in _added) f.Host = null;
        }

        private int Target(Fragment f)
        {
            return f.IsInLayout || _state >= Fragment.Created || f.ContainerId != 0 || f is DialogFragment ? Math.Max(_state, Fragment.ViewCreated) : _state;
        }

        private ViewGroup Container(Fragment f)
        {
            if (f.ContainerId == 0 || f.IsInLayout) return null;
            var root = ParentFragment != null ? ParentFragment.View : Activity?.Window.DecorView;
            return root?.FindViewById(f.ContainerId) as ViewGroup
                ?? throw new Java.Lang.IllegalArgumentException($"No view found for id 0x{f.ContainerId:x} for fragment {f}");
        }

        private void MoveFragment(Fragment f, int target) => f.MoveToState(target, f.State < Fragment.ViewCreated && target >= Fragment.ViewCreated ? Container(f) : null);

        internal void ExecutePending()
        {
            var pending = _pending.ToList();
            _pending.Clear();
            foreach (var (ops, addToBackStack) in pending) Execute(ops, addToBackStack);
        }

        /// <summary>A &lt;fragment&gt; of a layout: made up to its view, which the inflater puts in place.</summary>
        internal View AddLayoutFragment(Fragment f, int id, string tag, ViewGroup parent)
        {
            f.Id = id;
            f.ContainerId = id;
            f.Tag = tag;
            f.IsInLayout = true;
            f.Host = this;
            _added.Add(f);
            f.MoveToState(Fragment.ViewCreated, parent);
            return f.View;
        }

        /// <summary>After the layout holding it is built: the layout fragment follows the host.</summary>
        internal void CompleteLayoutFragment(Fragment f)
        {
            if (_added.Contains(f)) MoveFragment(f, Target(f));
        }

        internal void Execute(List<FragmentTransaction.Op> ops, bool addToBackStack)
        {
            // Commits are asynchronous: one made while the parent fragment makes its view runs once that view exists.
            if (ParentFragment != null && ParentFragment.View == null && ParentFragment.State == Fragment.Created)
            {
                _pending.Add((ops, addToBackStack));
                return;
            }
            // Commits and pops run in the order they were asked for: a commit after a pending pop waits for it.
            if (_pops > 0 && Android.OS.Handler.AfterCurrentWork(() => Execute(ops, addToBackStack))) return;
            foreach (var op in ops) Do(op);
            if (addToBackStack) _backStack.Add(ops);
            Activity?.Window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout();
        }

        private void Do(FragmentTransaction.Op op)
        {
            var f = op.Fragment;
            switch (op.Kind)
            {
                case FragmentTransaction.OpKind.Add:
                    if (_added.Contains(f)) throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
                    f.ContainerId = op.ContainerId;
                    f.Id = op.ContainerId;
                    f.Tag = op.Tag ?? f.Tag;
                    f.Host = this;
                    f.IsRemoving = false;
                    // A dialog fragment added into a container shows its view there, not in a dialog.
                    if (f is DialogFragment d && f.State == Fragment.Initializing) d.ShowsDialog = op.ContainerId == 0;
                    _added.Add(f);
                    MoveFragment(f, Target(f));
                    break;
                case FragmentTransaction.OpKind.Replace:
                    foreach (var old in _added.Where(a => a.ContainerId == op.ContainerId && a != f).ToList())
                    {
                        op.Replaced.Add(old);
                        Do(new FragmentTransaction.Op(FragmentTransaction.OpKind.Remove, old));
                    }
                    if (!_added.Contains(f)) Do(new FragmentTransaction.Op(FragmentTransaction.OpKind.Add, f, op.ContainerId, op.Tag));
                    break;
                case FragmentTransaction.OpKind.Remove:
                    if (!_added.Remove(f)) break;
                    f.IsRemoving = true;
                    f.MoveToState(Fragment.Initializing, null);
                    f.Host = null;
                    f.IsRemoving = false;
                    break;
                case FragmentTransaction.OpKind.Hide:
                    if (f.IsHidden) break;
                    f.IsHidden = true;
                    if (f.View != null) f.View.Visibility = ViewStates.Gone;
                    break;
                case FragmentTransaction.OpKind.Show:
                    if (!f.IsHidden) break;
                    f.IsHidden = false;
                    if (f.View != null) f.View.Visibility = ViewStates.Visible;
                    break;
            }
        }

        private void Undo(FragmentTransaction.Op op)
        {
            var kind = op.Kind switch
            {
                FragmentTransaction.OpKind.Add => FragmentTransaction.OpKind.Remove,
                FragmentTransaction.OpKind.Replace => FragmentTransaction.OpKind.Remove,
                FragmentTransaction.OpKind.Remove => FragmentTransaction.OpKind.Add,
                FragmentTransaction.OpKind.Hide => FragmentTransaction.OpKind.Show,
                FragmentTransaction.OpKind.Show => FragmentTransaction.OpKind.Hide,
                _ => FragmentTransaction.OpKind.Show,
            };
            var containerId = op.Fragment.ContainerId;
            Do(new FragmentTransaction.Op(kind, op.Fragment, op.ContainerId != 0 ? op.ContainerId : containerId, op.Tag));
            if (op.Kind == FragmentTransaction.OpKind.Replace)
                foreach (var old in op.Replaced) Do(new FragmentTransaction.Op(FragmentTransaction.OpKind.Add, old, op.ContainerId, old.Tag));
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitFragmentFade = 4099;

        internal enum OpKind { Add, Replace, Remove, Hide, Show }

        internal sealed class Op
        {
            public Op(OpKind kind, Fragment fragment, int containerId = 0, string tag = null)
            {
                Kind = kind; Fragment = fragment; ContainerId = containerId; Tag = tag;
            }
            public OpKind Kind { get; }
            public Fragment Fragment { get; }
            public int ContainerId { get; }
            public string Tag { get; }
            public List<Fragment> Replaced { get; } = new List<Fragment>();
        }

        private readonly FragmentManager _manager;
        private readonly List<Op> _ops = new List<Op>();
        private bool _addToBackStack;
        private bool _committed;

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        private FragmentTransaction With(Op op) { _ops.Add(op); return this; }

        public FragmentTransaction Add(Fragment fragment, string tag) => With(new Op(OpKind.Add, fragment, 0, tag));
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => With(new Op(OpKind.Add, fragment, containerViewId));
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => With(new Op(OpKind.Add, fragment, containerViewId, tag));
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => With(new Op(OpKind.Replace, fragment, containerViewId));
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(new Op(OpKind.Replace, fragment, containerViewId, tag));
        public FragmentTransaction Remove(Fragment fragment) => With(new Op(OpKind.Remove, fragment));
        public FragmentTransaction Hide(Fragment fragment) => fragment == null ? this : With(new Op(OpKind.Hide, fragment));
        public FragmentTransaction Show(Fragment fragment) => With(new Op(OpKind.Show, fragment));
        /// <summary>
        /// The name is dropped here: pops always take the top entry, while AndroidX can also pop
        /// back to a named entry.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) { _addToBackStack = true; return this; }
        /// <summary>
        /// Animations and transitions are ignored in this stub, while AndroidX runs them as
        /// fragments enter and leave.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction SetTransition(int transit) => this;

        public int Commit()
        {
            if (_manager.IsStateSaved) throw new Java.Lang.IllegalStateException("Can not perform this action after onSaveInstanceState");
            return CommitAllowingStateLoss();
        }

        public int CommitAllowingStateLoss()
        {
            if (_committed) throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
            Android.OS.Handler.Enter();
            try { _manager.Execute(_ops, _addToBackStack); } finally { Android.OS.Handler.Exit(); }
            return _addToBackStack ? _manager.BackStackEntryCount - 1 : -1;
        }

    }

    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        private FragmentManager _fragments;

        public FragmentActivity() { }
        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this, null);

        internal override void DispatchState(int state) => SupportFragmentManager.DispatchState(state);

        protected override void OnStart()
        {
            SupportFragmentManager.IsStateSaved = false;
            base.OnStart();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            SupportFragmentManager.IsStateSaved = false;
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0) SupportFragmentManager.PopNow();
            else base.OnBackPressed();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            foreach (var f in SupportFragmentManager.Fragments) f.OnConfigurationChanged(newConfig);
        }

    }
}

namespace AndroidX.Activity
{
    public class ComponentActivity : AndroidX.Core.App.ComponentActivity
    {
        public ComponentActivity() { }
        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// The launcher finds an activity only when this is a FragmentActivity, whereas AndroidX
        /// launches from any ComponentActivity; registering is also allowed at any time here, where
        /// AndroidX throws once the activity has started.
        /// </summary>
        public ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback)
            => new ActivityResultLauncher(() => this as AndroidX.Fragment.App.FragmentActivity, contract, callback);
    }
}

namespace AndroidX.Core.App
{
    public class ComponentActivity : Android.App.Activity, ILifecycleOwner
    {
        public ComponentActivity() { }
        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public AndroidX.Lifecycle.Lifecycle Lifecycle { get; } = new AndroidX.Lifecycle.Lifecycle();

        private readonly Dictionary<int, Action<Result, Intent>> _results = new Dictionary<int, Action<Result, Intent>>();
        private int _nextRequestCode = 0xF000;

        private const string RequestPermissionsAction = "androidx.activity.result.contract.action.REQUEST_PERMISSIONS";
        private const string ExtraPermissions = "androidx.activity.result.contract.extra.PERMISSIONS";

        /// <summary>A launcher's start; the permissions contract's intent is a permission request instead (as ActivityResultRegistry does).</summary>
        internal void StartForResult(Intent intent, Action<Result, Intent> onResult)
        {
            // Request codes count up from a fixed start here, while the AndroidX registry picks
            // random ones.
            var code = _nextRequestCode++;
            _results[code] = onResult;
            if (intent.Action == RequestPermissionsAction) RequestPermissions(intent.Extras.GetStringArray(ExtraPermissions), code);
            else StartActivityForResult(intent, code);
        }

        /// <summary>Results of launcher starts go to their launcher; others on to the activity's own handling.</summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (_results.Remove(requestCode, out var onResult)) onResult(resultCode, data);
            else base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (_results.Remove(requestCode, out var onResult))
                onResult(Result.Ok, new Intent().PutExtra(ExtraPermissions, permissions)
                    .PutExtra("androidx.activity.result.contract.extra.PERMISSION_GRANT_RESULTS", grantResults.Select(r => (int)r).ToArray()));
            else base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}

namespace AndroidX.Activity.Result
{
    public interface IActivityResultCallback : IJavaObject
    {
        void OnActivityResult(Java.Lang.Object result);
    }

    /// <summary>Starts the contract's intent for a result; the result, parsed by the contract, goes to the callback.</summary>
    public class ActivityResultLauncher : Java.Lang.Object
    {
        private readonly Func<AndroidX.Fragment.App.FragmentActivity> _activity;
        private readonly ActivityResultContract _contract;
        private readonly IActivityResultCallback _callback;

        internal ActivityResultLauncher(Func<AndroidX.Fragment.App.FragmentActivity> activity, ActivityResultContract contract, IActivityResultCallback callback)
        {
            _activity = activity; _contract = contract; _callback = callback;
        }

        public ActivityResultContract Contract => _contract;

        public void Launch(Java.Lang.Object input)
        {
            var activity = _activity();
            var intent = _contract.CreateIntent(activity, input);
            activity.StartForResult(intent, (code, data) => _callback.OnActivityResult(_contract.ParseResult((int)code, data)));
        }

    }
}

namespace AndroidX.Activity.Result.Contract
{
    public abstract class ActivityResultContract : Java.Lang.Object
    {
        public abstract Intent CreateIntent(Context context, Java.Lang.Object input);
        public abstract Java.Lang.Object ParseResult(int resultCode, Intent intent);
    }
}

namespace AndroidX.AppCompat.App
{
    public static class AppCompatDelegate
    {
        public const int ModeNightNo = 1;
        /// <summary>
        /// Setting this only stores the value, while AppCompat also applies the new mode to
        /// activities that are running.
        /// </summary>
        public static int DefaultNightMode { get; set; } = -1;
    }
}

namespace AndroidX.Lifecycle
{
    public interface ILifecycleObserver : IJavaObject { }

    public interface ILifecycleOwner : IJavaObject
    {
        Lifecycle Lifecycle { get; }
    }

    /// <summary>
    /// The lifecycle of an owner. Observers' methods marked [Lifecycle.Event.OnStart] / [OnStop] / [OnDestroy] ...
    /// are called as the owner moves.
    /// </summary>
    public class Lifecycle : Java.Lang.Object
    {
        private readonly List<ILifecycleObserver> _observers = new List<ILifecycleObserver>();

        private State CurrentState { get; set; } = State.Initialized;

        /// <summary>
        /// A new observer is not caught up to the current state here, unlike AndroidX, which sends
        /// it the events it missed when it is added.
        /// </summary>
        public void AddObserver(ILifecycleObserver observer) { lock (_observers) _observers.Add(observer); }

        /// <summary>Moves the owner to a state, calling the observers' methods for each event passed.</summary>
        public void Move(State target)
        {
            while (CurrentState != target)
            {
                Type evt;
                if (target > CurrentState || target == State.Destroyed && CurrentState == State.Initialized)
                {
                    (evt, CurrentState) = CurrentState switch
                    {
                        State.Initialized => (typeof(Event.OnCreateAttribute), State.Created),
                        State.Created => (typeof(Event.OnStartAttribute), State.Started),
                        _ => (typeof(Event.OnResumeAttribute), State.Resumed),
                    };
                    if (target == State.Destroyed) { CurrentState = State.Destroyed; evt = typeof(Event.OnDestroyAttribute); }
                }
                else
                {
                    (evt, CurrentState) = CurrentState switch
                    {
                        State.Resumed => (typeof(Event.OnPauseAttribute), State.Started),
                        State.Started => (typeof(Event.OnStopAttribute), State.Created),
                        _ => (typeof(Event.OnDestroyAttribute), State.Destroyed),
                    };
                }
                ILifecycleObserver[] observers;
                lock (_observers) observers = _observers.ToArray();
                foreach (var o in observers)
                    foreach (var m in o.GetType().GetMethods().Where(m => m.GetParameters().Length == 0 && Attribute.IsDefined(m, evt)))
                        m.Invoke(o, null);
            }
        }

        public enum State { Destroyed = 0, Initialized = 1, Created = 2, Started = 3, Resumed = 4 }

        public static class Event
        {
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnCreateAttribute : Attribute { }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnStartAttribute : Attribute { }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnResumeAttribute : Attribute { }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnPauseAttribute : Attribute { }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnStopAttribute : Attribute { }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnDestroyAttribute : Attribute { }
        }
    }

    /// <summary>The lifecycle of the whole app process; the start moves it (foreground/background).</summary>
    public sealed class ProcessLifecycleOwner : Java.Lang.Object, ILifecycleOwner
    {
        private static readonly ProcessLifecycleOwner Instance = new ProcessLifecycleOwner();
        private ProcessLifecycleOwner() { }
        public static ILifecycleOwner Get() => Instance;
        public AndroidX.Lifecycle.Lifecycle Lifecycle { get; } = new AndroidX.Lifecycle.Lifecycle();
    }
}
