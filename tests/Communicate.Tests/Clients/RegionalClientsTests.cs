/*
 * Tests the regional clients against a StubHandler that answers each request by its address and
 * records every request it was sent. Creating a case is expected to take three requests in order:
 * the origin service gives the region, discovery gives that region's base address, and the case is
 * posted there. Other tests check that error statuses become typed exceptions, that the discovery
 * list is fetched once and shared even across a cancelled wait, that active regions are asked for
 * on every call, and that origin regions are cached per origin.
 */
using System.Net;
using System.Text.Json;
using LanlaZa.Communicate.ActiveRegions.Client;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.MetaDataService.Client.Exceptions;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution;
using Xunit;
using CaseNotificationMessage = LanlaZa.Communicate.MetaDataService.Dto.Events.CaseNotificationMessage;
using NewCase = LanlaZa.Communicate.MetaDataService.Dto.Create.Case;

namespace Communicate.Tests.Clients;

public class RegionalClientsTests
{
    /// <summary>
    /// The first value is expected back as the software header and the third as the install-id
    /// header on each request.
    /// </summary>
    private static readonly ClientSoftwareInformation Software = new("App", "1.0", "install-1");
    private const string RegionalServices = "[{\"RegionId\":7,\"Service\":\"http://r7.test/api\"}]";

    [Fact]
    public async Task CaseIsCreatedInTheRegionItsOriginMapsTo()
    {
        var created = Guid.NewGuid();
        var group = Guid.NewGuid();
        // Any host other than the origin and discovery services is taken as the regional service,
        // which answers 201 Created with the id the test checks.
        var handler = new StubHandler(r => r.RequestUri.Host switch
        {
            "origin.test" => StubHandler.Json("{\"CaseOrigin\":{\"CountryCode\":\"DK\",\"Version\":2},\"RegionId\":7}"),
            "disc.test" => StubHandler.Json(RegionalServices),
            _ => StubHandler.Json($"{{\"Id\":\"{created}\"}}", HttpStatusCode.Created),
        });
        var origins = new CaseOriginServiceFactory(handler.Client, Software, "http://origin.test/api").CreateCaseOriginCreator();
        var metadata = MetadataClientFactory.Create(handler.Client, Software, "http://disc.test/api", origins);

        // For "DK" the origin answer carries RegionId 7, so the post must go to r7.test with the
        // treatment group and case type in its query.
        var result = await metadata.CreateCaseAsync("tok", "DK", new NewCase(), group, "smileDesign", new List<KeyValuePair<Stream, string>>());

        // The region in the result is the one the origin service named, paired with the id from
        // the regional service's body.
        Assert.Equal((7, created), (result.RegionId, result.Data.Id));
        Assert.Equal(new[] { "http://origin.test/api/v1/origins/DK", "http://disc.test/api/regional-services", $"http://r7.test/api/v2/cases?treatmentGroupId={group}&caseType=smileDesign" },
            handler.Requests.Select(r => r.RequestUri.ToString()));
        var post = handler.Requests[2];
        // The token is expected as a Bearer authorization, next to the install id from Software.
        Assert.Equal(("Bearer tok", "install-1"), (post.Headers.Authorization.ToString(), post.Headers.GetValues("3SComSoftwareInstallId").Single()));
    }

    /// <summary>
    /// The ErrorCode in the body picks the exception: 2 on a 403 gives a case authorization error,
    /// while 35 on a 400 is not one the client knows.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.InternalServerError, "", typeof(ServerException))]
    [InlineData(HttpStatusCode.GatewayTimeout, "", typeof(GatewayException))]
    [InlineData(HttpStatusCode.Forbidden, "{\"Message\":\"m\",\"ErrorCode\":2}", typeof(CaseAuthorizationException))]
    [InlineData(HttpStatusCode.BadRequest, "{\"Message\":\"m\",\"ErrorCode\":35}", typeof(UnknownErrorException))]
    public async Task ErrorResponsesBecomeTheirExceptions(HttpStatusCode status, string body, Type expected)
    {
        var handler = new StubHandler(r => r.RequestUri.Host == "disc.test" ? StubHandler.Json(RegionalServices) : StubHandler.Json(body, status));
        // Without an origin creator, region 7 is asked for directly and goes through discovery
        // only.
        var cases = MetadataClientFactory.Create(handler.Client, Software, "http://disc.test/api", null).GetRegionalClient(7).Cases;

        var error = await Record.ExceptionAsync(() => cases.GetCaseAsync("tok", Guid.NewGuid()));

        Assert.IsType(expected, error);
        // Only answers with a body carry a Message; its text must become the exception's message.
        if (body != "") Assert.Equal("m", error.Message);
    }

    [Fact]
    public async Task RegionalUrlsAreFetchedOnceAndAnUnknownRegionThrows()
    {
        var handler = new StubHandler(_ => StubHandler.Json(RegionalServices));
        var urls = RegionalServiceUrlProviderFactory.Create(handler.Client, Software, "http://disc.test/api");

        Assert.Equal("http://r7.test/api", await urls.GetUrl(7));
        // Region 8 is not in the list that was already fetched, so it throws without asking
        // discovery again.
        await Assert.ThrowsAsync<ArgumentException>(() => urls.GetUrl(8));
        Assert.Single(handler.Requests);
        // The discovery call is made without the user's token.
        Assert.Null(handler.Requests[0].Headers.Authorization);
    }

    [Fact]
    public async Task ACancelledWaitDoesNotLetASecondFetchRunAlongTheFirst()
    {
        // The only fetch stays open until release is set, so the later calls are made while it is
        // still running.
        var release = new TaskCompletionSource();
        var handler = new StubHandler(async _ => { await release.Task; return StubHandler.Json(RegionalServices); });
        var urls = RegionalServiceUrlProviderFactory.Create(handler.Client, Software, "http://disc.test/api");

        var first = urls.GetUrl(7);
        // A wait whose token is already cancelled fails, but the fetch it joined must keep running
        // for the other callers.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => urls.GetUrl(7, new CancellationToken(true)));
        var third = urls.GetUrl(7);
        // Gives the third call time to send a request of its own if it were going to, before the
        // single fetch is let through.
        await Task.Delay(50);
        release.SetResult();

        Assert.Equal(new[] { "http://r7.test/api", "http://r7.test/api" }, await Task.WhenAll(first, third));
        // Both waiting callers got their answer from the one request.
        Assert.Single(handler.Requests);
    }

    [Fact]
    public async Task ActiveRegionsAreAskedOfTheServiceOnEveryCall()
    {
        var group = Guid.NewGuid();
        // Each call answers [1,7] whatever its address; the three requests recorded show that
        // neither call's result is cached.
        var handler = new StubHandler(_ => StubHandler.Json("[1,7]"));
        var client = new ActiveRegionsClient(handler.Client, "http://active.test/api", Software);

        Assert.Equal(new[] { 1, 7 }, await client.GetMyActiveRegions("tok", CancellationToken.None));
        Assert.Equal(new[] { 1, 7 }, await client.GetTreatmentGroupActiveRegions("tok", group, CancellationToken.None));
        await client.GetMyActiveRegions("tok", CancellationToken.None);

        Assert.Equal(new[] { "http://active.test/api/regions/patients/me", $"http://active.test/api/regions/treatmentgroups/{group}", "http://active.test/api/regions/patients/me" },
            handler.Requests.Select(r => r.RequestUri.ToString()));
        Assert.Equal("App", handler.Requests[0].Headers.GetValues("3SComSoftware").Single());
    }

    [Fact]
    public async Task CaseOriginRegionIsCachedPerOriginIgnoringCountryCase()
    {
        // Version 2 of an origin maps to region 7 and any other version to region 3, so a wrong
        // cache key would show as a wrong region.
        var handler = new StubHandler(r => StubHandler.Json(r.RequestUri.AbsolutePath.EndsWith("/2") ? "{\"RegionId\":7}" : "{\"RegionId\":3}"));
        var mapper = new CaseOriginServiceFactory(handler.Client, Software, "http://origin.test/api").CreateCaseOriginMapper();

        Assert.Equal(7, await mapper.GetRegion("tok", new CaseOrigin("DK", 2)));
        // The lower-case country gives no new request, so the cache compares countries without
        // regard to case.
        Assert.Equal(7, await mapper.GetRegion("tok", new CaseOrigin("dk", 2)));
        // Same country with another version is a separate origin and is fetched.
        Assert.Equal(3, await mapper.GetRegion("tok", new CaseOrigin("DK", 1)));

        Assert.Equal(new[] { "http://origin.test/api/v1/regions/DK/2", "http://origin.test/api/v1/regions/DK/1" }, handler.Requests.Select(r => r.RequestUri.ToString()));
    }

    [Fact]
    public void ANotificationMessageWithoutAnAuthorSerializes()
    {
        var message = new CaseNotificationMessage { CaseId = Guid.NewGuid() };

        // An author id that is never set must still be written, as the empty Guid.
        Assert.Contains("\"CaseUpdatedByUserId\":\"00000000-0000-0000-0000-000000000000\"", JsonSerializer.Serialize(message));
    }
}
