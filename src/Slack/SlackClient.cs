/*
 * Posts Slack messages to one webhook URL through a PostAsJsonAsync extension. It uses a single
 * HttpClient that lives only for the duration of the call.
 */
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.Slack.Models;

namespace Cyvatra.Libraries.CSharp.Server.Slack;

public class SlackClient
{
    public SlackClient(string url)
    {
        Url = url;
    }

    public string Url { get; }

    public Task Send(SlackMessage message) => Send(new[] { message });

    public async Task Send(IEnumerable<SlackMessage> messages)
    {
        using var client = new HttpClient();

        // Messages are sent one after another, each awaited before the next. An exception stops
        // the remaining posts.
        foreach (SlackMessage message in messages)
        {
            await client.PostAsJsonAsync(Url, message);
        }
    }
}
