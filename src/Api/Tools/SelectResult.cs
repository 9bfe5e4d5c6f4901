using Cyvatra.Libraries.CSharp.Abstractions.Api;
using Newtonsoft.Json;

namespace Cyvatra.Libraries.CSharp.Server.Api.Tools;

/// <summary>
///     Represents the result of a select query with pagination information
/// </summary>
public class SelectResult<T>
{
    #region Constructors

    /// <summary>
    /// Elements starts as an empty array, so a result serializes "elements" as [] rather than null
    /// unless a builder overwrites it.
    /// </summary>
    public SelectResult()
    {
        // Pagination stays null unless a builder fills it, and it is serialized as null.
        Pagination = null;
        Elements = Array.Empty<T>();
    }

    #endregion

    #region Properties

    /// <summary>
    ///     Gets or sets the pagination information for the select result
    /// </summary>
    [JsonProperty("pagination")]
    public SelectResultPagination? Pagination { get; set; }

    /// <summary>
    ///     Gets or sets the elements available in the select result
    /// </summary>
    [JsonProperty("elements")]
    public IEnumerable<T> Elements { get; set; }

    #endregion
}
