/*
 * Records an exception with Sentry and with the logging pipeline. It annotates the current span
 * when there is one, adds an error breadcrumb, binds the exception to the span, and logs under a
 * logger whose category is the tag.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Microsoft.Extensions.Logging;
using Sentry;
using System;
using System.Threading.Tasks;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Sentry;

internal class SentryBugReporter : IBugReporter, IExceptionReportChannel {
    private readonly IHub             _sentryHub;
    private readonly ILoggerFactory   _loggerFactory;
    private readonly IBugReporter     _self;

    public SentryBugReporter(IHub sentryHub, ILoggerFactory loggerFactory) {
        _sentryHub     = sentryHub;
        _loggerFactory = loggerFactory;
        _self          = this;
    }

    BugReport IBugReporter.ProcessException(string tag, Exception exception, string description) {
        // GetSpan returns null when no span is active. In that case the span extras and
        // BindException are skipped, but the breadcrumb and the log entry are still written.
        ISpan span = _sentryHub.GetSpan();
        span?.SetExtra("tag",         tag);
        span?.SetExtra("description", description);

        _sentryHub.AddBreadcrumb(description, tag, level: BreadcrumbLevel.Error);
        if (span != null) {
            _sentryHub.BindException(exception, span);
        }

        ILogger logger = _loggerFactory.CreateLogger(tag);
        logger.LogError(exception, description);
        return new BugReport(tag, exception, description);
    }

    Task<BugReport> IBugReporter.ProcessExceptionAsync(string tag, Exception exception, string description) {
        // The work is synchronous, so the async form wraps the result in an already-completed
        // task.
        BugReport report = _self.ProcessException(tag, exception, description);
        return Task.FromResult(report);
    }
}
