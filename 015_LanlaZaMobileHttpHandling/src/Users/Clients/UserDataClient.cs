using System;
using System.Threading.Tasks;

namespace LanlaZa.Mobile.HttpHandling.Users.Clients
{
    public class UserDataClient : DataClient
    {
        private readonly Func<string> _endpoint;
        /// <summary>
        /// The timeout defaults to 90 and is passed to the base client together with the token
        /// source.
        /// </summary>
        public UserDataClient(Func<Task<string>> getUserToken, int clientTimeOut = 90) 
            : base(getUserToken, clientTimeOut)
        {
        }
    }
}
