/*
 * Declares an asynchronous contract for sending mails tied to a user given by Guid: recovery,
 * activation and change of email, the last also carrying the new address, each call taking the
 * token string first.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Users
{
    public interface IMailsClient
    {
        Task SendUserRecoveryMailAsync(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        Task SendUserActivationMailAsync(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));
        Task SendChangeEmailMailAsync(string token, Guid id, string newEmail, CancellationToken cancellationToken = default(CancellationToken));
    }
}
