using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Console;

namespace Microsoft.Extensions.DependencyInjection;

public static class ConsoleBugReporterExtension
{
    /// <summary>
    /// Flags are tested bit by bit; both bits register the reporter under both services, neither
    /// bit registers nothing.
    /// </summary>
    public static IServiceCollection AddConsoleReporter(this IServiceCollection services,
        ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        if ((flags & ReporterTypeFlags.Independent) != 0)
        {
            services.AddTransient<IBugReporter, ConsoleBugReporter>();
        }

        if ((flags & ReporterTypeFlags.Channel) != 0)
        {
            services.AddTransient<IExceptionReportChannel, ConsoleBugReporter>();
        }

        return services;
    }
}
