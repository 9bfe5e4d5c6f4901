using System.Text;
using Newtonsoft.Json;

namespace Cyvatra.Libraries.CSharp.Extensions;

public static class HttpClientExtend
{
    /// <summary>
    /// Posts the value as JSON written by Newtonsoft, so its JsonProperty names are kept.
    /// </summary>
    public static Task<HttpResponseMessage> PostAsJsonAsync<T>(this HttpClient client, string url, T value)
    {
        var content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");
        return client.PostAsync(url, content);
    }
}
