using System;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Server.Reporters.Slack;
using Cyvatra.Libraries.CSharp.Server.Slack.Models;

namespace Cyvatra.Libraries.CSharp.Server.Slack
{
    /// <summary>
    ///     The Slack reporter
    /// </summary>
    public class SlackReporter
    {
        /// <summary>
        ///     Slack client
        /// </summary>
        private readonly SlackClient client;

        /// <summary>
        ///     Slack report render
        /// </summary>
        private readonly SlackReportRender render;

        /// <summary>
        ///     Construction
        /// </summary>
        /// <param name="configuration">Configuration</param>
        public SlackReporter(SlackBugReporterConfiguration configuration)
        {
            client = new SlackClient(configuration.Hook);
            render = new SlackReportRender(configuration);
        }

        /// <summary>
        ///     Sends exception
        /// </summary>
        /// <param name="tag">Message tag</param>
        /// <param name="exception">Exception</param>
        /// <param name="description">Error description</param>
        /// <returns>Bug report task</returns>
        public async Task<BugReport> ProcessExceptionAsync(string tag, Exception exception, string description)
        {
            // The report is created before sending, so its time marks when the error was
            // processed, not when delivery ended.
            BugReport report = new BugReport(tag, exception, description);
            SlackMessage message = render.Build(report, exception);
            // Send failures propagate to the caller; the report is returned only after a completed
            // send.
            await client.Send(message);
            return report;
        }
    }
}
