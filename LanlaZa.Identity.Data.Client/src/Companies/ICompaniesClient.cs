/*
 * Declares the company operations of the identity API client. These cover creating, reading,
 * searching, updating and deleting companies, plus logo storage, company roles, groups and their
 * members, employee listings, and links between companies and identity-provider tenants. Most
 * operations come as a pair in which one overload takes ids and the other a complete request Uri.
 * Company ids appear as string in some members and as Guid in others, so each signature must be
 * checked before a value is passed. LogoMimeTypeEnum selects the image format sent with an
 * uploaded logo.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;
#nullable enable

namespace LanlaZa.Identity.Data.Client.Companies
{
    /// <summary>
    /// Mime types supported for a company logo
    /// </summary>
    public enum LogoMimeTypeEnum
    {
        /// <summary>
        /// No explicit values are assigned, so the members have underlying values 0, 1 and 2 in the
        /// order listed, and reordering them changes the number each name maps to.
        /// </summary>
        ImageGifMimetype,
        ImageJpegMimetype,
        ImagePngMimetype
    }

    public interface ICompaniesClient
    {
        /// <summary>
        /// Returns the Guid of the new company, and requestId is optional.
        /// </summary>
        Task<Guid> CreateAsync(string token, CreateCompany company, string requestId = "", CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteAsync(string token, string companyId, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteLogoAsync(string token, string companyId, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteLogoAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// A call with just a token and a string resolves to this overload, because the paged
        /// search overload has no default for page.
        /// </summary>
        Task<Company> GetAsync(string token, string identifier, CancellationToken cancellationToken = default(CancellationToken));
        Task<Company> GetAsync(string token, Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Unlike every other member, the two logo reads take no token argument.
        /// </summary>
        Task<Logo> GetLogoAsync(Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task<Logo> GetLogoAsync(string companyId, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// search, filter, sort and searchFields may be null, while page has no default and
        /// pageSize defaults to 100.
        /// </summary>
        Task<PagedResult<SearchedCompany>> SearchAsync(string token, string? search, string? filter, string? sort, int page, int pageSize = 100, string[]? searchFields = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Update takes the company id as a Guid, whereas the delete, logo and group members take
        /// it as a string.
        /// </summary>
        Task UpdateAsync(string token, Guid id, Company company, CancellationToken cancellationToken = default(CancellationToken));
        Task UpdateAsync(string token, Uri requestUri, Company company, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The logo is passed as raw bytes together with one of the three LogoMimeTypeEnum values.
        /// </summary>
        Task UploadLogoAsync(string token, string companyId, byte[] logo, LogoMimeTypeEnum mimeType, CancellationToken cancellationToken = default(CancellationToken));
        Task UploadLogoAsync(string token, Uri requestUri, byte[] logo, LogoMimeTypeEnum mimeType, CancellationToken cancellationToken = default(CancellationToken));
        Task AddRoleAsync(string token, Guid id, string roleName, CancellationToken cancellationToken = default(CancellationToken));
        Task DeleteRoleAsync(string token, Guid id, string roleName, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// companyFilter may be null, and the result is a page of UsersCompany items rather than
        /// Company.
        /// </summary>
        Task<PagedResult<UsersCompany>> GetCompanies(string token, CompanyFilter? companyFilter, int page, int pageSize = 100, CancellationToken cancellationToken = default);
        Task<bool> ExistsAsync(string token, string companyName, CancellationToken cancellationToken = default);
        Task DeleteGroupAsync(string token, Uri requestUri, CancellationToken cancellationToken = default);
        Task DeleteGroupAsync(string token, string companyId, string groupId, CancellationToken cancellationToken = default);
        Task CreateGroupAsync(string token, string companyId, CreateGroup group, string requestId = "", CancellationToken cancellationToken = default);
        /// <summary>
        /// The group reads return a nullable list, so callers must handle a null result as well as
        /// an empty one.
        /// </summary>
        Task<List<Group>?> GetGroupsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default);
        Task<List<Group>?> GetGroupsAsync(string token, string companyId, CancellationToken cancellationToken = default);
        Task<List<Group>?> GetAssignableGroupsAsync(string token, string companyId, CancellationToken cancellationToken = default);
        Task<List<Group>?> GetAssignableGroupsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default);
        Task<PagedResult<Employee>?> GetEmployeesByCompanyGroupAsync(string token, string companyId, string groupId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default);
        Task AddEmployeeToGroupAsync(string token, string companyId, string groupId, string userId, CancellationToken cancellationToken = default);
        Task RemoveEmployeeFromGroupAsync(string token, string companyId, string groupId, string userId, CancellationToken cancellationToken = default);
        Task<PagedResult<Group>?> GetEmployeeGroupsAsync(string token, Guid companyId, Guid userId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default);
        Task<PagedResult<Group>?> GetEmployeeGroupsAsync(string token, Uri requestUri, CancellationToken cancellationToken = default);
        Task<PagedResult<AssignedRole>?> GetEmployeeRolesAsync(string token, Guid companyId, Guid userId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default);
        Task<PagedResult<AssignedRole>?> GetEmployeeRolesAsync(string token, Uri requestUri, CancellationToken cancellationToken = default);
        /// <summary>
        /// groupId is a positional nullable Guid with no default, so it must be passed, as null if
        /// not needed, before the optional roleName and email.
        /// </summary>
        Task<PagedResult<User>?> GetEmployeesAsync(string token, string companyId, Guid? groupId, string? roleName = default, string? email = default, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default);
        Task<PagedResult<Company>> GetAsync(string token, string search, int page, int pageSize = 100, CancellationToken cancellationToken = default);
        /// <summary>
        /// A batch lookup that returns an unpaged list of companies for the given ids.
        /// </summary>
        Task<List<Company>> GetAsync(string token, List<Guid> companyIds, CancellationToken cancellationToken = default);
        /// <summary>
        /// Tenant links are read as a list per company and deleted one at a time by their own Guid
        /// id together with the company id.
        /// </summary>
        Task<IList<IdProviderTenantLink>> GetIdProviderTenantLinksAsync(string token, Guid companyId, CancellationToken cancellationToken = default);
        Task DeleteIdProviderTenantLinkAsync(string token, Guid companyId, Guid id, CancellationToken cancellationToken = default);
    }
}
