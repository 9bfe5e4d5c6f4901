/*
 * Registers the Sentry reporter as a direct reporter, as a channel for the composite reporter, or
 * both, according to flags; the default argument passes Independent.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Sentry;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Extensions.DependencyInjection;

public static class SentryBugReporter_Extensions
{
    public static IServiceCollection AddSentryReporter(this IServiceCollection services,
        ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        if (flags.HasFlag(ReporterTypeFlags.Independent))
        {
            services.AddTransient<IBugReporter, SentryBugReporter>();
            services.AddTransient(typeof(IBugReporter<>), typeof(SentryBugReporter<>));
        }

        // These channel registrations are what CompositeBugReporter<T> receives through its
        // IEnumerable<IBugReporterChannel<T>> constructor parameter.
        if (flags.HasFlag(ReporterTypeFlags.Channel))
        {
            services.AddTransient<IExceptionReportChannel, SentryBugReporter>();
            services.AddTransient(typeof(IBugReporterChannel<>), typeof(SentryBugReporter<>));
        }

        return services;
    }
}
