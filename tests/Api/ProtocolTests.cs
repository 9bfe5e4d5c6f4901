/*
 * Sends requests to a freshly started test app and checks what the response protocol middleware
 * writes: status codes, the Trace-Id and protocol-version headers, and the JSON bodies of returned
 * results, thrown responses, bare error statuses and unexpected exceptions. Most requests go to
 * ProtocolController's routes through the GetAsync and Header helpers. Optional arguments to
 * TestApp.StartAsync change the middleware options, add services or place extra middleware outside
 * the protocol.
 */
using System.Net;
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Api.Responses;
using Cyvatra.Libraries.CSharp.Server.Tests.Support;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Api;

/// <summary>
/// The response protocol middleware, and the results of BaseApiController.Responses.
/// </summary>
public class ProtocolTests
{
    private static async Task<(HttpResponseMessage Response, JObject Body)> GetAsync(HttpClient client, string url)
    {
        var response = await client.GetAsync(url);
        var text = await response.Content.ReadAsStringAsync();
        // An empty body, such as a 204 answer or a request the middleware left alone, gives null
        // instead of failing to parse.
        return (response, string.IsNullOrEmpty(text) ? null : JObject.Parse(text));
    }

    private static string Header(HttpResponseMessage response, string name)
        => response.Headers.TryGetValues(name, out var values) ? values.Single() : null;

    [Fact]
    public async Task SuccessPassesThroughWithTraceIdAndProtocolHeaders()
    {
        var client = await TestApp.StartAsync();

        var (response, body) = await GetAsync(client, "/api/responses/ok");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The trace id is only checked for presence, since its value differs from request to
        // request.
        Assert.False(string.IsNullOrEmpty(Header(response, "Trace-Id")));
        Assert.Equal("3.0", Header(response, "Cyvatra-Protocol-Version"));
        Assert.Equal("a", (string)body["name"]);
    }

    [Fact]
    public async Task ThrownResponsesAreWrittenAsTheirJson()
    {
        var client = await TestApp.StartAsync();

        var (http, httpBody) = await GetAsync(client, "/api/throw/http");
        var (logic, logicBody) = await GetAsync(client, "/api/throw/logic");

        Assert.Equal(HttpStatusCode.NotFound, http.StatusCode);
        Assert.Equal(404, (int)httpBody["status_code"]);
        Assert.Equal("gone", (string)httpBody["message"]);
        // The trace id in the body must equal the one in the header, which ties the error body to
        // its request.
        Assert.Equal(Header(http, "Trace-Id"), (string)httpBody["trace_id"]);
        // A thrown logic-error set answers 422, with the first error's code and name at the top
        // and every code listed under errors.
        Assert.Equal(422, (int)logic.StatusCode);
        Assert.Equal(Header(logic, "Trace-Id"), (string)logicBody["trace_id"]);
        Assert.Equal(7, (int)logicBody["code"]);
        Assert.Equal("Seven", (string)logicBody["code_as_string"]);
        Assert.Equal(new[] { 7, 8 }, logicBody["errors"].Select(e => (int)e["code"]));
    }

    [Fact]
    public async Task UnmarkedErrorStatusesAreWrapped()
    {
        var client = await TestApp.StartAsync();

        // An unknown path reaches no controller, yet its 404 is still wrapped and still carries
        // the protocol header.
        var (notFound, notFoundBody) = await GetAsync(client, "/no/such/path");
        var (unprocessable, unprocessableBody) = await GetAsync(client, "/api/raw/422");
        var (text, textBody) = await GetAsync(client, "/api/text/403");

        Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);
        Assert.Equal("NotFound", (string)notFoundBody["status_code_as_string"]);
        Assert.Equal("3.0", Header(notFound, "Cyvatra-Protocol-Version"));
        Assert.Equal(422, (int)unprocessable.StatusCode);
        // A bare 422 with no logic error behind it is wrapped with code -1 and still gets a trace
        // id.
        Assert.Equal(-1, (int)unprocessableBody["code"]);
        Assert.False(string.IsNullOrEmpty((string)unprocessableBody["trace_id"]));
        Assert.Equal(HttpStatusCode.Forbidden, text.StatusCode);
        // A plain string body is not lost: it becomes the message of the wrapped answer.
        Assert.Equal("plain words", (string)textBody["message"]);
    }

    [Fact]
    public async Task UnknownExceptionGoesToEveryReporterAndAnswers500()
    {
        var first = new RecordingReporter();
        var second = new RecordingReporter();
        // Two reporters are registered to show that each registered IBugReporter gets the report,
        // not only one of them.
        var client = await TestApp.StartAsync(services: s => s
            .AddSingleton<IBugReporter>(first)
            .AddSingleton<IBugReporter>(second));

        var (response, body) = await GetAsync(client, "/api/throw/unknown");

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("Internal Server Error", (string)body["status_code_as_string"]);
        foreach (var reporter in new[] { first, second })
        {
            var report = Assert.Single(reporter.Reports);
            // The report's tag is the request path, and the exception kept is the one the
            // controller threw.
            Assert.Equal("/api/throw/unknown", report.Tag);
            Assert.Equal("boom", report.Exception.Message);
        }
    }

    [Fact]
    public async Task FailingReporterLeavesTheResponseStreamToTheOuterHandlers()
    {
        // Resolving IBugReporter throws here. The middleware lets that exception out, and the
        // outer middleware's own status and body arriving intact show that nothing was written to
        // the response before it.
        var client = await TestApp.StartAsync(
            services: s => s.AddTransient<IBugReporter>(_ => throw new InvalidOperationException("reporter down")),
            outerPipeline: app => app.Use(async (context, next) =>
            {
                try { await next(context); }
                catch (InvalidOperationException) { context.Response.StatusCode = 500; await context.Response.WriteAsync("outer"); }
            }));

        var response = await client.GetAsync("/api/throw/unknown");

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("outer", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task PathRulesChooseWhichRequestsAreHandled()
    {
        var client = await TestApp.StartAsync(o =>
        {
            // The patterns are regular expressions. A path matching an ignore pattern is skipped
            // even when an apply pattern matches it, and a path matching neither follows
            // DefaultStrategy, which here leaves it unhandled.
            o.ApplyUrls = new[] { "^/api/responses" };
            o.IgnoreUrls = new[] { "^/api/responses/nocontent" };
            o.DefaultStrategy = ApiResponseHandlingStrategy.Default;
        });

        var (applied, _) = await GetAsync(client, "/api/responses/ok");
        var (ignored, _) = await GetAsync(client, "/api/responses/nocontent");
        var (unlisted, unlistedBody) = await GetAsync(client, "/api/raw/422");

        Assert.NotNull(Header(applied, "Trace-Id"));
        Assert.Null(Header(ignored, "Trace-Id"));
        Assert.Null(Header(unlisted, "Trace-Id"));
        Assert.Equal(422, (int)unlisted.StatusCode);
        // Left unhandled, the bare 422 keeps its empty body and gets no trace header.
        Assert.Null(unlistedBody);
    }

    /// <summary>
    /// Each case is one request to a fresh app; logic-empty answering 204 shows that an error set
    /// with no errors is treated as no content.
    /// </summary>
    [Theory]
    [InlineData("ok", 200)]
    [InlineData("created", 201)]
    [InlineData("accepted", 202)]
    [InlineData("nocontent", 204)]
    [InlineData("badrequest", 400)]
    [InlineData("unauthorized", 401)]
    [InlineData("forbidden", 403)]
    [InlineData("notfound", 404)]
    [InlineData("custom", 409)]
    [InlineData("logic-one", 422)]
    [InlineData("logic-list", 422)]
    [InlineData("logic-set", 422)]
    [InlineData("logic-empty", 204)]
    [InlineData("internal", 500)]
    public async Task ControllerResultsAnswerTheirStatus(string kind, int status)
    {
        var client = await TestApp.StartAsync();

        var (response, _) = await GetAsync(client, $"/api/responses/{kind}");

        Assert.Equal(status, (int)response.StatusCode);
    }

    [Fact]
    public async Task LogicErrorResultsListEveryErrorAndTheTopOneFirst()
    {
        var client = await TestApp.StartAsync();

        var (_, one) = await GetAsync(client, "/api/responses/logic-one");
        var (_, list) = await GetAsync(client, "/api/responses/logic-list");
        var (_, custom) = await GetAsync(client, "/api/responses/custom");

        Assert.Equal(5, (int)one["code"]);
        Assert.Equal(3, (int)one["data"]["id"]);
        // A single logic error is still listed under errors, and the data passed with it comes
        // back under data.
        Assert.Equal(new[] { 5 }, one["errors"].Select(e => (int)e["code"]));
        // With a list of errors, the first one gives the top-level code.
        Assert.Equal(1, (int)list["code"]);
        Assert.Equal(new[] { 1, 2 }, list["errors"].Select(e => (int)e["code"]));
        Assert.Equal("Conflict", (string)custom["status_code_as_string"]);
        Assert.Equal("clash", (string)custom["message"]);
    }
}
