using System.Reactive.Subjects;

namespace LanlaZa.Mobile.Apps.Shared.ViewModels
{
    public abstract class BaseViewModel
    {
        /// <summary>
        /// Initialize runs from this constructor, before derived constructors, so overrides must
        /// not rely on derived fields.
        /// </summary>
        public BaseViewModel()
        {
            Initialize();
        }


        protected virtual void Initialize()
        {
            // to be overriden by derived classes if needed.
        }


        public virtual void Dispose()
        {
            // to be overriden by derived classes as needed.
        }

        public bool IsLoading { get; set; }
    }


    public abstract class BaseViewModel<T> : BaseViewModel
    {
        /// <summary>
        /// Replays every past state to late subscribers.
        /// </summary>
        public ReplaySubject<T> StateSubject { get; protected set; }

        protected override void Initialize()
        {
            base.Initialize();
            // Created in Initialize so it exists before any derived constructor body runs.
            StateSubject = new ReplaySubject<T>();
        }
    }
}
