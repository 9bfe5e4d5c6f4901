/*
 * Wraps a SlackReporter behind the bug-reporter interfaces. The async path builds the report,
 * posts it to Slack and returns it, and the sync path blocks on that same async path.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Slack;
using System;
using System.Threading.Tasks;

namespace Cyvatra.Libraries.CSharp.Server.Slack
{
    internal class SlackBugReporter : IBugReporter, IExceptionReportChannel
    {
        private readonly SlackReporter reporter;

        private readonly IBugReporter self;

        public SlackBugReporter(string hook, string appName)
            : this(new SlackBugReporterConfiguration(hook, appName))
        {
        }

        public SlackBugReporter(SlackBugReporterConfiguration configuration)
        {
            reporter = new SlackReporter(configuration);
            // Holding this as IBugReporter lets the sync method call the explicitly implemented
            // async member, which can only be reached through the interface.
            self = this;
        }

        BugReport IBugReporter.ProcessException(string tag, Exception exception, string description)
        {
            Task<BugReport> task = self.ProcessExceptionAsync(tag, exception, description);
            // Blocks the caller until the Slack send finishes, and a failed send surfaces here as
            // an AggregateException.
            task.Wait();
            return task.Result;
        }

        Task<BugReport> IBugReporter.ProcessExceptionAsync(string tag, Exception exception, string description)
        {
            // With no reporter, the report is still built and returned, but nothing is sent.
            return reporter switch
            {
                null => Task.FromResult(new BugReport(tag, exception, description)),
                _ => reporter.ProcessExceptionAsync(tag, exception, description),
            };
        }
    }
}
