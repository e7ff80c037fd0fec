namespace LanlaZa.Communicate.MetaDataService.Client;

using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Client.Internal;
using LanlaZa.Communicate.MetaDataService.Client.Internal.ClientInformation;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Communicate.MetaDataService.Dto.Create;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;
using Case = LanlaZa.Communicate.MetaDataService.Dto.Create.Case;
using Attachment = LanlaZa.Communicate.MetaDataService.Dto.Create.Attachment;

/// <summary>
/// Defines a way to access the resources exposed by the Communicate Metadata Web API.
/// </summary>
public interface IMetadataClient
{
    /// <summary>
    /// Gets or creates a <see cref="IRegionalClient"/> in the specified region.
    /// </summary>
    /// <returns> A <see cref="IRegionalClient"/> that can be used to get and set data regarding the cases in the chosen region.</returns>
    IRegionalClient GetRegionalClient(int regionId);

    /// <summary>
    /// Creates a new case using provided arguments.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="companyCountryCode">The country code company</param>
    /// <param name="treatmentGroupId">The treatment Group Id</param>
    /// <param name="caseType">The case type</param>
    /// <param name="model">The case model representing the type of the case.</param>
    /// <param name="files">The files attached to the case.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    Task<RegionalResult<CreatedCase>> CreateCaseAsync(
        string accessToken,
        string companyCountryCode,
        Case model,
        System.Guid treatmentGroupId,
        string caseType,
        List<KeyValuePair<Stream, string>> files,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Creates a new case using provided arguments.
    /// </summary>
    /// <param name="accessToken">The acccess token.</param>
    /// <param name="companyCountryCode">The country code company</param>
    /// <param name="treatmentGroupId">The treatment Group Id</param>
    /// <param name="caseType">The case type</param>
    /// <param name="model">The case model representing the type of the case.</param>
    /// <param name="attachments">The attached files.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    Task<RegionalResult<CreatedCase>> CreateCaseAsync(
        string accessToken,
        string companyCountryCode,
        Case model,
        System.Guid treatmentGroupId,
        string caseType,
        CancellationToken cancellationToken = default,
        params Attachment[] attachments);
}
