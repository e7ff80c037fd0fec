/*
 * Declares cancellable loading of the user and then of that user's logo bytes and connections. The
 * later two calls need the User that GetUserAsync returns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using LanlaZa.Mobile.DataStructures.User;

namespace LanlaZa.Mobile.HttpHandling.Users
{
    public interface IUserService
    {
        bool InProgress { get; }
        bool IsCancelled { get; }

        Task<User> GetUserAsync();
        Task<byte[]> GetLogoAsync(User user);
        Task<IList<Connection>> GetConnectionsAsync(User user);
        void Cancel();
    }
}
