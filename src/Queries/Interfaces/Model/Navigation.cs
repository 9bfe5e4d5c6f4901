/*
 * Paging metadata serialized with each page: the count on this page, the page number, the total
 * element count and the total page count.
 */
using Newtonsoft.Json;
using System;

namespace Cyvatra.Libraries.CSharp.Server.Queries.Interfaces.Model;

public class Navigation {
    [JsonProperty("take")]
    public int CountOfSelected { get; }
    /// <summary>
    /// One-based page number derived from the offset. For example, 20 skipped at 10 per page gives
    /// (20 + 10) / 10 = 3.
    /// </summary>
    [JsonProperty("page")] 
    public int CurrentPage { get => (skipped + elementsPerPage) / elementsPerPage; }

    [JsonProperty("all_elements")]
    public int ElementsInQuery { get; }

    [JsonProperty("all_pages")]
    public int CountOfPages {
        get {
            // Rounds up. For example, 25 elements at 10 per page give 2 whole pages plus a
            // remainder, so 3 pages.
            int count = ElementsInQuery / elementsPerPage;
            return ElementsInQuery % elementsPerPage == 0 ? count : ++count;
        }
    }

    private int elementsPerPage;
    private int skipped;

    public Navigation() {
        elementsPerPage  = 1;
        skipped          = 0;
        ElementsInQuery = 0;
    }

    public Navigation(int selectedCount, int elementsPerPage, int skipped, int elementsInQuery) {
        CountOfSelected   = selectedCount;
        // Clamping to at least 1 keeps CurrentPage and CountOfPages from dividing by zero.
        this.elementsPerPage             = Math.Max(elementsPerPage, 1);
        this.skipped                     = skipped;
        ElementsInQuery                  = elementsInQuery;
    }
}
