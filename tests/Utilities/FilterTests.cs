/*
 * Checks that filters deserialized from JSON compile to predicates over six fixed items, comparing
 * rank, name and creation time through a PropertiesStorage. Property and operator names match in
 * any case here. Unknown properties, signs or operators must select nothing, while an empty object
 * selects everything.
 */
using Cyvatra.Libraries.CSharp.Server.FilterExpressionBuilder;
using Cyvatra.Libraries.CSharp.Server.Tests.Support;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Utilities;

/// <summary>
/// Filters deserialized from JSON.
/// </summary>
public class FilterTests
{
    /// <summary>
    /// Item i has rank i and name item{i} and is created at midnight UTC on day i of one month, so
    /// creation time and rank rise together.
    /// </summary>
    private static readonly Item[] Items = Enumerable.Range(1, 6)
        .Select(i => new Item { Name = $"item{i}", Rank = i, CreatedAt = new DateTime(2026, 1, i, 0, 0, 0, DateTimeKind.Utc) })
        .ToArray();

    private static readonly PropertiesStorage<Item> Properties = new PropertiesStorage<Item>()
        .AddFilterProperty("Rank", i => i.Rank)
        .AddFilterProperty("name", i => i.Name)
        .AddFilterProperty("created", i => i.CreatedAt);

    private static string[] Select(string json)
    {
        // The expression is built against the registered properties and compiled, so the filter
        // runs in memory over the array and not against a database.
        var filter = FilterDeserializer<Item>.Deserialize(json).BuildExpression(Properties).Compile();
        return Items.Where(filter).Select(i => i.Name).ToArray();
    }

    [Fact]
    public void NestedAndOrFilterSelectsTheMatchingItems()
    {
        // Creation time is given as Unix seconds in a string; created at or after day 3 keeps
        // items 3 to 6, and rank at most 4 or name item6 narrows that to items 3, 4 and 6.
        var jan3 = new DateTimeOffset(2026, 1, 3, 0, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();

        var selected = Select($$"""
            {"operator": "and", "expressions": [
                {"property": "created", "sign": ">=", "value": "{{jan3}}"},
                {"operator": "OR", "expressions": [
                    {"property": "rank", "sign": "<=", "value": "4"},
                    {"property": "NAME", "sign": "==", "value": "item6"}
                ]}
            ]}
            """);

        Assert.Equal(new[] { "item3", "item4", "item6" }, selected);
        Assert.Equal(new[] { "item2" }, Select("""{"property": "rank", "sign": "==", "value": "2"}"""));
        Assert.Equal(Items.Length, Select("{}").Length);
    }

    [Fact]
    public void UnknownPropertySignOrOperatorSelectsNothing()
    {
        Assert.Empty(Select("""{"property": "missing", "sign": "==", "value": "1"}"""));
        Assert.Empty(Select("""{"property": "rank", "sign": "~", "value": "1"}"""));
        Assert.Empty(Select("""{"operator": "xor", "expressions": [{"property": "rank", "sign": ">", "value": "0"}]}"""));
        // Blank input yields no filter at all, unlike "{}", which yields one that matches
        // everything.
        Assert.Null(FilterDeserializer<Item>.Deserialize(" "));
    }
}
