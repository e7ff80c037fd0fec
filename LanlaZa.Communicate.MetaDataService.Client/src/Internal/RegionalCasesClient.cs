/*
 * A typed HTTP client for a regional case service: it reads, lists, searches, creates, updates and
 * deletes cases, and fetches their attachments, images, permissions, increments and comment text.
 * Every call runs the same pipeline. It awaits the base address from the injected URL provider,
 * builds the path and query, and adds the bearer token and client-software headers. Write calls
 * then put the JSON model and any file streams into one multipart body. Finally it sends the
 * request and either deserializes the body or turns a failed status into a typed exception. Only
 * the HttpClient, the header utility, the URL provider and the serializer settings are shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanlaZa.Communicate.MetaDataService.Client.Exceptions;
using LanlaZa.Communicate.MetaDataService.Client.Internal.ClientInformation;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Communicate.MetaDataService.Dto.Create;
using Attachment = LanlaZa.Communicate.MetaDataService.Dto.Create.Attachment;

namespace LanlaZa.Communicate.MetaDataService.Client.Internal
{
    /// <summary>
    /// Every request carries its token on the request message rather than in the client's default
    /// headers, so concurrent calls made with different tokens through one shared HttpClient do not
    /// overwrite each other.
    /// </summary>
    internal class RegionalCasesClient : IRegionalCasesClient
    {
        /// <summary>
        /// Shared transport for every call; this class never disposes it, so its lifetime belongs
        /// to whoever created it.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Adds the client-software headers to each outgoing request, after the Authorization
        /// header is set.
        /// </summary>
        private readonly IHeaderUtility _clientSoftwareHeaderUtility;
        /// <summary>
        /// Resolves the regional base address on every call instead of once, so each request uses
        /// whatever the provider returns at that moment. It receives the caller's token, so a
        /// cancelled call can stop before any request is built.
        /// </summary>
        private readonly Func<CancellationToken, Task<string>> _regionalServiceUrlProvider;
        /// <summary>
        /// Used only when outgoing models are serialized; responses are read with Newtonsoft's
        /// default settings instead.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings;

        public RegionalCasesClient(HttpClient httpClient, IHeaderUtility clientSoftwareHeaderUtility, Func<CancellationToken, Task<string>> regionalServiceUrlProvider)
        {
            _httpClient = httpClient;
            _clientSoftwareHeaderUtility = clientSoftwareHeaderUtility;
            _regionalServiceUrlProvider = regionalServiceUrlProvider;

            // Dates are converted to UTC before they are written, and null properties are left out
            // of the JSON instead of being sent as null.
            _jsonSerializerSettings = new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc, NullValueHandling = NullValueHandling.Ignore };
        }

        /// <summary>
        /// Posts a comment by sending only a comment inside an update model to the case URL, with
        /// no treatment-group query. The optional attachments travel as file parts beside the
        /// model.
        /// </summary>
        public async Task AddCommentAsync(string accessToken, Guid caseId, CommentModel comment, CancellationToken cancellationToken, params Attachment[] attachments)
        {
            var updateCaseModel = new UpdateCaseModel { Comment = comment };
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}");
            var requestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), url);
            // Turns the params array into the stream and file-name pairs that AddFiles reads; with
            // no attachments the loop in AddFiles simply does nothing.
            var files = attachments.ToKeyValuePairs();
            AddRequestHeaders(requestMessage, accessToken);
            // AddModel must run before AddFiles: it creates the multipart content that AddFiles
            // casts and appends to. Reversing the calls would leave Content null and fail as soon
            // as there is at least one file.
            AddModel(requestMessage, updateCaseModel);
            AddFiles(requestMessage, files);
            await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
        }

        /// <summary>
        /// The service answers with a JSON boolean, which GetResponse turns into the result.
        /// </summary>
        public async Task<bool> CaseExistsAsync(string accessToken, Guid caseId, CancellationToken cancellationToken)
        {
            // A Guid is formatted in its default hyphenated form, so the path looks like
            // cases/xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx/exists.
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}/exists");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<bool>(response);
        }

        public async Task<Dto.Case> GetCaseAsync(string accessToken, Guid caseId, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<Dto.Case>(response);
        }

        /// <summary>
        /// Same shape as GetCaseAsync, but against the restricted sub-resource, whose body is read
        /// as a RestrictedCase.
        /// </summary>
        public async Task<RestrictedCase> GetRestrictedCaseAsync(string accessToken, Guid caseId, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}/restricted");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<RestrictedCase>(response);
        }

        /// <summary>
        /// Returns the response body as a stream instead of deserializing it; the caller reads the
        /// attachment bytes from it.
        /// </summary>
        public async Task<Stream> GetAttachmentAsync(string accessToken, Guid caseId, Guid attachmentId, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}/attachments/{attachmentId}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetStreamResponse(response);
        }
        
        /// <summary>
        /// Like GetAttachmentAsync, but targets the low-resolution rendition under the images path.
        /// </summary>
        public async Task<Stream> GetLowResImageAsync(string accessToken, Guid caseId, Guid imageId, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}/images/{imageId}/lowres");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetStreamResponse(response);
        }

        /// <summary>
        /// Thin wrapper that always sends a treatment group id; the query is assembled in GetCases.
        /// </summary>
        public async Task<CaseList> GetCasesAsync(string accessToken, Guid treatmentGroupId, int page = 0, DateTime? from = null, DateTime? to = null, Guid? actorId = null, CancellationToken cancellationToken = new CancellationToken())
        {
            return await GetCases(accessToken, treatmentGroupId, page, from, to, actorId, cancellationToken);
        }

        /// <summary>
        /// Passes a null treatment group, so GetCases leaves that parameter out of the query
        /// entirely.
        /// </summary>
        public async Task<CaseList> GetPatientCasesAsync(string accessToken, int page = 0, DateTime? from = null, DateTime? to = null, Guid? actorId = null, CancellationToken cancellationToken = new CancellationToken())
        {
            return await GetCases(accessToken, null, page, from, to, actorId, cancellationToken);
        }

        /// <summary>
        /// Without a treatment group the query string is empty; the overload below adds
        /// treatmentGroupId.
        /// </summary>
        public async Task<Permissions> GetPermissionsAsync(string accessToken, Guid caseId, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}/permissions");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<Permissions>(response);
        }

        public async Task<Permissions> GetPermissionsAsync(string accessToken, Guid caseId, Guid treatmentGroupId, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}/permissions?treatmentGroupId={treatmentGroupId}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<Permissions>(response);
        }

        public async Task DeleteCaseAsync(string accessToken, Guid caseId, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, url);
            AddRequestHeaders(requestMessage, accessToken);
            await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
        }

        /// <summary>
        /// The s format specifier writes yyyy-MM-ddTHH:mm:ss without any offset, so fractional
        /// seconds and time-zone information never reach the server. Here only the lower bound is
        /// sent.
        /// </summary>
        public async Task<IEnumerable<UpdatedCase>> GetUpdatedCasesAsync(string accessToken, Guid treatmentGroupId, DateTime from, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/updatedcases?treatmentGroupId={treatmentGroupId}&from={from:s}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<IEnumerable<UpdatedCase>>(response);
        }

        /// <summary>
        /// Adds a to bound in the same s format, so the server receives both ends of the range.
        /// </summary>
        public async Task<IEnumerable<UpdatedCase>> GetUpdatedCasesAsync(string accessToken, Guid treatmentGroupId, DateTime from, DateTime to, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/updatedcases?treatmentGroupId={treatmentGroupId}&from={from:s}&to={to:s}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<IEnumerable<UpdatedCase>>(response);
        }

        /// <summary>
        /// Fetches one increment of a case by its id and reads it as a CaseIncrement.
        /// </summary>
        public async Task<CaseIncrement> GetCaseIncrementAsync(string accessToken, Guid caseId, Guid incrementId, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}/increments/{incrementId}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<CaseIncrement>(response);
        }
        
        /// <summary>
        /// Unlike AddCommentAsync, this sends the whole caller-supplied update model and adds the
        /// treatment group to the query. The multipart body is built in the same order: model
        /// first, then files.
        /// </summary>
        public async Task UpdateCase(string accessToken, Guid caseId, Guid treatmentGroupId, UpdateCaseModel updateCaseModel, CancellationToken cancellationToken = new CancellationToken(), params Attachment[] attachments)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}?treatmentGroupId={treatmentGroupId}");
            var requestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), url);
            var files = attachments.ToKeyValuePairs();
            AddRequestHeaders(requestMessage, accessToken);
            AddModel(requestMessage, updateCaseModel);
            AddFiles(requestMessage, files);
            await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
        }

        /// <summary>
        /// The body is deserialized as a string, so the service has to return a JSON string
        /// literal; raw unquoted text would not parse.
        /// </summary>
        public async Task<string> GetCommentFullText(string accessToken, Guid caseId, Guid commentId, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/{caseId}/comments/{commentId}/text");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<string>(response);
        }

        public async Task<CaseList> SearchCasesAsync(string accessToken, string searchTerm, int page, CancellationToken cancellationToken)
        {
            // The search term is percent-encoded, so spaces and ampersands cannot break the query.
            // A null term becomes an empty string, and the request still carries searchString with
            // no value.
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/cases/search?page={page}&searchString={Uri.EscapeDataString(searchTerm ?? string.Empty)}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<CaseList>(response);
        }

        /// <summary>
        /// Internal entry point that takes files already converted to stream and name pairs. It
        /// posts to the v2 cases route and reads the created case from the response.
        /// </summary>
        internal async Task<CreatedCase> CreateCaseAsync(string accessToken, Dto.Create.Case model, Guid treatmentGroupId, string caseType, List<KeyValuePair<Stream, string>> files, CancellationToken cancellationToken)
        {
            var url = new Uri($"{await _regionalServiceUrlProvider(cancellationToken)}/v2/cases?treatmentGroupId={treatmentGroupId}&caseType={caseType}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, url);

            AddRequestHeaders(requestMessage, accessToken);
            AddModel(requestMessage, model);
            AddFiles(requestMessage, files);

            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<CreatedCase>(response);
        }
        
        /// <summary>
        /// Both steps write to the request message, never to the shared HttpClient.
        /// </summary>
        private void AddRequestHeaders(HttpRequestMessage requestMessage, string accessToken)
        {
            requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            _clientSoftwareHeaderUtility.AddHeaders(requestMessage);
        }

        /// <summary>
        /// Returns only successful responses. Any non-success status goes to ThrowCorrectException,
        /// and every path there throws, so the return line is never reached on failure.
        /// </summary>
        private async Task<HttpResponseMessage> SendAndVerifyResponseAsync(HttpRequestMessage requestMessage, CancellationToken cancellationToken)
        {
            var responseMessage = await _httpClient.SendAsync(requestMessage, cancellationToken);

            if (!responseMessage.IsSuccessStatusCode)
            {
                await ThrowCorrectException(responseMessage);
            }

            return responseMessage;
        }

        /// <summary>
        /// Deserializes with Newtonsoft's defaults, not the settings field. An empty body makes
        /// DeserializeObject return the default of T, for example false for bool or null for a
        /// class.
        /// </summary>
        private async Task<T> GetResponse<T>(HttpResponseMessage httpResponse)
        {
            return JsonConvert.DeserializeObject<T>(await httpResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Hands the content stream straight to the caller, who takes responsibility for reading
        /// and closing it.
        /// </summary>
        private async Task<Stream> GetStreamResponse(HttpResponseMessage httpResponse)
        {
            return await httpResponse.Content.ReadAsStreamAsync();
        }

        /// <summary>
        /// Each pair becomes one part whose key is the stream and whose value is the file name. For
        /// example, two attachments produce two parts, both named file, each with its own file
        /// name.
        /// </summary>
        private static void AddFiles(HttpRequestMessage message, List<KeyValuePair<Stream, string>> files)
        {
            foreach (var file in files)
            {
                // The part name includes literal quote characters, so the Content-Disposition
                // header carries name="file".
                var content = CreateStreamContent(file.Key);
                ((MultipartFormDataContent)message.Content).Add(content, "\"file\"", file.Value);
            }
        }

        /// <summary>
        /// Every file part is labelled application/octet-stream, whatever the real file type is.
        /// </summary>
        private static StreamContent CreateStreamContent(Stream file)
        {
            var content = new StreamContent(file)
            {
                Headers = { { "Content-Type", "application/octet-stream" } }
            };

            return content;
        }

        /// <summary>
        /// Always replaces message.Content with a new multipart body, even when the model is null,
        /// so AddFiles can still cast and append to it. Calling this twice would discard anything
        /// added before.
        /// </summary>
        private void AddModel(HttpRequestMessage message, object postObject)
        {
            message.Content = new MultipartFormDataContent();

            if (postObject == null)
            {
                return;
            }

            // The model becomes a JSON part named model, with its name quoted the same way as the
            // file parts.
            var modelContent = JsonSerialize(postObject);
            ((MultipartFormDataContent)message.Content).Add(modelContent, "\"model\"");
        }

        /// <summary>
        /// Serializes using the UTC and ignore-null settings and sends the result as UTF-8
        /// application/json.
        /// </summary>
        private StringContent JsonSerialize(object postObject)
        {
            return new StringContent(JsonConvert.SerializeObject(postObject, _jsonSerializerSettings), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Status codes are checked before the body is read. A 500 becomes ServerException, and a
        /// 502 or 504 becomes GatewayException, without any attempt to parse error JSON.
        /// </summary>
        private static async Task ThrowCorrectException(HttpResponseMessage responseMessage)
        {
            if (responseMessage.StatusCode == HttpStatusCode.InternalServerError)
            {
                throw new ServerException(responseMessage.ToHttpRequestException());
            }

            if (responseMessage.StatusCode == HttpStatusCode.GatewayTimeout || responseMessage.StatusCode == HttpStatusCode.BadGateway)
            {
                throw new GatewayException(responseMessage.ToHttpRequestException());
            }

            // Every other failure status is expected to carry an ErrorResponse JSON body. If the
            // body is not valid JSON, Newtonsoft throws its own reader exception here instead of
            // one of the mapped exceptions.
            var jsonContent = await responseMessage.Content.ReadAsStringAsync();
            var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(jsonContent);

            // An empty body deserializes to null. The exception message is then built from the
            // status alone, for example 404 Not Found.
            if (errorResponse == null)
            {
                throw new UnknownErrorException($"{(int)responseMessage.StatusCode} {responseMessage.ReasonPhrase}");
            }

            // Maps each server error code to its own exception type and passes along the server's
            // message. Two names differ from their codes: ClientValidationFailed maps to
            // ClientAuthorizationException, and ValidationFailed maps to AuthorizationException.
            switch (errorResponse.ErrorCode)
            {
                case ErrorCode.CaseNotFound:
                    throw new CaseNotFoundException(errorResponse.Message);

                case ErrorCode.CaseAuthorizationFailed:
                    throw new CaseAuthorizationException(errorResponse.Message);

                case ErrorCode.CaseOutOfOrderCommand:
                    throw new UpdateOutOfOrderException(errorResponse.Message);

                case ErrorCode.AuthenticationFailed:
                    throw new AuthenticationException(errorResponse.Message);

                case ErrorCode.AttachmentNotFound:
                    throw new AttachmentNotFoundException(errorResponse.Message);

                case ErrorCode.InvalidFileHash:
                    throw new InvalidFileHashException(errorResponse.Message);

                case ErrorCode.InvalidImage:
                    throw new InvalidImageException(errorResponse.Message);

                case ErrorCode.DcmAuthorizationFailed:
                    throw new DcmAuthorizationException(errorResponse.Message);

                case ErrorCode.AttachmentAuthorizationFailed:
                    throw new AttachmentAuthorizationException(errorResponse.Message);

                case ErrorCode.StlAuthorizationFailed:
                    throw new StlAuthorizationException(errorResponse.Message);

                case ErrorCode.DongleblockedExceptionErrorcode:
                    throw new DongleIsBlockedException(errorResponse.Message);

                case ErrorCode.InputValidationFailed:
                    throw new ValidationException(errorResponse.Message);

                case ErrorCode.ClientValidationFailed:
                    throw new ClientAuthorizationException(errorResponse.Message);

                case ErrorCode.ValidationFailed:
                    throw new AuthorizationException(errorResponse.Message);
                
                case ErrorCode.CommentNotFound:
                    throw new CommentNotFoundException(errorResponse.Message);

                case ErrorCode.InvalidCaseCommandType:
                    throw new InvalidCaseCommandTypeException(errorResponse.Message);

                case ErrorCode.DuplicateComment:
                    throw new DuplicateCommentException(errorResponse.Message);
                
                case ErrorCode.CorruptedAttachment:
                    throw new CorruptedAttachmentException(errorResponse.Message);

                case ErrorCode.InvalidCase:
                    throw new InvalidCaseException(errorResponse.Message);
                
                case ErrorCode.InvalidCaseBridgeType:
                    throw new InvalidCaseBridgeTypeException(errorResponse.Message);
                
                case ErrorCode.AttachmentDownloadFailed:
                    throw new AttachmentDownloadException(errorResponse.Message);
                
                case ErrorCode.AttachmentUploadFailed:
                    throw new AttachmentUploadException(errorResponse.Message);
                
                case ErrorCode.AttachmentDeleteFailed:
                    throw new AttachmentDeleteException(errorResponse.Message);

                case ErrorCode.PrintableOrderFormImageNotFound:
                    throw new PrintableOrderFormImageNotFoundException(errorResponse.Message);

                case ErrorCode.CompanyNotFoundException:
                    throw new CompanyNotFoundException(errorResponse.Message);
                
                case ErrorCode.UserNotFoundException:
                    throw new UserNotFoundException(errorResponse.Message);

                case ErrorCode.DcmFileFormatInvalid:
                    throw new DcmFileFormatException(errorResponse.Message);
                
                case ErrorCode.InvalidCaseVersion:
                    throw new InvalidCaseVersionException(errorResponse.Message);

                case ErrorCode.FileHeadersNotProvided:
                    throw new FileHeadersNotProvidedException(errorResponse.Message);

                case ErrorCode.StateNotSupported:
                    throw new UnsupportedStateException(errorResponse.Message);

                case ErrorCode.InvalidScanFileType:
                    throw new InvalidScanFileTypeException(errorResponse.Message);

                case ErrorCode.InvalidTypeIdTypeClass:
                    throw new InvalidTypeIdTypeClassException(errorResponse.Message);

                case ErrorCode.NoRoleForActor:
                    throw new NoRoleForActorException(errorResponse.Message);

                case ErrorCode.InvalidRole:
                    throw new InvalidRoleException(errorResponse.Message);

                case ErrorCode.InvalidFileEncryption:
                    throw new InvalidFileEncryptionException(errorResponse.Message);

                // Any code not listed here, including one added on the server later, falls back to
                // UnknownErrorException with the server's message.
                default:
                    throw new UnknownErrorException(errorResponse.Message);
            }
        }

        /// <summary>
        /// Builds the query step by step: page is always present, and each optional filter is
        /// appended only when it has a value. For example, page 2 with only an actor id gives
        /// cases?page=2&amp;actorId=&lt;guid&gt;.
        /// </summary>
        private async Task<CaseList> GetCases(string accessToken, Guid? treatmentGroupId = null, int page = 0, DateTime? from = null, DateTime? to = null, Guid? actorId = null, CancellationToken cancellationToken = new CancellationToken())
        {
            var url = $"{await _regionalServiceUrlProvider(cancellationToken)}/cases?page={page}";

            if (treatmentGroupId.HasValue)
            {
                url += $"&treatmentGroupId={treatmentGroupId}";
            }

            if (from.HasValue)
            {
                // A DateTime? holding a value is boxed as a DateTime, so the s format still
                // applies inside the interpolation.
                url += $"&from={from:s}";
            }

            if (to.HasValue)
            {
                url += $"&to={to:s}";
            }

            if (actorId.HasValue)
            {
                url += $"&actorId={actorId}";
            }

            // Here the URL is passed as a string rather than a Uri; HttpRequestMessage parses it
            // as an absolute address.
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            AddRequestHeaders(requestMessage, accessToken);
            var response = await SendAndVerifyResponseAsync(requestMessage, cancellationToken);
            return await GetResponse<CaseList>(response);
        }
    }
}
