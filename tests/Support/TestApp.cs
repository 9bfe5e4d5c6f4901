/*
 * Builds and starts an in-memory web application the way a consuming service would. It uses a
 * seeded SQLite database, the library's API protocol, controllers from the test assembly and
 * TestServer instead of a real socket. Callers can change protocol options, add services and
 * insert middleware, and they get back an HttpClient wired to that server.
 */
using Cyvatra.Libraries.CSharp.Server.Api.Responses;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Support;

/// <summary>
/// A service as one is built on the library: the protocol, the test controllers and a SQLite
/// database, served by TestServer.
/// </summary>
public static class TestApp
{
    public static async Task<HttpClient> StartAsync(
        Action<ApiResponseHandlingOptions> options = null,
        Action<IServiceCollection> services = null,
        Action<WebApplication> outerPipeline = null)
    {
        // The connection stays open for the app's lifetime because the in-memory database lives
        // only as long as it does; the 25 items are seeded before any request runs.
        var connection = TestDb.OpenConnection();
        TestDb.Seed(TestDb.Create(connection), 25);

        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddCyvatraApiProtocol(options);
        builder.Services.AddControllers().AddApplicationPart(typeof(TestApp).Assembly);
        builder.Services.AddDbContext<TestDbContext>(o => o.UseSqlite(connection));
        services?.Invoke(builder.Services);

        var app = builder.Build();
        // Middleware added here is registered before UseCyvatraApiProtocol, so it runs outside the
        // protocol and sees the responses the protocol produces.
        outerPipeline?.Invoke(app);
        app.UseCyvatraApiProtocol();
        app.MapControllers();
        await app.StartAsync();
        return app.GetTestClient();
    }
}
