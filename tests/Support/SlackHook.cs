/*
 * Runs a local HTTP endpoint that stands in for a webhook. The constructor finds a free port,
 * starts an HttpListener on it and starts a background loop. The loop parses each request body as
 * JSON into Posts and replies 200 with "ok". Tests call Next to wait for the following post.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Support;

/// <summary>
/// A webhook on 127.0.0.1 that keeps the JSON bodies posted to it and answers "ok".
/// </summary>
public sealed class SlackHook : IDisposable
{
    private readonly HttpListener listener = new();

    public SlackHook()
    {
        // Port 0 makes the OS assign a free loopback port; the probe only reads that number and is
        // stopped so HttpListener can bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/hook/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public string Url { get; }

    public BlockingCollection<JObject> Posts { get; } = new();

    private async Task ServeAsync()
    {
        while (listener.IsListening)
        {
            var context = await listener.GetContextAsync();
            using (var reader = new StreamReader(context.Request.InputStream))
                Posts.Add(JObject.Parse(await reader.ReadToEndAsync()));
            context.Response.StatusCode = 200;
            await context.Response.OutputStream.WriteAsync("ok"u8.ToArray());
            context.Response.Close();
        }
    }

    /// <summary>
    /// Waits up to ten seconds and returns null instead of throwing when nothing arrived, so a test
    /// can assert that no post was sent.
    /// </summary>
    public JObject Next() => Posts.TryTake(out var post, TimeSpan.FromSeconds(10)) ? post : null;

    public void Dispose() => listener.Close();
}
