/*
 * Registers Slack bug reporters in an Autofac builder. Each public overload turns its form of
 * settings into a SlackBugReporterFactory: a hook and app name, a configuration object, or a
 * configuration interface. The private overload then registers delegates that call the factory's
 * New for the services that the flags select.
 */
using Autofac;
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Slack;

namespace Autofac;

public static class SlackBugReporterExtension
{
    public static ContainerBuilder AddSlackReporter(this ContainerBuilder container, string hook, string appName,
        ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        var factory = new SlackBugReporterFactory(hook, appName);
        return AddSlackReporter(container, factory, flags);
    }

    /// <summary>
    /// The factory keeps this object itself rather than a copy. Property changes made after
    /// registration therefore reach every reporter created later, because SlackReporter reads the
    /// Hook when it is constructed.
    /// </summary>
    public static ContainerBuilder AddSlackReporter(this ContainerBuilder container,
        SlackBugReporterConfiguration configuration, ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        var factory = new SlackBugReporterFactory(configuration);
        return AddSlackReporter(container, factory, flags);
    }

    public static ContainerBuilder AddSlackReporter(this ContainerBuilder container,
        ISlackBugReporterConfiguration configuration, ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        var factory = new SlackBugReporterFactory(configuration);
        return AddSlackReporter(container, factory, flags);
    }

    public static ContainerBuilder AddSlackReporter(this ContainerBuilder container,
        IExtendedSlackBugReporterConfiguration configuration, ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        var factory = new SlackBugReporterFactory(configuration);
        return AddSlackReporter(container, factory, flags);
    }

    /// <summary>
    /// Both lambdas capture the one factory, so every resolution builds a new SlackBugReporter from
    /// the same configuration. This holds under Autofac's default per-dependency lifetime. With
    /// both flags set, the two services never share an instance.
    /// </summary>
    private static ContainerBuilder AddSlackReporter(this ContainerBuilder container,
        SlackBugReporterFactory factory, ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        // The two flag bits are checked independently, and a value with neither bit set registers
        // nothing.
        if ((flags & ReporterTypeFlags.Independent) != 0)
        {
            container.Register(_ => factory.New()).As<IBugReporter>();
        }

        if ((flags & ReporterTypeFlags.Channel) != 0)
        {
            container.Register(_ => factory.New()).As<IExceptionReportChannel>();
        }

        return container;
    }
}
