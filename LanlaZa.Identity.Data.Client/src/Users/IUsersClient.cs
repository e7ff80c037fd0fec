/*
 * Declares an asynchronous contract for user accounts: creating, reading, searching, updating and
 * deleting users, activating them, and managing their roles, passwords, codes and email. It also
 * reads a user's status or registration platform. A user is addressed by Guid, by a string
 * identifier or by a prepared Uri, and many operations have one overload per form. Every call
 * takes the token string first and an optional cancellation token last.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Users
{
    public interface IUsersClient
    {
        Task ActivateByShortCodeAsync(string token, Guid userId, string shortCode, CancellationToken cancellationToken = default(CancellationToken));
        Task ActivateManually(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        Task ActivateAsync(string token, string code, CancellationToken cancellationToken = default(CancellationToken));
        Task AddRoleAsync(string token, Guid id, string roleName, CancellationToken cancellationToken = default(CancellationToken));
        Task ChangePasswordAsync(string token, Guid id, string oldPassword, string password, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns a Guid, the same type that the id parameters of the other methods take.
        /// </summary>
        Task<Guid> CreateAsync(string token, CreateUser user, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteAsync(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteRoleAsync(string token, Guid id, string roleName, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns a plain bool rather than a nullable value, and takes the same string form as the
        /// registration platform lookups.
        /// </summary>
        Task<bool> ExistsAsync(string token, string userIdentifier, CancellationToken cancellationToken = default(CancellationToken));
        Task<User?> GetAsync(string token, string identifier, CancellationToken cancellationToken = default(CancellationToken));
        Task<User?> GetAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// This search overload of GetAsync has no default for page, so callers must pass it, and
        /// that int argument is what separates it from the single-user string overload. pageSize
        /// defaults to 100 and the result is a nullable page.
        /// </summary>
        Task<PagedResult<User>?> GetAsync(string token, string search, int page, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Takes a list of user Guids and returns a nullable list rather than a paged result.
        /// </summary>
        Task<List<User>?> GetAsync(string token, List<Guid> userIds, CancellationToken cancellationToken = default(CancellationToken));
        Task<string?> GetRegistrationPlatformAsync(string token, string userIdentifier, CancellationToken cancellationToken = default(CancellationToken));
        Task<string?> GetRegistrationPlatformAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task<UserStatus?> GetStatusAsync(string token, string identifier, CancellationToken cancellationToken = default(CancellationToken));
        Task ChangeEmailAsync(string token, Guid id, string newEmail, string code, CancellationToken cancellationToken = default(CancellationToken));
        Task ChangeEmailAsync(string token, Uri requestUri, string newEmail, string code, CancellationToken cancellationToken = default(CancellationToken));
        Task<PagedResult<SearchedUser>?> SearchAsync(string token, string search, string filter, string sort, int page, int pageSize = 100, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// If omitted, timeToLive defaults to 2, and the code string travels together with the user
        /// Guid.
        /// </summary>
        Task SetCodeAsync(string token, Guid id, string code, int timeToLive = 2, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Unlike SetCodeAsync, this takes no user Guid, only a code string and the new password.
        /// </summary>
        Task SetPasswordAsync(string token, string code, string password, CancellationToken cancellationToken = default(CancellationToken));
        Task UpdateAsync(string token, Guid id, UpdateUser user, CancellationToken cancellationToken = default(CancellationToken));
        Task UpdateAsync(string token, Uri requestUri, UpdateUser user, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The two overloads differ only in the type of the second argument, so passing a string
        /// selects the identifier form and passing a Guid selects the id form.
        /// </summary>
        Task ValidatePasswordAsync(string token, Guid id, string password, CancellationToken cancellationToken = default(CancellationToken));
        Task ValidatePasswordAsync(string token, string identifier, string password, CancellationToken cancellationToken = default(CancellationToken));
    }
}
