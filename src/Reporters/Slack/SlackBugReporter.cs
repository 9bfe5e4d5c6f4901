/*
 * Exposes a SlackReporter through both the IBugReporter and the IExceptionReportChannel
 * interfaces. The async member forwards to the Slack reporter, and the sync member blocks on that
 * async call.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Slack;

internal class SlackBugReporter : IBugReporter, IExceptionReportChannel
{
    private readonly SlackReporter reporter;
    /// <summary>
    /// Holds this object typed as IBugReporter, so that the explicitly implemented members can call
    /// one another.
    /// </summary>
    private readonly IBugReporter self;

    /// <summary>
    /// The configuration built here has only Hook and AppName set; the channel, username and icon
    /// overrides stay null.
    /// </summary>
    public SlackBugReporter(string hook, string appName) : this(new SlackBugReporterConfiguration(hook, appName))
    {
    }

    public SlackBugReporter(SlackBugReporterConfiguration configuration)
    {
        reporter = new SlackReporter(configuration);
        self = this;
    }

    /// <summary>
    /// Blocks the calling thread until the Slack post completes. Because Wait is used, an error
    /// raised while sending surfaces wrapped in an AggregateException.
    /// </summary>
    BugReport IBugReporter.ProcessException(string tag, Exception exception, string description)
    {
        var task = self.ProcessExceptionAsync(tag, exception, description);
        task.Wait();
        return task.Result;
    }

    Task<BugReport> IBugReporter.ProcessExceptionAsync(string tag, Exception exception, string description)
    {
        if (reporter == null)
        {
            return Task.FromResult(new BugReport(tag, exception, description));
        }

        return reporter.ProcessExceptionAsync(tag, exception, description);
    }
}
