/*
 * Exercises the query storage, which holds a sequence cut into pages of a fixed size under a Guid
 * id. The tests walk the pages and check what a read past the last page returns. They also look
 * containers up by id or id text, and check the preview's expiry in Unix seconds, including after
 * a JSON round trip.
 */
using Cyvatra.Libraries.CSharp.Server.Queries.Implementations;
using Cyvatra.Libraries.CSharp.Server.Queries.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Queries.Interfaces.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Utilities;

/// <summary>
/// Stored queries.
/// </summary>
public class QueriesTests
{
    [Fact]
    public void StoredQueryPagesThroughItsElements()
    {
        IQueriesStorage storage = new QueriesStorage();
        var container = storage.Add(Enumerable.Range(1, 25), 10);

        // The three reads return consecutive pages starting at 1, 11 and 21 with lengths 10, 10
        // and 5, the last holding the remaining 25 - 20 = 5 elements.
        var pages = new[] { container.Next, container.First, container.Next }.Select(q => q.Data.ToArray()).ToArray();
        // A fourth read falls past the end and returns empty data with zero selected.
        var pastTheEnd = container.Next;
        // After Reset, the next read starts again at page 1; its navigation serializes with
        // snake_case names, and 25 elements in pages of 10 give ceil(25 / 10) = 3 pages.
        container.Reset();
        var again = container.Next;

        Assert.Equal(new[] { 1, 11, 21 }, pages.Select(p => p[0]));
        Assert.Equal(new[] { 10, 10, 5 }, pages.Select(p => p.Length));
        Assert.Empty(pastTheEnd.Data);
        Assert.Equal(0, pastTheEnd.Navigation.CountOfSelected);
        Assert.Equal(Enumerable.Range(1, 10), again.Data);
        Assert.Equal(
            JObject.Parse("{\"take\":10,\"page\":1,\"all_elements\":25,\"all_pages\":3}").ToString(),
            JObject.FromObject(again.Navigation).ToString());
    }

    [Fact]
    public void StoredQueryStopsAtTheEndOfAnExactMultipleOfThePageSize()
    {
        IQueriesStorage storage = new QueriesStorage();
        var container = storage.Add(Enumerable.Range(1, 20), 10);
        // Two reads use up exactly 20 elements; the expiry is captured afterwards to show that
        // reads past the end leave it unchanged.
        _ = new[] { container.Next, container.Next };
        var expiry = container.ExpirationTime;

        var third = container.Next;
        var fourth = container.Next;

        Assert.Empty(third.Data);
        Assert.Equal(expiry, container.ExpirationTime);
        // The fourth read still reports page 3, so further reads past the end do not keep counting
        // pages.
        Assert.Equal(3, fourth.Navigation.CurrentPage);
    }

    [Fact]
    public void StoredQueriesAreFoundByIdAndPreviewedUntilTheyExpire()
    {
        IQueriesStorage storage = new QueriesStorage();
        var container = storage.Add(new[] { "a", "b" }, 1);

        // Clearing expired queries right after Add must keep the fresh container, which the
        // lookups below confirm.
        storage.ClearExpired();
        var preview = container.Preview();
        var read = JsonConvert.DeserializeObject<QueryPreview>(JsonConvert.SerializeObject(preview));

        Assert.Same(container, storage.Find<string>(container.Id));
        Assert.Same(container, storage.Find<string>(container.Id.ToString()));
        // Find matches both the id and the element type: the right id asked for as int returns
        // null, and text that is not a Guid returns null instead of throwing.
        Assert.Null(storage.Find<int>(container.Id));
        Assert.Null(storage.Find<string>("not a guid"));
        Assert.True(container.IsActual());
        Assert.False(container.IsExpiry());
        Assert.Equal(container.Id, preview.Id);
        Assert.Equal(new DateTimeOffset(container.ExpirationTime).ToUnixTimeSeconds(), preview.ExpirationTime);
        // The expiry should lie about ten minutes ahead; the range from 590 to 600 seconds allows
        // for time passing during the test.
        Assert.InRange(preview.ExpirationTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 590, 600);
        Assert.Equal((preview.Id, preview.ExpirationTime), (read.Id, read.ExpirationTime));
    }
}
