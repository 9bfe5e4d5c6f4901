/*
 * A Slack attachment model serialized with Newtonsoft.Json. The default constructor sets empty
 * strings and marks the text field for Markdown formatting.
 */
using Newtonsoft.Json;

namespace Cyvatra.Libraries.CSharp.Server.Slack.Models;

public class SlackAttachment
{
    public SlackAttachment()
    {
        Text = string.Empty;
        Fallback = string.Empty;
        Color = string.Empty;
        MarkDownIn = new[] { "text" };
    }

    /// <summary>
    /// Omitted color and fallback arguments become null here, and DefaultValueHandling.Ignore
    /// leaves null values out of the JSON. The empty strings set by the parameterless constructor
    /// are not default values, so those are still written.
    /// </summary>
    public SlackAttachment(string text, string color = null, string fallback = null) : this()
    {
        Text = text;
        Color = color;
        Fallback = fallback;
    }

    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("fallback", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Fallback { get; set; }

    [JsonProperty("color", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Color { get; set; }

    [JsonProperty("mrkdwn_in")]
    public IEnumerable<string> MarkDownIn { get; set; }
}
