/*
 * Holds the Slack reporter settings: the webhook, the app name, and optional channel, username and
 * icon overrides. The constructors chain so that Hook is always set first. AppName defaults to
 * empty, and the four optional fields stay null unless an extended configuration supplies them.
 */
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Slack;

public class SlackBugReporterConfiguration
{
    /// <summary>
    /// Optional fields start as null so that the Slack message models can leave them out of the
    /// JSON.
    /// </summary>
    public SlackBugReporterConfiguration(string hook)
    {
        Hook = hook;
        AppName = string.Empty;
        Channel = null;
        Username = null;
        IconEmoji = null;
        IconUrl = null;
    }

    public SlackBugReporterConfiguration(string hook, string appName) : this(hook)
    {
        AppName = appName;
    }

    public SlackBugReporterConfiguration(ISlackBugReporterConfiguration configuration)
        : this(configuration.Hook, configuration.AppName)
    {
    }

    /// <summary>
    /// The cast routes the call to the ISlackBugReporterConfiguration constructor, so Hook and
    /// AppName are copied before the extended fields below. Without the cast, overload resolution
    /// would pick this same constructor.
    /// </summary>
    public SlackBugReporterConfiguration(IExtendedSlackBugReporterConfiguration configuration)
        : this(configuration as ISlackBugReporterConfiguration)
    {
        Channel = configuration.Channel;
        Username = configuration.Username;
        IconEmoji = configuration.IconEmoji;
        IconUrl = configuration.IconUrl;
    }

    public string Hook { get; set; }

    public string AppName { get; set; }

    public string Channel { get; set; }

    public string Username { get; set; }

    public string IconEmoji { get; set; }

    public string IconUrl { get; set; }
}
