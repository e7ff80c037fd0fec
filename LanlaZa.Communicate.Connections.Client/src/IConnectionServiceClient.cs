using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.Connections.Client
{
    /// <summary>
    /// Entry point of the connections service; each resource area has its own client.
    /// </summary>
    public interface IConnectionServiceClient
    {
        IConnectionsClient Connections { get; }
    }

    /// <summary>
    /// The connections of a treatment group: the partners it exchanges cases with.
    /// </summary>
    public interface IConnectionsClient
    {
        Task<PagedResult<Connection>> GetConnectionsAsync(string token, Guid treatmentGroupId, int page = 1, int pageSize = 100, CancellationToken cancellationToken = default);
    }
}
