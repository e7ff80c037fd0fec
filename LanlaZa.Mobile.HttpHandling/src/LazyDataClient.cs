using System;
using System.Threading.Tasks;

namespace LanlaZa.Mobile.HttpHandling
{
    /// <summary>
    /// Creates a client on first use, asynchronously (for example after a discovery call), and
    /// hands the same client to every later caller. A creation that failed is tried again on the
    /// next use.
    /// </summary>
    public class LazyDataClient<T>
    {
        private readonly Func<Task<T>> _createClient;
        private readonly object _lock = new object();
        private Task<T> _client;

        public LazyDataClient(Func<Task<T>> createClient)
        {
            _createClient = createClient;
        }

        public Task<T> Client
        {
            get
            {
                lock (_lock)
                {
                    if (_client == null || _client.IsFaulted || _client.IsCanceled)
                    {
                        _client = _createClient();
                    }

                    return _client;
                }
            }
        }
    }
}
