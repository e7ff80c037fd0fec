/*
 * Fetches the active regions as integers, with an optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Mobile.HttpHandling.Regions
{
    public interface IActiveRegionsClient
    {
        Task<IEnumerable<int>> GetActiveRegionsAsync(CancellationToken cancellationToken = default);
    }
}
