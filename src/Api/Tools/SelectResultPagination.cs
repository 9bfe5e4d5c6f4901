using Newtonsoft.Json;
// ReSharper disable RedundantSuppressNullableWarningExpression

namespace Cyvatra.Libraries.CSharp.Server.Api.Tools;

/// <summary>
///     Represents the pagination information for a select result.
/// </summary>
public class SelectResultPagination
{
    #region Constructors

    public SelectResultPagination(long totalCount, long take, long skip)
    {
        // These are clamped again because the constructor is public and can be called without
        // PrepareTake/PrepareSkip. Take >= 1 avoids division by zero.
        take = Math.Max(take, 1);
        skip = Math.Max(skip, 0);

        // This is the item count on this page. For example, total 25, take 10, skip 20 gives
        // min(10, 5) = 5. A skip past the end gives 0.
        Count = Math.Min(take, Math.Max(0, totalCount - skip));
        TotalCount = totalCount;
        // Page is 1-based and uses integer division. Skip 20, take 10 gives page 3. Skip 15, take
        // 10 also gives page 2.
        Page = skip / take + 1;
        // This is ceiling division. Total 25, take 10 gives 25/10 = 2, and the remainder 5 adds 1
        // for 3 pages. A total of 0 gives 0 pages.
        TotalPages = TotalCount / take;

        if (TotalCount % take > 0)
        {
            TotalPages++;
        }

        // NextPage is always filled, even on or after the last page. Callers must compare Page
        // with TotalPages to know whether more data exists.
        NextPage = new SelectResultPaginationNextPage(Page, take, skip);
    }

    #endregion

    #region Properties

    /// <summary>
    ///     Gets or sets the number of elements in the current page
    /// </summary>
    [JsonProperty("count")]
    public long Count { get; set; }

    /// <summary>
    ///     Gets or sets the total count of elements in the table
    /// </summary>
    [JsonProperty("total_count")]
    public long TotalCount { get; set; }

    /// <summary>
    ///     Gets or sets the page number of the current pagination
    /// </summary>
    [JsonProperty("page")]
    public long Page { get; set; }

    /// <summary>
    ///     Gets or sets the total number of pages based on the pagination settings
    /// </summary>
    [JsonProperty("total_pages")]
    public long TotalPages { get; set; }

    /// <summary>
    ///     Gets or sets information about the next page in the pagination
    /// </summary>
    [JsonProperty("next_page")]
    public SelectResultPaginationNextPage NextPage { get; set; }

    #endregion
}
