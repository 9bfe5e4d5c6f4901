/*
 * The JSON body of a Slack webhook post. It carries the text, a list of attachments, a Markdown
 * flag, and optional channel, username and icon overrides that Newtonsoft.Json leaves out when
 * they are null.
 */
using Newtonsoft.Json;

namespace Cyvatra.Libraries.CSharp.Server.Slack.Models;

public class SlackMessage
{
    /// <summary>
    /// Channel, Username and the icon fields stay null here, so a plain message serializes without
    /// them.
    /// </summary>
    public SlackMessage()
    {
        Text = string.Empty;
        Attachments = new List<SlackAttachment>();
        MarkDown = true;
    }

    public SlackMessage(string text) : this()
    {
        Text = text;
    }

    /// <summary>
    /// Text stays empty in this form, so the attachments carry the whole content of the message.
    /// </summary>
    public SlackMessage(params SlackAttachment[] attachments) : this()
    {
        foreach (SlackAttachment attachment in attachments)
        {
            Attachments.Add(attachment);
        }
    }

    [JsonProperty("channel", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Channel { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("attachments")]
    public List<SlackAttachment> Attachments { get; set; }

    /// <summary>
    /// This property has no DefaultValueHandling setting, so it is serialized even when false.
    /// </summary>
    [JsonProperty("mrkdwn")]
    public bool MarkDown { get; set; }

    [JsonProperty("username", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Username { get; set; }

    [JsonProperty("icon_emoji", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string IconEmoji { get; set; }

    [JsonProperty("icon_url", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string IconUrl { get; set; }
}
