/*
 * Declares a role type enumeration and an asynchronous contract for listing all roles, listing
 * roles of one type and creating a role, each call taking the token string first.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Roles
{
    public enum RoleType
    {
        /// <summary>
        /// Numbering starts at 1, so Company is 2 and Group is 3, and default(RoleType), which is
        /// 0, matches no member.
        /// </summary>
        User = 1,
        Company,
        Group
    }
    public interface IRolesClient
    {
        Task<ICollection<Role>?> GetAllRolesAsync(string token, CancellationToken cancellationToken = default(CancellationToken));
        Task<ICollection<Role>?> GetRolesAsync(string token, RoleType type, CancellationToken cancellationToken = default(CancellationToken));
        Task<Role?> CreateRolesAsync(string token, Role role, CancellationToken cancellationToken = default(CancellationToken));
    }
}
