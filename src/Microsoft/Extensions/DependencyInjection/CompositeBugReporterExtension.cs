using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters.Composite;

namespace Microsoft.Extensions.DependencyInjection;

public static class CompositeBugReporterExtension
{
    /// <summary>
    /// Transient: every resolve of IBugReporter builds a new composite.
    /// </summary>
    public static IServiceCollection AddCompositeReporter(this IServiceCollection services)
    {
        services.AddTransient<IBugReporter, CompositeBugReporter>();
        return services;
    }
}
