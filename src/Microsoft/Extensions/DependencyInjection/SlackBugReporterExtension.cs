/*
 * Registers Slack bug reporters in Microsoft dependency injection. Each public overload wraps its
 * settings in a SlackBugReporterFactory. The private overload then adds transient factory
 * registrations for IBugReporter, IExceptionReportChannel, or both, depending on the flag bits,
 * and returns the collection for chaining.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Slack;

namespace Microsoft.Extensions.DependencyInjection;

public static class SlackBugReporterExtension
{
    public static IServiceCollection AddSlackReporter(this IServiceCollection services, string hook, string appName,
        ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        var factory = new SlackBugReporterFactory(hook, appName);
        return AddSlackReporter(services, factory, flags);
    }

    /// <summary>
    /// The factory keeps the passed configuration object itself. Edits made to it after
    /// registration therefore apply to every reporter that is resolved later.
    /// </summary>
    public static IServiceCollection AddSlackReporter(this IServiceCollection services,
        SlackBugReporterConfiguration configuration, ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        var factory = new SlackBugReporterFactory(configuration);
        return AddSlackReporter(services, factory, flags);
    }

    public static IServiceCollection AddSlackReporter(this IServiceCollection services,
        ISlackBugReporterConfiguration configuration, ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        var factory = new SlackBugReporterFactory(configuration);
        return AddSlackReporter(services, factory, flags);
    }

    public static IServiceCollection AddSlackReporter(this IServiceCollection services,
        IExtendedSlackBugReporterConfiguration configuration, ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        var factory = new SlackBugReporterFactory(configuration);
        return AddSlackReporter(services, factory, flags);
    }

    /// <summary>
    /// The registrations are transient and use a lambda over one shared factory, so every
    /// resolution constructs a new SlackBugReporter. With both flags set, IBugReporter and
    /// IExceptionReportChannel resolve to different instances.
    /// </summary>
    private static IServiceCollection AddSlackReporter(this IServiceCollection services,
        SlackBugReporterFactory factory, ReporterTypeFlags flags = ReporterTypeFlags.Independent)
    {
        // The flag bits are tested separately. Combined flags give two registrations, and a value
        // with neither bit set gives none.
        if ((flags & ReporterTypeFlags.Independent) != 0)
        {
            services.AddTransient<IBugReporter>(_ => factory.New());
        }

        if ((flags & ReporterTypeFlags.Channel) != 0)
        {
            services.AddTransient<IExceptionReportChannel>(_ => factory.New());
        }

        return services;
    }
}
