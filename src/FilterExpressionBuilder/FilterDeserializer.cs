/*
 * Turns a JSON filter description into a tree of filtering segments. An object with an "operator"
 * key becomes a logical node, and its "expressions" array is parsed recursively. An object without
 * that key becomes a comparison leaf built from "property", "sign" and "value", each read as a
 * string.
 */
using Cyvatra.Libraries.CSharp.Server.FilterExpressionBuilder.ExpressionsSegments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Cyvatra.Libraries.CSharp.Server.FilterExpressionBuilder;

public static class FilterDeserializer<TSource> {
    public static IFilteringExpression<TSource> Deserialize(string json) {
        if (string.IsNullOrWhiteSpace(json)) {
            return null;
        }

        JToken jsonFilter = JToken.Parse(json);
        // A token with no children, such as {} or [], yields an and-node with no children, which
        // later builds an always-true predicate. Blank or null input returns null instead.
        if (!jsonFilter.HasValues || jsonFilter.First == null) {
            return new LogicalSegment<TSource>(null);
        }
        
        return Deserialize(jsonFilter);
    }
    
    private static IFilteringExpression<TSource> Deserialize(JToken token) {
        if (token["operator"] == null) {
            return new СomparativeSegment<TSource>(token["property"].Value<string>(),
                                                          token["sign"].Value<string>(),
                                                          token["value"].Value<string>());
        }
        
        var expressions = new List<IFilteringExpression<TSource>>();
        foreach (JToken group in token["expressions"].Children()) {
            expressions.Add(Deserialize(group));
        }
        return new LogicalSegment<TSource>(token["operator"].Value<string>(),
                                           expressions.ToArray());
    }
}
