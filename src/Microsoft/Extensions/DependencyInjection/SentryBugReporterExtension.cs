using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Sentry;

namespace Microsoft.Extensions.DependencyInjection;

public static class SentryBugReporterExtension
{
    /// <summary>
    /// Each set bit adds its own transient registration, so IBugReporter and
    /// IExceptionReportChannel resolve to separate instances.
    /// </summary>
    public static IServiceCollection AddSentryReporter(this IServiceCollection services,
        ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        if ((flags & ReporterTypeFlags.Independent) != 0)
        {
            services.AddTransient<IBugReporter, SentryBugReporter>();
        }

        if ((flags & ReporterTypeFlags.Channel) != 0)
        {
            services.AddTransient<IExceptionReportChannel, SentryBugReporter>();
        }

        return services;
    }
}
