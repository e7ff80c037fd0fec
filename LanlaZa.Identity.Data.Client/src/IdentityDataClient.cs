/*
 * Aggregates the per-area identity API clients behind one object, so callers reach companies,
 * employees, employments, join requests, invitations, mails, roles, users, patients and
 * authorization through its properties. Every constructor ends in the one that takes an
 * HttpClient. That constructor passes the same discovery data and the same HttpClient to the base
 * and to each sub-client, so all of them send through one client and build addresses from one set
 * of endpoints.
 */
using System.Net.Http;
using LanlaZa.Identity.Data.Client.Authorization;
using LanlaZa.Identity.Data.Client.Companies;
using LanlaZa.Identity.Data.Client.Patients;
using LanlaZa.Identity.Data.Client.PendingEmployees;
using LanlaZa.Identity.Data.Client.Roles;
using LanlaZa.Identity.Data.Client.Users;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client {
    public class IdentityDataClient : BaseIdentityClient, IIdentityDataClient {
        /// <summary>
        /// Wraps the given handler in a new HttpClient, letting the caller decide how requests are
        /// sent while all sub-clients still share that one client.
        /// </summary>
        public IdentityDataClient(IdentityApiDiscovery identityApiDiscovery, HttpMessageHandler httpMessageHandler) : this(identityApiDiscovery, new HttpClient(httpMessageHandler)) { }
        public IdentityDataClient(IdentityApiDiscovery identityApiDiscovery) : this(identityApiDiscovery, new HttpClient()) { }
        
        public IdentityDataClient(IdentityApiDiscovery identityApiDiscovery, HttpClient client) : base(identityApiDiscovery, client) {
            JoinRequests = new JoinRequestsClient(identityApiDiscovery, client);
            Companies = new CompaniesClient(identityApiDiscovery, client);
            Employees = new EmployeesClient(identityApiDiscovery, client);
            Employments = new EmploymentsClient(identityApiDiscovery, client);
            Invites = new InvitationsClient(identityApiDiscovery, client);
            Mails = new MailsClient(identityApiDiscovery, client);
            Roles = new RolesClient(identityApiDiscovery, client);
            Users = new UsersClient(identityApiDiscovery, client);
            Patients = new PatientsClient(identityApiDiscovery, client);
            Authorization = new AuthorizationClient(identityApiDiscovery, client);
        }
        
        public ICompaniesClient Companies { get; }
        public IEmployeesClient Employees { get; }
        public IEmploymentsClient Employments { get; }
        public IJoinRequestsClient JoinRequests { get; }
        public IInvitationsClient Invites { get; }
        public IMailsClient Mails { get; }
        public IRolesClient Roles { get; }
        public IUsersClient Users { get; }
        public IPatientsClient Patients { get; }
        public IAuthorizationClient Authorization { get; }
    }
}
