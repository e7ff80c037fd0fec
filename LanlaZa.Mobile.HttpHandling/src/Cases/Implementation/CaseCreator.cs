/*
 * Builds a case from the patient's first and last name and opens every attachment path as a read
 * stream. It sends both through the case metadata client inside the handler base's Execute
 * wrapper, using the base's cancellation token. The streams are owned here and closed after the
 * call, whatever its outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using Attachment = LanlaZa.Communicate.MetaDataService.Dto.Create.Attachment;

namespace LanlaZa.Mobile.HttpHandling.Cases.Implementation
{
    /// <summary>
    /// Creates a smile-design patient case with the files the URIs point at as its attachments.
    /// The new case reaches the local cache with the next download.
    /// </summary>
    public sealed class CaseCreator : HandlerBase<ICaseMetadataClient>, ICaseCreator
    {
        public CaseCreator(ICaseMetadataClient caseMetadataClient)
            : base(caseMetadataClient)
        {
        }

        public async Task CreateSmileDesignCase(string firstName, string lastName, IReadOnlyList<Uri> attachments)
        {
            await Execute(async () =>
            {
                var order = new Communicate.MetaDataService.Dto.Create.Case
                {
                    PatientFirstName = firstName,
                    PatientLastName = lastName
                };
                // Each file name is the last path segment with ".jpg" appended regardless of
                // extension, so "/x/photo1" becomes "photo1.jpg" and "/x/a.png" becomes
                // "a.png.jpg"; ToArray opens all the files now, before the upload starts.
                var files = attachments.Select(uri => new Attachment
                {
                    FileName = Path.GetFileName(uri.LocalPath) + ".jpg",
                    Content = File.OpenRead(uri.LocalPath)
                }).ToArray();
                try
                {
                    await DataClient.CreateCaseAsync(order, files, CancellationTokenSource.Token);
                }
                finally
                {
                    foreach (var file in files)
                    {
                        file.Content.Dispose();
                    }
                }
            });
        }
    }
}
