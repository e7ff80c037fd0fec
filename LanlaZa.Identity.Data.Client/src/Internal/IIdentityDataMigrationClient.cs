using System;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;
#nullable enable

namespace LanlaZa.Identity.Data.Client.Internal
{
    /// <summary>
    /// These are internal operations required for the migration of data into the identity database.
    /// This should not be used by new apps and will not be available in the future.
    /// </summary>
    public interface IIdentityDataMigrationClient
    {
        /// <summary>
        /// Imports a user and returns the Guid for that user. The summary above marks this as
        /// migration-only.
        /// </summary>
        Task<Guid> ImportUserAsync(string token, ImportUser user, CancellationToken cancellationToken = default);
    }
}
