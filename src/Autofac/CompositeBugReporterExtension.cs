/*
 * Registers the composite bug reporter in an Autofac container builder as the IBugReporter
 * service, then returns the same builder so registrations can be chained.
 */
using Autofac;
using Cyvatra.Libraries.CSharp.Abstractions.Reports;

namespace Autofac;

public static class CompositeBugReporterExtension
{
    public static ContainerBuilder AddCompositeReporter(this ContainerBuilder container)
    {
        container
            .RegisterType<Cyvatra.Libraries.CSharp.Server.Reporters.Composite.CompositeBugReporter>()
            .As<IBugReporter>()
            ;

        return container;
    }
}
