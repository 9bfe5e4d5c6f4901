/*
 * Sends one exception to each configured report channel in turn. It returns a BugReport that it
 * builds itself from the same arguments.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Composite;

internal class CompositeBugReporter : IBugReporter {
    private readonly IEnumerable<IExceptionReportChannel> _channels;
    private readonly IBugReporter self;

    public CompositeBugReporter(IEnumerable<IExceptionReportChannel> channels) {
        _channels = channels;
        self      = this;
    }

    BugReport IBugReporter.ProcessException(string tag, Exception exception, string description) {
        Task<BugReport> task = self.ProcessExceptionAsync(tag, exception, description);
        // Blocks on the async path, so a failure from a channel surfaces wrapped in an
        // AggregateException.
        task.Wait();
        return task.Result;
    }

    async Task<BugReport> IBugReporter.ProcessExceptionAsync(string tag, Exception exception, string description) {
        var report = new BugReport(tag, exception, description);
        foreach (IExceptionReportChannel channel in _channels) {
            // Null entries are skipped. Channels run one after another, so a channel that throws
            // stops the remaining ones.
            if (channel == null) continue;

            await channel.ProcessExceptionAsync(tag, exception, description);
        }

        return report;
    }
}
