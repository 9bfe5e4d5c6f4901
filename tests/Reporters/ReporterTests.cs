/*
 * Tests bug reporters registered through extension methods on ServiceCollection and on Autofac's
 * ContainerBuilder. The console reporter writes to standard error, the log reporter logs errors
 * under the tag as category, and the Sentry reporter adds breadcrumbs to the hub's scope. The
 * composite forwards to every registered channel, and the Slack reporter posts a JSON payload to a
 * local hook. ReporterTypeFlags decide whether a reporter is registered as an IBugReporter of its
 * own, as a channel for the composite, as both, or not at all. Each Sentry test pushes its own
 * scope so that breadcrumbs from other tests don't mix in.
 */
using Autofac;
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Slack;
using Cyvatra.Libraries.CSharp.Server.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Sentry;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Reporters;

/// <summary>
/// Console, log, Sentry and composite reporters, and Slack, registered through
/// Microsoft DI and Autofac.
/// </summary>
public class ReporterTests
{
    /// <summary>
    /// Throwing and catching gives the exception a real stack trace for the reporters to render.
    /// </summary>
    private static Exception Thrown(string message)
    {
        try
        {
            throw new InvalidOperationException(message);
        }
        catch (Exception exception)
        {
            return exception;
        }
    }

    /// <summary>
    /// A static field, so the SDK is initialised once for the class before any hub is used; global
    /// mode is turned off.
    /// </summary>
    private static readonly IDisposable SentryInit = SentrySdk.Init(o =>
    {
        o.Dsn = "http://key@localhost:9/1";
        o.IsGlobalModeEnabled = false;
        o.AutoSessionTracking = false;
    });

    /// <summary>
    /// The SDK's hub, with a scope of the calling test's own.
    /// </summary>
    private static IHub NewHub()
    {
        // Reading SentryInit here makes sure the SDK is initialised before the hub is touched.
        GC.KeepAlive(SentryInit);
        // With global mode off, the pushed scope belongs to the current async flow, giving each
        // test its own breadcrumb list.
        Sentry.Extensibility.HubAdapter.Instance.PushScope();
        return Sentry.Extensibility.HubAdapter.Instance;
    }

    /// <summary>
    /// Copies the breadcrumbs out of the current scope through ConfigureScope.
    /// </summary>
    private static List<Breadcrumb> Breadcrumbs(IHub hub)
    {
        var result = new List<Breadcrumb>();
        hub.ConfigureScope(scope => result.AddRange(scope.Breadcrumbs));
        return result;
    }

    [Fact]
    public async Task ConsoleReporterWritesTagDescriptionAndExceptionToStandardError()
    {
        // Standard error is redirected to a StringWriter and restored in finally, so output from
        // other code is not captured afterwards.
        var error = new StringWriter();
        var previous = Console.Error;
        Console.SetError(error);
        try
        {
            using var provider = new ServiceCollection().AddConsoleReporter().BuildServiceProvider();
            await provider.GetRequiredService<IBugReporter>().ProcessExceptionAsync("orders", Thrown("boom"), "order failed");
            // The generic reporter uses the type's name as tag and formats the message with the
            // arguments, so "item {0}" with 7 becomes "item 7".
            provider.GetRequiredService<IBugReporter<ReporterTests>>().Process(Thrown("late"), "item {0}", 7);
        }
        finally
        {
            Console.SetError(previous);
        }

        var text = error.ToString();
        Assert.Contains("Tag: orders", text);
        Assert.Contains("Description: order failed", text);
        Assert.Contains("Exception: System.InvalidOperationException: boom", text);
        Assert.Contains("Tag: ReporterTests", text);
        Assert.Contains("Message: item 7", text);
    }

    [Fact]
    public void LogReporterLogsAnErrorUnderTheTagsCategory()
    {
        var logs = new RecordingLoggerProvider();
        using var provider = new ServiceCollection().AddLogging(b => b.AddProvider(logs)).AddLogReporter().BuildServiceProvider();
        var exception = Thrown("boom");

        // The log category is the tag; the generic reporter uses the type's full name and fills
        // the "{Id}" template, giving "item 7".
        provider.GetRequiredService<IBugReporter>().ProcessException("orders", exception, "order failed");
        provider.GetRequiredService<IBugReporter<ReporterTests>>().Process(exception, "item {Id}", 7);

        Assert.Equal(
            new[] { ("orders", LogLevel.Error, "order failed"), (typeof(ReporterTests).FullName, LogLevel.Error, "item 7") },
            logs.Entries.Select(e => (e.Category, e.Level, e.Message)));
        // Both entries carry the very exception instance that was reported.
        Assert.All(logs.Entries, e => Assert.Same(exception, e.Exception));
    }

    [Fact]
    public async Task SentryReporterAddsABreadcrumbToTheHubsScope()
    {
        var hub = NewHub();
        // The hub registered in the container is the one the reporter writes to.
        using var provider = new ServiceCollection().AddLogging().AddSingleton<IHub>(hub).AddSentryReporter().BuildServiceProvider();

        var report = await provider.GetRequiredService<IBugReporter>().ProcessExceptionAsync("orders", Thrown("boom"), "order failed");
        provider.GetRequiredService<IBugReporter<ReporterTests>>().Process(Thrown("late"), "item {0}", 7);

        // The report names the exception type without its namespace.
        Assert.Equal("InvalidOperationException", report.ExceptionName);
        Assert.Equal(
            new[] { ("orders", "order failed"), ("ReporterTests", "item 7") },
            Breadcrumbs(hub).Select(b => (b.Category, b.Message)));
        Assert.All(Breadcrumbs(hub), b => Assert.Equal(BreadcrumbLevel.Error, b.Level));
    }

    [Fact]
    public async Task CompositeReachesEveryRegisteredChannel()
    {
        var hub = NewHub();
        var logs = new RecordingLoggerProvider();
        using var provider = new ServiceCollection()
            .AddLogging(b => b.AddProvider(logs))
            .AddSingleton<IHub>(hub)
            .AddLogReporter(ReporterTypeFlags.Channel)
            .AddSentryReporter(ReporterTypeFlags.Channel)
            .AddCompositeReporter()
            .BuildServiceProvider();

        await provider.GetRequiredService<IBugReporter>().ProcessExceptionAsync("orders", Thrown("boom"), "order failed");
        await provider.GetRequiredService<IBugReporter<ReporterTests>>().ProcessAsync(Thrown("late"), "item {0}", 7);

        // The test expects two log entries for each report's category.
        Assert.Equal(2, logs.Entries.Count(e => e.Category == "orders"));
        Assert.Equal(2, logs.Entries.Count(e => e.Category == typeof(ReporterTests).FullName));
        Assert.Equal(new[] { "orders", "ReporterTests" }, Breadcrumbs(hub).Select(b => b.Category));
    }

    [Fact]
    public async Task SlackReporterPostsTheRenderedMessageToTheHook()
    {
        using var hook = new SlackHook();
        // The hook URL and the label "shop", which the message shows in bold.
        var configuration = new SlackBugReporterConfiguration(hook.Url, "shop")
        {
            Channel = "#bugs",
            Username = "reporter",
            IconEmoji = ":bug:",
            IconUrl = "http://127.0.0.1/icon.png",
        };
        using var provider = new ServiceCollection().AddSlackReporter(configuration).BuildServiceProvider();

        await provider.GetRequiredService<IBugReporter>().ProcessExceptionAsync("orders", Thrown("boom"), "order failed");

        // Next returns the next JSON payload the hook received.
        var post = hook.Next();
        Assert.Equal(("#bugs", "reporter", ":bug:", "http://127.0.0.1/icon.png"),
            ((string)post["channel"], (string)post["username"], (string)post["icon_emoji"], (string)post["icon_url"]));
        var attachments = post["attachments"].ToArray();
        // The first attachment holds the red summary with its fallback text; the second holds the
        // stack trace and full exception info and has no color.
        Assert.Equal(2, attachments.Length);
        Assert.Equal(("#FF0000", "Bug report"), ((string)attachments[0]["color"], (string)attachments[0]["fallback"]));
        Assert.Contains("*shop*", (string)attachments[0]["text"]);
        Assert.Contains("*<orders> System.InvalidOperationException*", (string)attachments[0]["text"]);
        Assert.Contains("_order failed_", (string)attachments[0]["text"]);
        Assert.Contains("*Exception name:* InvalidOperationException", (string)attachments[0]["text"]);
        Assert.Contains("*Stack trace*", (string)attachments[1]["text"]);
        Assert.Contains("*Full exception info*", (string)attachments[1]["text"]);
        Assert.Null(attachments[1]["color"]);
    }

    [Fact]
    public async Task OlderSlackReporterPostsTheSameMessageAndLeavesTheSecondAttachmentEmptyWithoutAnException()
    {
        using var hook = new SlackHook();
        // The older factory from the Slack namespace; New creates a reporter posting to the same
        // hook.
        var reporter = new Slack.SlackBugReporterFactory(hook.Url, "shop").New();

        // A null exception is accepted: the summary leaves out the exception name and the second
        // attachment's text is empty.
        var report = await reporter.ProcessExceptionAsync("orders", null, "no exception");

        var attachments = hook.Next()["attachments"].ToArray();
        Assert.Equal("orders", report.Tag);
        Assert.Contains("_no exception_", (string)attachments[0]["text"]);
        Assert.DoesNotContain("Exception name", (string)attachments[0]["text"]);
        Assert.Equal("", (string)attachments[1]["text"]);
    }

    [Fact]
    public async Task AutofacRegistersReportersAndChannelsForTheComposite()
    {
        using var hook = new SlackHook();
        var hub = NewHub();
        var builder = new ContainerBuilder();
        builder.RegisterInstance<IHub>(hub);
        // A logger factory with no providers, for any reporter that needs ILoggerFactory.
        builder.RegisterInstance<ILoggerFactory>(LoggerFactory.Create(_ => { }));
        builder.AddConsoleReporter(ReporterTypeFlags.None);
        builder.AddSentryReporter(ReporterTypeFlags.Independent | ReporterTypeFlags.Channel);
        builder.AddSlackReporter(hook.Url, "shop", ReporterTypeFlags.Channel);
        builder.AddCompositeReporter();
        using var container = builder.Build();

        await container.Resolve<IBugReporter>().ProcessExceptionAsync("orders", Thrown("boom"), "order failed");

        // Two reporters, Sentry as Independent and the composite, and two channels, Sentry and
        // Slack; the console reporter with None adds neither.
        Assert.Equal(2, container.Resolve<IEnumerable<IBugReporter>>().Count());
        Assert.Equal(2, container.Resolve<IEnumerable<IExceptionReportChannel>>().Count());
        // Resolving IBugReporter gives the last registration, the composite, which reached the
        // Sentry channel once and also posted to Slack.
        Assert.Equal("orders", Assert.Single(Breadcrumbs(hub)).Category);
        Assert.Contains("_order failed_", (string)hook.Next()["attachments"][0]["text"]);
    }

    [Fact]
    public async Task FlagsWithNeitherBitRegisterNothingAndAnEmptyCompositeStillReports()
    {
        var services = new ServiceCollection()
            .AddConsoleReporter(ReporterTypeFlags.None)
            .AddLogReporter(ReporterTypeFlags.None)
            .AddSentryReporter(ReporterTypeFlags.None)
            .AddSlackReporter("http://127.0.0.1:9/", "shop", ReporterTypeFlags.None);
        // With neither flag bit set, none of the four calls adds a registration.
        Assert.Empty(services);

        // A composite with no channels still returns a report.
        using var provider = services.AddCompositeReporter().BuildServiceProvider();
        var report = await provider.GetRequiredService<IBugReporter>().ProcessExceptionAsync("orders", Thrown("boom"), "order failed");

        Assert.Equal(("orders", "order failed"), (report.Tag, report.Description));
        // The report's CreatedAt is in UTC.
        Assert.True(report.CreatedAt.Kind == DateTimeKind.Utc);
    }
}
