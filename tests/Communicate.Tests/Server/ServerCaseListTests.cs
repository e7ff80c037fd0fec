/*
 * Starts a server from a seed file holding one client, one region, one user, a treatment group
 * containing that user, and two cases: one in that group and one in a freshly generated group.
 * InitializeAsync writes the seed and starts the server before the test, and DisposeAsync stops it
 * and deletes the seed afterwards. The test runs the authorization code flow by hand over HTTP,
 * then uses the token with the identity client and the regional metadata client.
 */
using System.Net;
using System.Text.Json;
using Communicate.Server;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.MetaDataService.Client.Exceptions;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;
using LanlaZa.Identity.Data.Client;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Communicate.Tests.Server;

/// <summary>The case list as the app's metadata and identity clients read it from the server stand-in.</summary>
public class ServerCaseListTests : IAsyncLifetime
{
    private const string User = "6f1c2a4e-0d2b-4c35-9a55-1d0c5a7e0a01", Group = "c7d8e9f0-1a2b-4c3d-9e4f-5a6b7c8d9e01";
    /// <summary>
    /// Mine is seeded into Group, and Other into a random group the user is not a member of.
    /// </summary>
    private const string Mine = "a1b2c3d4-0001-4e5f-8a9b-0c1d2e3f4a01", Other = "a1b2c3d4-0002-4e5f-8a9b-0c1d2e3f4a02";
    /// <summary>
    /// Must be the same in the authorize request and the token form.
    /// </summary>
    private const string Redirect = "https://mobileapps.vendor.example/android/communicate/auth";
    private readonly string _seed = Path.GetTempFileName();
    private WebApplication _server;
    private string _address;

    public async Task InitializeAsync()
    {
        // With $$, only {{...}} is interpolated, so the single braces stay literal JSON.
        File.WriteAllText(_seed, $$"""
        { "clients": [ { "id": "app", "secret": "s" } ], "regions": [ { "id": 3, "countries": [ "DK" ] } ],
          "users": [ { "id": "{{User}}", "firstName": "Anna", "lastName": "Berg", "email": "anna@clinic.example", "roles": [ "Clinic" ], "regionId": "eu", "companyId": "b0a1c3d5-7e9f-4a2b-8c4d-2e6f8a0b1c01" } ],
          "treatmentGroups": [ { "id": "{{Group}}", "companyId": "b0a1c3d5-7e9f-4a2b-8c4d-2e6f8a0b1c01", "members": [ "{{User}}" ] } ],
          "cases": [
            { "id": "{{Mine}}", "regionId": 3, "treatmentGroups": [ "{{Group}}" ], "patientName": "Maria Jensen", "created": "now-3d", "updatedOn": "now-2d", "state": "Designed", "stateFlag": "Sent" },
            { "id": "{{Other}}", "regionId": 3, "treatmentGroups": [ "{{Guid.NewGuid()}}" ], "patientName": "Peter Nielsen", "updatedOn": "now-1d" } ] }
        """);
        // Port 0 lets the system choose a free port. The address actually bound is read back after
        // StartAsync, and Single requires exactly one.
        _server = Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", _seed });
        await _server.StartAsync();
        _address = Program.Addresses(_server).Single();
    }

    public async Task DisposeAsync()
    {
        // The server is stopped before its seed file is removed.
        await _server.StopAsync();
        File.Delete(_seed);
    }

    [Fact]
    public async Task SignedInClinicReadsItsCasesAndTheUpdatesItsCommentMakes()
    {
        // Redirects are not followed, so the authorize response's Location header can be read.
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var authorize = await http.GetAsync($"{_address}/connect/authorize?client_id=app&response_type=code&scope=api&redirect_uri={Uri.EscapeDataString(Redirect)}");
        // The code is the text after "code=" in the redirect's query.
        var code = authorize.Headers.Location.Query.Split("code=")[1];
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "authorization_code", ["code"] = code, ["redirect_uri"] = Redirect, ["client_id"] = "app", ["client_secret"] = "s" });
        var token = JsonDocument.Parse(await (await http.PostAsync($"{_address}/connect/token", form)).Content.ReadAsStringAsync()).RootElement.GetProperty("access_token").GetString();
        // Posting the same form again gets 400, so a code can be redeemed only once.
        Assert.Equal(HttpStatusCode.BadRequest, (await http.PostAsync($"{_address}/connect/token", form)).StatusCode);

        var identity = new IdentityDataClient(await http.GetDiscoveryDocumentAsync(_address + "/"), http);
        var user = await identity.Users.GetAsync(token, User);
        Assert.Equal(("Anna", "Clinic"), (user.FirstName, user.Roles.Single().Name));

        // Region 3 matches the regionId of both seeded cases.
        var cases = MetadataClientFactory.Create(http, new ClientSoftwareInformation("Communicate", "1.0", "test"), _address + "/api", null).GetRegionalClient(3).Cases;
        var list = await cases.GetCasesAsync(token, new Guid(Group));
        // The other case does not appear because it belongs to a different group.
        Assert.Equal("Maria Jensen", list.Cases.Single().PatientName);
        var since = DateTime.UtcNow.AddDays(-14);
        Assert.Equal(1, (await cases.GetUpdatedCasesAsync(token, new Guid(Group), since, DateTime.UtcNow, default)).Single().Version);
        // Reading the other group's case is refused with CaseAuthorizationException.
        await Assert.ThrowsAsync<CaseAuthorizationException>(() => cases.GetCaseAsync(token, new Guid(Other), default));

        await cases.AddCommentAsync(token, new Guid(Mine), new CommentModel { Id = Guid.NewGuid(), Text = "Looks good" }, default);
        await cases.UpdateCase(token, new Guid(Mine), new Guid(Group), new UpdateCaseModel { State = new StateModel { ApprovalStatus = "approved" } });
        // The upper bound is a second ahead so the two changes just made fall inside the window.
        // Versions 1, 2 and 3 are then the seeded case, the comment and the approval, and
        // updates[1] is the comment's update.
        var updates = (await cases.GetUpdatedCasesAsync(token, new Guid(Group), since, DateTime.UtcNow.AddSeconds(1), default)).OrderBy(u => u.Version).ToList();
        Assert.Equal(new[] { 1, 2, 3 }, updates.Select(u => u.Version));
        var comment = (await cases.GetCaseIncrementAsync(token, new Guid(Mine), updates[1].UpdateId, default)).Comments.Single();
        // The author is the seeded user's first and last name joined by a space.
        Assert.Equal(("Looks good", "Anna Berg"), (comment.ShortComment, comment.Author));
        Assert.Equal("Approved", (await cases.GetCaseAsync(token, new Guid(Mine), default)).StateFlag);
        // After approval, the case can no longer be approved or rejected.
        Assert.False((await cases.GetPermissionsAsync(token, new Guid(Mine), default)).CanApproveOrReject);
    }
}
