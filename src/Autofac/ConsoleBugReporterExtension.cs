/*
 * Registers ConsoleBugReporter in an Autofac builder as IBugReporter, as IExceptionReportChannel,
 * or as both, depending on which bits of the flags argument are set, and returns the builder for
 * chaining.
 */
using Autofac;
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Console;

namespace Autofac;

public static class ConsoleBugReporterExtension
{
    public static ContainerBuilder AddConsoleReporter(this ContainerBuilder container,
        ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        // Each bit is tested on its own, so Independent and Channel together add two separate
        // registrations. A value with neither bit set adds nothing.
        if ((flags & ReporterTypeFlags.Independent) != 0)
        {
            container
                .RegisterType<ConsoleBugReporter>()
                .As<IBugReporter>()
                ;
        }

        if ((flags & ReporterTypeFlags.Channel) != 0)
        {
            container
                .RegisterType<ConsoleBugReporter>()
                .As<IExceptionReportChannel>()
                ;
        }

        return container;
    }
}
