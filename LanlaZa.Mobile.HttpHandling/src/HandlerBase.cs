using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Mobile.HttpHandling
{
    /// <summary>
    /// Base of the handlers: runs their operations through Execute, which marks the handler as in
    /// progress, and owns the cancellation source that Cancel fires. A cancelled source is replaced
    /// when the next operation starts, so a handler can be used again after Cancel.
    /// </summary>
    public abstract class HandlerBase<TClient> : IDisposable
    {
        private int _operationsRunning;

        protected TClient DataClient { get; }
        protected CancellationTokenSource CancellationTokenSource { get; private set; } = new CancellationTokenSource();

        public bool InProgress => _operationsRunning > 0;
        public bool IsCancelled => CancellationTokenSource.IsCancellationRequested;

        protected HandlerBase(TClient dataClient)
        {
            DataClient = dataClient;
        }

        protected async Task Execute(Func<Task> action, Action didStart = null)
        {
            await Execute<object>(async () =>
            {
                await action();
                return null;
            }, didStart);
        }

        protected async Task<T> Execute<T>(Func<Task<T>> action, Action didStart = null)
        {
            RenewCancellationIfCancelled();
            Interlocked.Increment(ref _operationsRunning);
            try
            {
                didStart?.Invoke();
                return await action();
            }
            finally
            {
                Interlocked.Decrement(ref _operationsRunning);
            }
        }

        protected void RenewCancellationIfCancelled()
        {
            if (CancellationTokenSource.IsCancellationRequested)
            {
                CancellationTokenSource = new CancellationTokenSource();
            }
        }

        public virtual void Cancel()
        {
            CancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            CancellationTokenSource.Cancel();
            (DataClient as IDisposable)?.Dispose();
        }
    }
}
