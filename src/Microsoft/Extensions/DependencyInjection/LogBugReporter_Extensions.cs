/*
 * Registers the logging reporter under the direct reporter interfaces, the channel interfaces, or
 * both, depending on which bits of flags are set.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Log;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Extensions.DependencyInjection;

public static class LogBugReporter_Extensions
{
    public static IServiceCollection AddLogReporter(this IServiceCollection services, ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        // When a single service is resolved, the last AddTransient for it wins. The order of
        // Add*Reporter calls therefore decides which Independent reporter IBugReporter<T> yields,
        // while IEnumerable resolution still returns all of them.
        if (flags.HasFlag(ReporterTypeFlags.Independent))
        {
            services.AddTransient<IBugReporter, LogBugReporter>();
            services.AddTransient(typeof(IBugReporter<>), typeof(LogBugReporter<>));
        }

        if (flags.HasFlag(ReporterTypeFlags.Channel))
        {
            services.AddTransient<IExceptionReportChannel, LogBugReporter>();
            services.AddTransient(typeof(IBugReporterChannel<>), typeof(LogBugReporter<>));
        }

        return services;
    }
}
