/*
 * Registers the composite reporter as the transient IBugReporter and as the open generic
 * IBugReporter<>, so each closed IBugReporter<T> resolves to a CompositeBugReporter<T> that
 * forwards to every registered IBugReporterChannel<T>; returns the collection for chaining.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Composite;
using Cyvatra.Libraries.CSharp.Server.Reporters.Console;
using Cyvatra.Libraries.CSharp.Server.Reporters.Log;
using Cyvatra.Libraries.CSharp.Server.Reporters.Sentry;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Extensions.DependencyInjection;

public static class CompositeBugReporter_Extensions
{
    public static IServiceCollection AddCompositeReporter(this IServiceCollection services)
    {
        services.AddTransient<IBugReporter, CompositeBugReporter>();
        services.AddTransient(typeof(IBugReporter<>), typeof(CompositeBugReporter<>));

        return services;
    }
}
