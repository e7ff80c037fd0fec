/*
 * Lets the client tests run without a network: every client built on Client sends through
 * SendAsync here, which records the request and answers it.
 */
using System.Net;
using System.Text;

namespace Communicate.Tests.Clients;

/// <summary>
/// Answers the clients' requests from a function and keeps each request for the test to inspect.
/// </summary>
internal sealed class StubHandler : HttpMessageHandler
{
    private readonly Func<HttpRequestMessage, Task<HttpResponseMessage>> _answer;

    /// <summary>
    /// Wraps synchronous answers in a completed task, so both constructors share one path.
    /// </summary>
    public StubHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) : this(r => Task.FromResult(answer(r))) { }

    public StubHandler(Func<HttpRequestMessage, Task<HttpResponseMessage>> answer) => _answer = answer;

    public List<HttpRequestMessage> Requests { get; } = new();

    /// <summary>
    /// Returns a new HttpClient each time, all over this one handler, so requests from every client
    /// land in the same Requests list.
    /// </summary>
    public HttpClient Client => new(this);

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The lock guards the list against concurrent sends, which can record at the same moment.
        lock (Requests) Requests.Add(request);
        return _answer(request);
    }

    public static HttpResponseMessage Json(string json, HttpStatusCode status = HttpStatusCode.OK) =>
        new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
}
