/*
 * Contract for looking up active region ids for the token's patient or for a treatment group; on
 * both methods the cancellation token defaults to none.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient
{
    public interface IActiveRegionsClient
    {
        Task<IEnumerable<int>> GetPatientActiveRegions(string identityToken, CancellationToken cancellationToken = default);
        Task<IEnumerable<int>> GetTreatmentGroupActiveRegions(string identityToken, Guid treatmentGroupId, CancellationToken cancellationToken = default);
    }
}
