/*
 * Turns an exception into a BugReport, renders it into a Slack message with SlackReportRender, and
 * posts it through a SlackClient bound to the configured hook. The hook is read once, at
 * construction.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Server.Slack;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Slack;

public class SlackReporter
{
    private readonly SlackClient client;
    private readonly SlackReportRender render;

    public SlackReporter(SlackBugReporterConfiguration configuration)
    {
        client = new SlackClient(configuration.Hook);
        render = new SlackReportRender(configuration);
    }

    public async Task<BugReport> ProcessExceptionAsync(string tag, Exception exception, string description)
    {
        var report = new BugReport(tag, exception, description);
        var message = render.Build(report, exception);
        // The report is returned only after the send task completes, and any exception from
        // sending propagates to the caller.
        await client.Send(message);
        return report;
    }
}
