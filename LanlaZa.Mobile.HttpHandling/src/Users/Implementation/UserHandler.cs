/*
 * Assembles the app's user profile from the access token and the identity, treatment group and
 * connection services. GetUserAsync reads the subject, region and company claims, then loads and
 * maps the user record. For a token with a company claim it also adds the company's name, country
 * and logo, its treatment groups, and each group's connections with their logos. The type comes
 * first from the user's own roles and falls back to the company's roles only while it is still
 * Undefined. The group and connection helpers each await the token delegate afresh, so one
 * GetUserAsync call fetches the token several times.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using IdentityModel.Client;
using LanlaZa.Communicate.Connections.Client;
using LanlaZa.Identity.TreatmentGroups.Client;
using LanlaZa.Identity.TreatmentGroups.Client.Exceptions;
using LanlaZa.Identity.TreatmentGroups.Dto;
using LanlaZa.Mobile.DataStructures.User;
using LanlaZa.Mobile.HttpHandling.Users.Clients;
using LanlaZa.Mobile.HttpHandling.Users.Dto;
using User = LanlaZa.Identity.Data.Dto.User;

namespace LanlaZa.Mobile.HttpHandling.Users.Implementation
{
    public class UserHandler : HandlerBase<UserDataClient>, IUserService
    {
        /// <summary>
        /// These claim types are read from the token. A missing claim yields null in GetUserAsync,
        /// but GetTreatmentGroupsAsync uses First and throws when the sub claim is absent.
        /// </summary>
        private const string UserIdClaim = "sub";
        private const string RegionIdClaim = "regionId";
        private const string CompanyIdClaim = "companyId";
        /// <summary>
        /// SetRoleIfNeed matches these role names case-insensitively, so "clinic" and "CLINIC" both
        /// count.
        /// </summary>
        public const string UserRoleClinic = "Clinic";
        public const string UserRoleLab = "Lab";
        public const string UserRolePatient = "Patient";
        private readonly LazyDataClient<Identity.Data.Client.IIdentityDataClient> _identityDataClient;
        private readonly LazyDataClient<ITreatmentGroupsClient> _treatmentGroupsDataClient;
        private readonly LazyDataClient<IConnectionServiceClient> _connectionDataClient;
        private readonly Func<Task<string>> _getUserToken;
        private readonly JwtSecurityTokenHandler _jwtTokenHandler;
        private readonly string _sessionId;

        public UserHandler(UserDataClient dataClient,
            LazyDataClient<Identity.Data.Client.IIdentityDataClient> identityDataClient,
            LazyDataClient<ITreatmentGroupsClient> treatmentGroupsDataClient,
            LazyDataClient<IConnectionServiceClient> connectionDataClient,
           Func<Task<string>> getUserToken)
           : base(dataClient)
        {
            _identityDataClient = identityDataClient;
            _treatmentGroupsDataClient = treatmentGroupsDataClient;
            _connectionDataClient = connectionDataClient;
            _jwtTokenHandler = new JwtSecurityTokenHandler();
            // One id is made per handler instance and stamped on every user it maps. Removing the
            // hyphens from the "d" form leaves 32 hex digits, e.g.
            // 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes 3f2504e04f8911d39a0c0305e82c3301.
            _sessionId = Guid.NewGuid().ToString("d").Replace("-", "");
            _getUserToken = getUserToken;
        }

        public async Task<DataStructures.User.User> GetUserAsync()
        {
            return await Execute(async () =>
            {
                var token = await _getUserToken();
                // ReadJwtToken only parses the compact token into claims and throws if the string
                // is not a well-formed JWT.
                var jwtToken = _jwtTokenHandler.ReadJwtToken(token);
                var accountId = jwtToken.Claims.FirstOrDefault(claim => claim.Type == UserIdClaim)?.Value;
                var regionId = jwtToken.Claims.FirstOrDefault(claim => claim.Type == RegionIdClaim)?.Value;
                var companyId = jwtToken.Claims.FirstOrDefault(claim => claim.Type == CompanyIdClaim)?.Value;

                var identityDataClient = await _identityDataClient.Client;
                var userDto = await identityDataClient.Users.GetAsync(token, accountId);
                var user = MapDtoUser(userDto, regionId);

                // Only a token with a companyId claim triggers the company, group and connection
                // lookups. Otherwise the user is returned with those fields unset.
                if (companyId != null)
                {
                    var companyDto = await identityDataClient.Companies.GetAsync(token, companyId);

                    user.CompanyID = companyId;
                    user.CompanyName = companyDto.Name;
                    user.CompanyCountry = companyDto.Address.Country;
                    var logo = await GetCompanyLogoAsync(companyId);
                    user.CompanyLogo = logo;

                    // This runs after MapDtoUser, so company roles apply only when the user's own
                    // roles set no type. E.g. no personal roles and company roles Clinic and Lab
                    // give ClinicAndLab.
                    SetRoleIfNeed(ref user, companyDto.Roles);
                    // Groups are loaded once and reused for the connections. TreatmentGroupId is
                    // simply the first id in the order the service returned.
                    var groups = await GetTreatmentGroupsAsync();
                    var connections = await GetTreatmentGroupConnectionsAsync(groups);
                    user.Connections = connections;
                    user.TreatmentGroupId = groups.FirstOrDefault();
                }

                return user;
            });
        }

        public async Task<byte[]> GetLogoAsync(DataStructures.User.User user)
        {
            // Non-company users get null without any service call. Company users also get null
            // when the company has no logo.
            if (!user.IsCompany)
            {
                return null;
            }
            return await Execute(() => GetCompanyLogoAsync(user.CompanyID));
        }

        public async Task<IList<DataStructures.User.Connection>> GetConnectionsAsync(DataStructures.User.User user)
        {
            // Returns an empty list, not null, for non-company users, so callers can enumerate the
            // result directly.
            if (!user.IsCompany)
            {
                return new List<DataStructures.User.Connection>();
            }

            return await Execute(async () =>
            {
                var groups = await GetTreatmentGroupsAsync();

                return await GetTreatmentGroupConnectionsAsync(groups);
            });
        }

        /// <summary>
        /// Only the identity service's NotFoundException is swallowed and turned into a null logo.
        /// Any other failure propagates to the caller.
        /// </summary>
        private async Task<byte[]> GetCompanyLogoAsync(string companyId)
        {
            byte[] logo = null;
            var client = await _identityDataClient.Client;
            try
            {
                var logoResult = await client.Companies.GetLogoAsync(companyId);
                logo = logoResult.Content;
            }
            catch (Identity.Data.Dto.NotFoundException)
            {
            }

            return logo;
        }

        private async Task<IReadOnlyList<Guid>> GetTreatmentGroupsAsync()
        {
            var token = await _getUserToken();
            // First throws InvalidOperationException without a sub claim, and new Guid throws
            // FormatException when the subject is not a GUID.
            var accountId = _jwtTokenHandler.ReadJwtToken(token).Claims
                .First(claim => claim.Type == UserIdClaim)
                .Value;

            var client = await _treatmentGroupsDataClient.Client;
            var result = await client.GetForCurrentCompanyByUserId(token, new Guid(accountId), 1, 100);

            return result.Items.Select(tg => tg.Id).ToList();
        }

        /// <summary>
        /// Partners reached through several groups appear once per group, each with its own logo
        /// request.
        /// </summary>
        private async Task<IList<DataStructures.User.Connection>> GetTreatmentGroupConnectionsAsync(IReadOnlyList<Guid> treatmentGroupIds)
        {
            var connections = new List<DataStructures.User.Connection>();
            // The token and client are fetched once and shared by every request in the loops
            // below.
            var token = await _getUserToken();
            var client = await _connectionDataClient.Client;
            // Requests run one after another. A group with N connections costs one connection
            // request plus N logo requests, e.g. 2 groups with 3 connections each make 8 calls.
            foreach (var treatmentGroupId in treatmentGroupIds)
            {
                var connectionsResult = await client.Connections.GetConnectionsAsync(token, treatmentGroupId, 1, 100);
                // The recipient id string serves both as the connection's Id and as the key for
                // its logo lookup.
                foreach (var connectionId in connectionsResult.Items.Select(i => i.Recipient.ToString()))
                {
                    var logo = await GetTreatmentGroupLogoAsync(connectionId);
                    connections.Add(new DataStructures.User.Connection { Id = connectionId, Logo = logo });
                }
            }

            return connections;
        }

        /// <summary>
        /// This catches the treatment groups client's NotFoundException, not the identity one
        /// caught in GetCompanyLogoAsync. A missing logo becomes null, and other errors propagate.
        /// </summary>
        private async Task<byte[]> GetTreatmentGroupLogoAsync(string groupId)
        {
            byte[] logo = null;
            var client = await _treatmentGroupsDataClient.Client;
            try
            {
                var logoResult = await client.GetLogo(groupId);
                logo = logoResult.Content;
            }
            catch (NotFoundException)
            {
            }

            return logo;
        }

        private DataStructures.User.User MapDtoUser(User userDto, string regionId)
        {
            // The username is the email, and IdentityRegionId comes from the token's regionId
            // claim rather than from the user record.
            var user = new DataStructures.User.User
            {
                SessionId = _sessionId,
                AccountID = userDto.Id.ToString(),
                Firstname = userDto.FirstName,
                Lastname = userDto.LastName,
                Username = userDto.Email,
                IdentityRegionId = regionId,
            };

            SetRoleIfNeed(ref user, userDto.Roles);

            return user;
        }

        /// <summary>
        /// The order of the tests decides the type. Patient beats all, and the Clinic-and-Lab pair
        /// is checked before either role alone. E.g. roles lab and CLINIC give ClinicAndLab, while
        /// patient plus clinic gives Patient. No matching role, or an empty list, leaves the type
        /// unchanged, and a type that is already set is never overwritten.
        /// </summary>
        private void SetRoleIfNeed(ref DataStructures.User.User user, List<Identity.Data.Dto.AssignedRole> roles)
        {
            if (user.UserType != UserType.Undefined)
            {
                return;
            }

            if (roles.Any())
            {
                if (roles.Any(role => role.Name.Equals(UserRolePatient, StringComparison.OrdinalIgnoreCase)))
                {
                    user.UserType = UserType.Patient;
                }
                else if (roles.Exists(role => role.Name.Equals(UserRoleClinic, StringComparison.OrdinalIgnoreCase)) &&
                         roles.Exists(role => role.Name.Equals(UserRoleLab, StringComparison.OrdinalIgnoreCase)))
                {
                    user.UserType = UserType.ClinicAndLab;
                }
                else if (roles.Exists(role => role.Name.Equals(UserRoleClinic, StringComparison.OrdinalIgnoreCase)))
                {
                    user.UserType = UserType.Clinic;
                }
                else if (roles.Exists(role => role.Name.Equals(UserRoleLab, StringComparison.OrdinalIgnoreCase)))
                {
                    user.UserType = UserType.Lab;
                }
            }
        }

        /// <summary>
        /// new Guid throws FormatException unless RegionId is GUID text. ServiceType is not carried
        /// into the result.
        /// </summary>
        private DataStructures.User.DataService MapDtoDataService(Dto.DataService dataServiceDto)
        {
            return new DataStructures.User.DataService
            {
                RegionId = new Guid(dataServiceDto.RegionId),
                IdentityRegionId = dataServiceDto.IdentityRegionId,
                Uri = dataServiceDto.Uri
            };
        }
    }
}
