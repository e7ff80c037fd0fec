/*
 * Asks the identity API to send recovery, activation or email-change mails for a user. Each method
 * appends an action segment and the user id to MailEndpoint, posts to that address with the bearer
 * token, and relies on GetAndVerifyResponseAsync for the outcome. Only the email-change request
 * carries a body.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Client.Extensions;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Users {
    internal class MailsClient : BaseIdentityClient, IMailsClient {
        public MailsClient(IdentityApiDiscovery identityApiDiscovery) : base(identityApiDiscovery) { }
        public MailsClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) : base(identityApiDiscovery, client) { }
        
        public async Task SendUserRecoveryMailAsync(string token, Guid id, CancellationToken cancellationToken = default) {
            // Plain string concatenation adds the Guid in hyphenated form to MailEndpoint as it
            // is, so an endpoint that ends with a slash produces a double slash in the path.
            var requestAddress = IdentityApiDiscovery.MailEndpoint + "/recover/" + id;
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, requestAddress);
            requestMessage.SetBearerToken(token);

            await GetAndVerifyResponseAsync(requestMessage, cancellationToken);
        }

        public async Task SendUserActivationMailAsync(string token, Guid id, CancellationToken cancellationToken = default) {
            var requestAddress = IdentityApiDiscovery.MailEndpoint + "/activate/" + id;
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, requestAddress);
            requestMessage.SetBearerToken(token);
            
            await GetAndVerifyResponseAsync(requestMessage, cancellationToken);
        }

        public async Task SendChangeEmailMailAsync(string token, Guid id, string newEmail, CancellationToken cancellationToken = default) {
            var requestAddress = IdentityApiDiscovery.MailEndpoint + "/changeEmail/" + id;
            // The anonymous object serializes as a JSON object with a single newEmail property.
            // The lower-case name comes from the variable, because default options leave property
            // names unchanged.
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, requestAddress) {
                Content = GetJsonContentFromObject(new { newEmail })
            };
            
            requestMessage.SetBearerToken(token);
            await GetAndVerifyResponseAsync(requestMessage, cancellationToken);
        }
    }
}
