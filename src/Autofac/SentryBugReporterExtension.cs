/*
 * Registers SentryBugReporter in an Autofac builder as IBugReporter and/or
 * IExceptionReportChannel, depending on the flag bits, and returns the builder for chaining.
 */
using Autofac;
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Sentry;

namespace Autofac;

public static class SentryBugReporterExtension
{
    public static ContainerBuilder AddSentryReporter(this ContainerBuilder container,
        ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        if ((flags & ReporterTypeFlags.Independent) != 0)
        {
            container.RegisterType<SentryBugReporter>().As<IBugReporter>();
        }

        // This check is independent of the one above, so combined flags give two separate
        // registrations of the same type.
        if ((flags & ReporterTypeFlags.Channel) != 0)
        {
            container.RegisterType<SentryBugReporter>().As<IExceptionReportChannel>();
        }

        return container;
    }
}
