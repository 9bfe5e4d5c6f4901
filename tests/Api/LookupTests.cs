/*
 * Exercises each way an entity is looked up and what a miss produces: over HTTP through the test
 * app, directly on a repository, on a DbSet and through ApiHelper. The assertions expect the
 * seeded row with id n to be named itemn. The repository and DbSet checks throw
 * HttpErrorResponseException, while ApiHelper throws ApiResponse.
 */
using System.Net;
using Cyvatra.Libraries.CSharp.Server.Api;
using Cyvatra.Libraries.CSharp.Server.Api.Implementations;
using Cyvatra.Libraries.CSharp.Server.Api.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Api.Responses;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Http;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Tests.Support;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Api;

/// <summary>
/// The not-found checks, ApiHelper and paging.
/// </summary>
public class LookupTests
{
    [Fact]
    public async Task ControllerCheckAndFindAnswersTheEntityOrTheProtocols404()
    {
        var client = await TestApp.StartAsync();

        // The test app's seed has id 3 but not 999, so each request takes one branch of the
        // controller's Get.
        var found = await client.GetAsync("/api/items/3");
        var missing = await client.GetAsync("/api/items/999");

        Assert.Equal("item3", (string)JObject.Parse(await found.Content.ReadAsStringAsync())["Name"]);
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        // Over HTTP, the repository's CheckAndFindAsync gives the wording about conditions, not
        // the id wording that CheckAsync gives in the next test.
        Assert.Equal("Not found Item by that conditions.", (string)JObject.Parse(await missing.Content.ReadAsStringAsync())["message"]);
    }

    [Fact]
    public async Task ChecksOnRepositoryAndQueryThrowNotFoundForMissingIds()
    {
        using var db = TestDb.Create();
        // Three items are seeded, and id 9 lies beyond them, so each lookup of 9 has to fail.
        TestDb.Seed(db, 3);
        IReadRepository<Item> repository = new CrudRepository<Item>(db);

        await repository.CheckAsync(2);
        await db.Items.CheckAsync(2);
        Assert.Equal("item2", (await db.Items.CheckAndFindAsync(2)).Name);
        var byRepository = await Assert.ThrowsAsync<HttpErrorResponseException>(() => repository.CheckAsync(9));
        var byQuery = await Assert.ThrowsAsync<HttpErrorResponseException>(() => db.Items.CheckAndFindAsync(9));
        var byQueryPredicate = await Assert.ThrowsAsync<HttpErrorResponseException>(() => db.Items.CheckAndFindAsync(i => i.Name == "x", "no x"));

        // The repository puts "Not found Item" before the id text, the DbSet extension gives the
        // id text alone, and the predicate form uses the message passed in.
        Assert.Equal("Not found Item with ID (#9) not found.", byRepository.Response.Message);
        Assert.Equal("Item with ID (#9) not found.", byQuery.Response.Message);
        Assert.Equal("no x", byQueryPredicate.Response.Message);
        await Assert.ThrowsAsync<HttpErrorResponseException>(() => db.Items.CheckAsync(9));
    }

    [Fact]
    public async Task ApiHelperFindsByIdWithIncludesOrThrowsApiResponse404()
    {
        using var db = TestDb.Create();
        TestDb.Seed(db, 3);
        IApiHelper helper = new ApiHelper(db);

        await helper.CheckAsync<Item>(1);
        var plain = await helper.CheckAndFindAsync<Item>(1);
        // Detaches the item just loaded; otherwise tracking the owner below could fill plain.Owner
        // through relationship fix-up, and the Null check on it would fail.
        db.ChangeTracker.Clear();
        var withFunction = await helper.CheckAndFindAsync<Item>(2, q => q.Include(i => i.Owner));
        var withDefault = await helper.CheckAndFindAsync<Item>(3, true);
        var missing = await Assert.ThrowsAsync<ApiResponse>(() => helper.CheckAndFindAsync<Item>(9));

        Assert.Null(plain.Owner);
        Assert.Equal("owner", withFunction.Owner.Name);
        Assert.Equal("item3", withDefault.Name);
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Assert.ThrowsAsync<ApiResponse>(() => helper.CheckAsync<Item>(9))).StatusCode);
    }

    [Fact]
    public async Task PagingBindsTheQueryStringAndBuildsPagination()
    {
        var client = await TestApp.StartAsync();

        // The app serves 25 items. Skip 20 with take 10 leaves the last five, which makes page 3
        // of 3, and next_page still points on to skip 30.
        var page = JObject.Parse(await client.GetStringAsync("/api/items?skip=20&take=10"));
        // A negative skip is raised to 0 and take is capped at 100, so all 25 items come back on
        // page 1.
        var clamped = JObject.Parse(await client.GetStringAsync("/api/items?skip=-5&take=500"));
        // With need_elements=false, elements is null, but the rows are still counted for the
        // pagination.
        var countOnly = JObject.Parse(await client.GetStringAsync("/api/items?need_elements=false"));

        Assert.Equal(new[] { "item21", "item22", "item23", "item24", "item25" }, page["elements"].Select(e => (string)e));
        Assert.Equal(
            JObject.Parse("{\"count\":5,\"total_count\":25,\"page\":3,\"total_pages\":3,\"next_page\":{\"page\":4,\"take\":10,\"skip\":30}}").ToString(),
            page["pagination"].ToString());
        Assert.Equal(25, clamped["elements"].Count());
        Assert.Equal(1, (int)clamped["pagination"]["page"]);
        Assert.Equal(100, (int)clamped["pagination"]["next_page"]["take"]);
        Assert.Equal(JTokenType.Null, countOnly["elements"].Type);
        Assert.Equal(25, (int)countOnly["pagination"]["total_count"]);
    }
}
