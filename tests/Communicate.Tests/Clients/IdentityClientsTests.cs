/*
 * Checks the identity, treatment-group and connections clients against a StubHandler that answers
 * each request from a function and records it. Each test builds a client on that handler and makes
 * one call. It then asserts both the parsed result and the exact URI and Authorization header that
 * reached the handler. The identity client gets its endpoints from a fixed discovery object. The
 * connections client first fetches a discovery document through the same handler, so the recorded
 * requests hold the discovery request ahead of the data request.
 */
using System.Net;
using LanlaZa.Communicate.Connections.Client;
using LanlaZa.Identity.Data.Client;
using LanlaZa.Identity.Data.Dto;
using LanlaZa.Identity.TreatmentGroups.Client;
using Xunit;
using TgNotFound = LanlaZa.Identity.TreatmentGroups.Client.Exceptions.NotFoundException;

namespace Communicate.Tests.Clients;

public class IdentityClientsTests
{
    /// <summary>
    /// Shared by every test in the class, each test puts it both in the JSON answer and in the
    /// expected URI, so the two sides agree.
    /// </summary>
    private static readonly Guid UserId = Guid.NewGuid();
    private static readonly IdentityApiDiscovery Discovery = new()
    {
        UsersEndpoint = "http://id.test/api/users",
        CompaniesEndpoint = "http://id.test/api/companies",
    };

    /// <summary>
    /// Builds a new client over the given handler on every call, so one test's requests never reach
    /// another test's handler.
    /// </summary>
    private static IdentityDataClient Identity(StubHandler handler) => new(Discovery, handler);

    [Fact]
    public async Task UserIsReadWithTheBearerToken()
    {
        var handler = new StubHandler(_ => StubHandler.Json($"{{\"id\":\"{UserId}\",\"firstName\":\"Ann\",\"roles\":[{{\"name\":\"Clinic\"}}]}}"));

        var user = await Identity(handler).Users.GetAsync("tok", UserId.ToString());

        Assert.Equal((UserId, "Ann", "Clinic"), (user.Id, user.FirstName, user.Roles.Single().Name));
        var request = handler.Requests.Single();
        Assert.Equal($"http://id.test/api/users/{UserId}", request.RequestUri.ToString());
        Assert.Equal("Bearer tok", request.Headers.Authorization.ToString());
    }

    [Fact]
    public async Task CreatedIdIsTakenFromTheLocationHeader()
    {
        // The 201 response has no body, so the only place the id can come from is the relative
        // Location path, which ends in the id the test expects back.
        var handler = new StubHandler(_ => new HttpResponseMessage(HttpStatusCode.Created) { Headers = { Location = new Uri($"/api/users/{UserId}", UriKind.Relative) } });

        Assert.Equal(UserId, await Identity(handler).Users.CreateAsync("tok", new LanlaZa.Identity.Data.Client.Users.CreateUser()));
    }

    [Theory]
    [InlineData(HttpStatusCode.NotFound, typeof(NotFoundException))]
    [InlineData(HttpStatusCode.BadRequest, typeof(BadRequestException))]
    [InlineData(HttpStatusCode.Forbidden, typeof(ForbiddenException))]
    [InlineData(HttpStatusCode.InternalServerError, typeof(HttpRequestException))]
    public async Task FailingStatusBecomesItsException(HttpStatusCode status, Type expected)
    {
        var handler = new StubHandler(_ => StubHandler.Json("\"no\"", status));

        // Record.ExceptionAsync returns the thrown exception instead of failing, so the theory can
        // check its exact type; a 500 has no type of its own and is expected as a plain
        // HttpRequestException.
        var error = await Record.ExceptionAsync(() => Identity(handler).Companies.GetAsync("tok", "c1"));

        Assert.IsType(expected, error);
    }

    [Fact]
    public async Task ExistsIsFalseOnlyForNotFound()
    {
        // The handler's lambda captures this local, so reassigning it changes the next answer
        // without a new client: OK gives true, 404 gives false, and 403 still throws.
        var status = HttpStatusCode.OK;
        var users = Identity(new StubHandler(_ => new HttpResponseMessage(status))).Users;

        Assert.True(await users.ExistsAsync("tok", "ann@test"));
        status = HttpStatusCode.NotFound;
        Assert.False(await users.ExistsAsync("tok", "ann@test"));
        status = HttpStatusCode.Forbidden;
        await Assert.ThrowsAsync<ForbiddenException>(() => users.ExistsAsync("tok", "ann@test"));
    }

    [Fact]
    public async Task TreatmentGroupsOfTheCurrentCompanyAreReadByUser()
    {
        var group = Guid.NewGuid();
        var handler = new StubHandler(_ => StubHandler.Json($"{{\"items\":[{{\"id\":\"{group}\"}}]}}"));

        // This client takes a base address and an HttpClient rather than a handler, so
        // handler.Client wraps the same StubHandler; page 1 and size 100 travel as query
        // parameters.
        var result = await new TreatmentGroupsClient("http://tg.test", handler.Client).GetForCurrentCompanyByUserId("tok", UserId, 1, 100);

        Assert.Equal(group, result.Items.Single().Id);
        Assert.Equal($"http://tg.test/api/companies/current/users/{UserId}/treatmentgroups?page=1&pageSize=100", handler.Requests.Single().RequestUri.ToString());
    }

    [Fact]
    public async Task MissingTreatmentGroupLogoThrowsNotFoundAndSendsNoToken()
    {
        var handler = new StubHandler(_ => new HttpResponseMessage(HttpStatusCode.NotFound));

        await Assert.ThrowsAsync<TgNotFound>(() => new TreatmentGroupsClient("http://tg.test", handler.Client).GetLogo("g1"));
        // The logo call is made without a token, and the recorded request confirms no
        // Authorization header was set.
        Assert.Null(handler.Requests.Single().Headers.Authorization);
    }

    [Fact]
    public async Task ConnectionsAreReadFromTheDiscoveredEndpoint()
    {
        var partner = Guid.NewGuid();
        var group = Guid.NewGuid();
        // One handler answers both calls: a path ending in /v2 gets the discovery JSON naming the
        // connections endpoint, any other path gets the page of connections.
        var handler = new StubHandler(r => r.RequestUri.AbsolutePath.EndsWith("/v2")
            ? StubHandler.Json("{\"connectionsEndpoint\":\"http://con.test/api/connections\"}")
            : StubHandler.Json($"{{\"items\":[{{\"recipient\":\"{partner}\"}}]}}"));

        var discovery = await handler.Client.GetDiscoveryDocumentAsync(new LanlaZa.Communicate.Connections.Client.DiscoveryDocumentRequest("http://con.test/"));
        var page = await new ConnectionServiceClient(discovery, handler.Client).Connections.GetConnectionsAsync("tok", group, 1, 100);

        Assert.Equal(partner, page.Items.Single().Recipient);
        // Indexing Requests[0] and [1] relies on the discovery request being sent before the data
        // request.
        Assert.Equal("http://con.test/api/.discover/api-configuration/v2", handler.Requests[0].RequestUri.ToString());
        Assert.Equal($"http://con.test/api/connections?treatmentGroupId={group}&page=1&pageSize=100", handler.Requests[1].RequestUri.ToString());
    }
}
