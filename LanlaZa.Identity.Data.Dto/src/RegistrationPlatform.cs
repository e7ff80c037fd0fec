/*
 * Read-only registration platform settings: an ID, whether to show the company creation flow, and
 * a landing page. All three are set only by the constructor.
 */
using System;

namespace LanlaZa.Identity.Data.Dto
{
    public class RegistrationPlatform
    {
        public RegistrationPlatform(string id, bool showCompanyCreationFlow, Uri landingPage)
        {
            Id = id;
            ShowCompanyCreationFlow = showCompanyCreationFlow;
            LandingPage = landingPage;
        }

        public string Id { get; }
        public bool ShowCompanyCreationFlow { get; }
        public Uri LandingPage { get; }
    }
}
