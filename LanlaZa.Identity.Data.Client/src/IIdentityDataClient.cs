/*
 * Groups the per-area client interfaces of the identity API behind one facade. A consumer holding
 * IIdentityDataClient reaches companies, employees, invitations, mails, roles, users, patients,
 * employments, join requests and authorization through its read-only properties.
 */
using LanlaZa.Identity.Data.Client.Authorization;
using LanlaZa.Identity.Data.Client.Companies;
using LanlaZa.Identity.Data.Client.Patients;
using LanlaZa.Identity.Data.Client.PendingEmployees;
using LanlaZa.Identity.Data.Client.Roles;
using LanlaZa.Identity.Data.Client.Users;

namespace LanlaZa.Identity.Data.Client
{
    public interface IIdentityDataClient
    {
        ICompaniesClient Companies { get; }
        IEmployeesClient Employees { get; }
        IInvitationsClient Invites { get; }
        IMailsClient Mails { get; }
        IRolesClient Roles { get; }
        IUsersClient Users { get; }
        IPatientsClient Patients { get; }
        IEmploymentsClient Employments { get; }
        IJoinRequestsClient JoinRequests { get; }
        IAuthorizationClient Authorization { get; }
    }
}
