/*
 * Declares the employee operations of a company as pairs of overloads, one taking company and user
 * Guids and one taking a complete request Uri. The list reads default to page 1 with 100 items per
 * page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;
#nullable enable

namespace LanlaZa.Identity.Data.Client.Companies
{

    public interface IEmployeesClient
    {
        Task<Employee> AddAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default);
        Task<Employee> AddAsync(string token, Uri requestUri, Guid userId, CancellationToken cancellationToken = default);
        Task DeleteAllAsync(string token, Guid companyId, CancellationToken cancellationToken = default);
        Task DeleteAllAsync(string token, Uri requestUri, CancellationToken cancellationToken = default);
        Task DeleteAsync(string token, Guid companyId, Guid userId, CancellationToken cancellationToken = default);
        Task DeleteAsync(string token, Uri requestUri, Guid userId, CancellationToken cancellationToken = default);
        Task<PagedResult<Employee>> GetAllAsync(string token, Guid companyId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default);
        Task<PagedResult<Employee>> GetAllAsync(string token, Uri requestUri, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default);
        /// <summary>
        /// userId comes before companyId here, the reverse of AddAsync and DeleteAsync, so two Guid
        /// arguments swapped by mistake still compile.
        /// </summary>
        Task<Employee> GetAsync(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default);
        Task<Employee> GetAsync(string token, Uri requestUri, CancellationToken cancellationToken = default);
        /// <summary>
        /// The role is named by a string in the Guid overload, while the Uri overload expects the
        /// role to be part of the prebuilt Uri.
        /// </summary>
        Task AddRoleToEmployeeAsync(string token, Guid companyId, Guid userId, string roleName, CancellationToken cancellationToken = default);
        Task AddRoleToEmployeeAsync(string token, Uri requestUri, CancellationToken cancellationToken = default);
    }
}
