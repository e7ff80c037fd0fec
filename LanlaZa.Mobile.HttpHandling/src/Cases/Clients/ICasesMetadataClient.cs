/*
 * Declares a disposable client for case lists within one region. It reads either every case or the
 * updates since a given time, and each call accepts an optional cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Dto;

namespace LanlaZa.Mobile.HttpHandling.Cases.Clients
{
    public interface ICasesMetadataClient : IDisposable
    {
        Task<IEnumerable<Case>> GetCasesAsync(string regionId, CancellationToken cancellationToken = default);
        Task<IEnumerable<UpdatedCase>> GetUpdatedCasesAsync(string regionId, DateTime from, CancellationToken cancellationToken = default);
    }
}
