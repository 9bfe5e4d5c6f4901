/*
 * Holds a single Slack reporter configuration. It is built from a hook and app name, taken as
 * given, or converted from one of the configuration interfaces. Each New call returns a fresh
 * Slack-backed exception report channel that uses it.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Slack;

namespace Cyvatra.Libraries.CSharp.Server.Slack
{
    /// <summary>
    ///     Slack bug reporter
    /// </summary>
    public class SlackBugReporterFactory
    {
        /// <summary>
        ///     Configuration
        /// </summary>
        private readonly SlackBugReporterConfiguration configuration;

        /// <summary>
        ///     Slack bug reporter construction
        /// </summary>
        /// <param name="hook">Application hook</param>
        /// <param name="appName">Application name</param>
        public SlackBugReporterFactory(string hook, string appName)
        {
            // The configuration is built once here, so every reporter from New reuses it instead
            // of rebuilding it per call.
            configuration = new SlackBugReporterConfiguration(hook, appName);
        }

        /// <summary>
        ///     Slack bug reporter construction
        /// </summary>
        /// <param name="configuration">Configuration</param>
        public SlackBugReporterFactory(SlackBugReporterConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public SlackBugReporterFactory(ISlackBugReporterConfiguration configuration)
        {
            // Converts the interface into the concrete configuration type that the reporter and
            // renderer constructors take.
            this.configuration = new SlackBugReporterConfiguration(configuration);
        }

        public SlackBugReporterFactory(IExtendedSlackBugReporterConfiguration configuration)
        {
            this.configuration = new SlackBugReporterConfiguration(configuration);
        }


        /// <summary>
        /// Each call creates a separate reporter with its own Slack client and renderer, all built
        /// from this configuration.
        /// </summary>
        public IExceptionReportChannel New() => new SlackBugReporter(configuration);
    }
}
