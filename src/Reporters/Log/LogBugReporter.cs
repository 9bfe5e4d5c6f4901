/*
 * Sends reports to Microsoft.Extensions.Logging at error level. The generic reporter logs through
 * an ILogger categorised by the marker type, and its channel and async entry points funnel into
 * the synchronous Process. The non-generic reporter creates a logger per call from the tag and
 * returns a BugReport built from its inputs.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Microsoft.Extensions.Logging;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Log;

internal class LogBugReporter<TType> : IBugReporter<TType>, IBugReporterChannel<TType>
{
    private readonly ILogger<TType> _logger;
    private readonly IBugReporter<TType> self;

    public LogBugReporter(ILogger<TType> logger)
    {
        _logger = logger;
        self = this;
    }

    void IBugReporter<TType>.Process(Exception exception, string message, params object[] args)
    {
        // message is treated as a logging template rather than a string.Format pattern: args fill
        // the placeholders by position, and the names in braces become structured properties.
        _logger.LogError(exception, message, args);
    }

    Task IBugReporter<TType>.ProcessAsync(Exception exception, string message, params object[] args)
    {
        self.Process(exception, message, args);
        // Logging finishes before the return, so the task handed back is already completed.
        return Task.CompletedTask;
    }

    Task IBugReporterChannel<TType>.ProcessAsync(Exception exception, string message, params object[] args)
    {
        // This routes through the reporter's ProcessAsync, so channel and direct use produce the
        // same log entry.
        return self.ProcessAsync(exception, message, args);
    }
}

internal class LogBugReporter : IBugReporter, IExceptionReportChannel
{
    private readonly ILoggerFactory _loggerFactory;
    private readonly IBugReporter self;

    public LogBugReporter(ILoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory;
        self = this;
    }

    BugReport IBugReporter.ProcessException(string tag, Exception exception, string description)
    {
        // A logger is created on each call, so a tag such as "Payments" becomes that entry's log
        // category.
        var logger = _loggerFactory.CreateLogger(tag);

        logger.LogError(exception, description);
        // The returned report carries the same tag, exception and description that were logged.
        return new BugReport(tag, exception, description);
    }

    Task<BugReport> IBugReporter.ProcessExceptionAsync(string tag, Exception exception, string description)
    {
        var bugReport = self.ProcessException(tag, exception, description);
        return Task.FromResult(bugReport);
    }
}
