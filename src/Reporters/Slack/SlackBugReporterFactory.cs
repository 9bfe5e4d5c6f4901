/*
 * Keeps one SlackBugReporterConfiguration and builds a new Slack reporter from it on each New
 * call. The string and interface constructors create a fresh configuration. The class constructor
 * keeps the caller's object, so later edits to that object reach reporters created afterwards.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Slack;

public class SlackBugReporterFactory
{
    private readonly SlackBugReporterConfiguration configuration;

    public SlackBugReporterFactory(string hook, string appName)
    {
        configuration = new SlackBugReporterConfiguration(hook, appName);
    }

    public SlackBugReporterFactory(SlackBugReporterConfiguration configuration)
    {
        this.configuration = configuration;
    }

    public SlackBugReporterFactory(ISlackBugReporterConfiguration configuration)
    {
        this.configuration = new SlackBugReporterConfiguration(configuration);
    }

    public SlackBugReporterFactory(IExtendedSlackBugReporterConfiguration configuration)
    {
        this.configuration = new SlackBugReporterConfiguration(configuration);
    }

    /// <summary>
    /// The declared return type is the channel interface, but the object returned also implements
    /// IBugReporter.
    /// </summary>
    public IExceptionReportChannel New() => new SlackBugReporter(configuration);
}
