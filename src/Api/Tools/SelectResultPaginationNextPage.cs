using Newtonsoft.Json;
// ReSharper disable RedundantSuppressNullableWarningExpression

namespace Cyvatra.Libraries.CSharp.Server.Api.Tools;

/// <summary>
///     Represents information about the next page in the pagination system
/// </summary>
public class SelectResultPaginationNextPage
{
    #region Constructors

    public SelectResultPaginationNextPage(long page, long take, long skip)
    {
        // The next page moves forward by exactly one page from the current offset. Page 3, take
        // 10, skip 20 gives page 4, take 10, skip 30.
        Page = page + 1;
        Take = take;
        Skip = skip + take;
    }

    #endregion

    #region Properties

    /// <summary>
    ///     Gets or sets the number of the next page
    /// </summary>
    [JsonProperty("page")]
    public long Page { get; set; }

    /// <summary>
    ///     Gets or sets the number of records per page.
    /// </summary>
    [JsonProperty("take")]
    public long Take { get; set; }

    /// <summary>
    ///     Gets or sets the offset from which to take records
    /// </summary>
    [JsonProperty("skip")]
    public long Skip { get; set; }

    #endregion
}
