/*
 * Records a report both with Sentry and in the application log. Process formats the message,
 * attaches the tag and description to the active span if there is one, adds an error breadcrumb,
 * binds the exception to that span and logs the error. Both async entry points run Process
 * synchronously.
 */
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Microsoft.Extensions.Logging;
using Sentry;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Sentry;

internal class SentryBugReporter<TType> : IBugReporter<TType>, IBugReporterChannel<TType>
{
    private readonly IHub _sentryHub;
    private readonly ILogger<TType> _logger;
    private readonly IBugReporter<TType> self;

    public SentryBugReporter(IHub sentryHub, ILogger<TType> logger)
    {
        _sentryHub = sentryHub;
        _logger = logger;
        self = this;
    }

    void IBugReporter<TType>.Process(Exception exception, string message, params object[] args)
    {
        var tag = typeof(TType).GetTag();

        var description = string.Format(message, args);

        // GetSpan yields null when no span is active; the extras and the exception binding are
        // then skipped, but the breadcrumb and the log entry are still written.
        var span = _sentryHub.GetSpan();
        span?.SetExtra("tag", tag);
        span?.SetExtra("description", description);


        _sentryHub.AddBreadcrumb(description, tag, level: BreadcrumbLevel.Error);


        if (span != null)
        {
            _sentryHub.BindException(exception, span);
        }

        // The raw message and args are passed again, so the logger uses message as its template,
        // independently of the string.Format result sent to Sentry.
        _logger.LogError(exception, message, args);
    }

    Task IBugReporter<TType>.ProcessAsync(Exception exception, string message, params object[] args)
    {
        self.Process(exception, message, args);
        return Task.CompletedTask;
    }

    Task IBugReporterChannel<TType>.ProcessAsync(Exception exception, string message, params object[] args)
    {
        return self.ProcessAsync(exception, message, args);
    }
}
