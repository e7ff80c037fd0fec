/*
 * Endpoint addresses for the identity API, each held as a plain string. They cover import, mail,
 * users, patients, roles, companies, groups and authorization.
 */
namespace LanlaZa.Identity.Data.Dto
{
    public class IdentityApiDiscovery
    {
        public string ImportUserEndpoint { get; set; }
        public string MailEndpoint { get; set; }
        public string UsersEndpoint { get; set; }
        public string PatientsEndpoint { get; set; }
        public string RolesEndpoint { get; set; }
        public string CompaniesEndpoint { get; set; }
        public string GroupsEndpoint { get; set; }
        public string AuthorizationEndpoint { get; set; }
    }
}
