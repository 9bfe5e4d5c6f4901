/*
 * Registers the console reporter according to flags. The Independent bit makes it a direct
 * IBugReporter and IBugReporter<> implementation, and the Channel bit adds it as an
 * IExceptionReportChannel and IBugReporterChannel<>, so a composite reporter also writes to the
 * console.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Console;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Extensions.DependencyInjection;

public static class ConsoleBugReporter_Extensions
{
    public static IServiceCollection AddConsoleReporter(this IServiceCollection services, ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        if (flags.HasFlag(ReporterTypeFlags.Independent))
        {
            services.AddTransient<IBugReporter, ConsoleBugReporter>();
            services.AddTransient(typeof(IBugReporter<>), typeof(ConsoleBugReporter<>));
        }

        // The two bits are checked separately rather than as alternatives, so a value with both
        // set registers both roles.
        if (flags.HasFlag(ReporterTypeFlags.Channel))
        {
            services.AddTransient<IExceptionReportChannel, ConsoleBugReporter>();
            services.AddTransient(typeof(IBugReporterChannel<>), typeof(ConsoleBugReporter<>));
        }

        return services;
    }
}
