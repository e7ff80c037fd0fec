/*
 * Declares a disposable client that reports whether any agreement for a company id is accepted.
 */
using System;
using System.Threading.Tasks;

namespace LanlaZa.Mobile.HttpHandling.Consents
{
    public interface IConsentsDataClient : IDisposable
    {
        Task<bool> IsAnyOfAgreementsAccepted(string companyId);
    }
}
