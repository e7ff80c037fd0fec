namespace LanlaZa.Communicate.MetaDataService.Client.Internal;

using Newtonsoft.Json;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Communicate.MetaDataService.Dto.Create;

/// <summary>
/// Exposes one regional cases client both through the public interface and, as the concrete type,
/// to internal callers.
/// </summary>
internal class RegionalClient : IRegionalClient
{
    /// <summary>
    /// Returns the same instance as CasesInternal, so both views share one underlying client.
    /// </summary>
    public IRegionalCasesClient Cases => CasesInternal;

    public RegionalCasesClient CasesInternal { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="RegionalClient"/> class.
    /// </summary>
    public RegionalClient(RegionalCasesClient regionalMetadataCasesClient)
    {
        // The instance is kept as given and never replaced, so its lifetime belongs to whoever
        // created it.
        CasesInternal = regionalMetadataCasesClient;
    }
}
