/*
 * Declares a cancellable, disposable creation of a case from a first name, a last name and
 * attachment URIs, with progress and cancellation flags.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanlaZa.Mobile.HttpHandling.Cases
{
    public interface ICaseCreator : IDisposable
    {
        bool InProgress { get; }
        bool IsCancelled { get; }
        Task CreateSmileDesignCase(string firstName, string lastName, IReadOnlyList<Uri> attachments);
        void Cancel();
    }
}
