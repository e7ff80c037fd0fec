/*
 * Exposes a region's case operations through one Cases property.
 */
namespace LanlaZa.Communicate.MetaDataService.Client;

public interface IRegionalClient
{
    IRegionalCasesClient Cases { get; }
}
