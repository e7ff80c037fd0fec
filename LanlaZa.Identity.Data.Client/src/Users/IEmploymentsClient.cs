/*
 * Declares an asynchronous contract over a user's employments with companies: deleting or reading
 * one employment, reading all of a user's employments as one result, and updating them from an
 * UpdateEmployments value. Each operation has one overload taking identifiers and one taking a
 * prepared Uri, and every call takes the token string first.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Users
{
    public interface IEmploymentsClient
    {
        /// <summary>
        /// The user identifier comes before the company identifier here, the reverse of the join
        /// request methods, so swapped Guid arguments would still compile.
        /// </summary>
        Task DeleteAsync(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task<EmploymentsResult?> GetAllAsync(string token, Guid userId, CancellationToken cancellationToken = default(CancellationToken));
        Task<EmploymentsResult?> GetAllAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task<Employment?> GetAsync(string token, Guid userId, Guid companyId, CancellationToken cancellationToken = default(CancellationToken));
        Task<Employment?> GetAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task UpdateAsync(string token, Guid userId, UpdateEmployments updateEmployments, CancellationToken cancellationToken = default(CancellationToken));
        Task UpdateAsync(string token, Uri requestUri, UpdateEmployments updateEmployments, CancellationToken cancellationToken = default(CancellationToken));
    }
}
