namespace LanlaZa.Communicate.MetaDataService.Client.Internal;

/// <summary>
/// Builds the client used for one region, chosen by region id.
/// </summary>
internal interface IRegionalClientFactory
{
    /// <summary>
    /// Gets or creates a <see cref="RegionalClient"/> in the specified region.
    /// </summary>
    /// <returns> A <see cref="RegionalClient"/> that can be used to get and set data regarding the cases in the chosen region.</returns>
    RegionalClient Create(int regionId);
}
