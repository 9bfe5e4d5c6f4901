/*
 * Combines child filters into one predicate expression. An "and" node folds its children with
 * AndAlso, starting from an always-true lambda. An "or" node folds them with OrElse, starting from
 * an always-false lambda. Each child builds its own expression from the same PropertiesStorage, so
 * nested nodes recurse down to the leaf comparisons.
 */
using System;
using System.Linq.Expressions;
using Cyvatra.Libraries.CSharp.Extensions;

namespace Cyvatra.Libraries.CSharp.Server.FilterExpressionBuilder.ExpressionsSegments;

public class LogicalSegment<TSource> : IFilteringExpression<TSource> {
    public string             Operator    { get; }
    public IFilteringExpression<TSource>[] Expressions { get; }

    public LogicalSegment(string @operator, params IFilteringExpression<TSource>[] child) {
        Operator    = @operator;
        Expressions = child;
    }

    public Expression<Func<TSource, bool>> BuildExpression(PropertiesStorage<TSource> properties) {
        // A null operator is treated as "and", and the match ignores case. Any other text yields a
        // predicate that rejects every element.
        switch (Operator?.ToLower() ?? "and") {
            case "and": {
                // With no children the seed is returned unchanged, so an empty "and" matches
                // everything and an empty "or" matches nothing.
                Expression<Func<TSource, bool>> expression = _ => true;
                foreach (IFilteringExpression<TSource> filter in Expressions) {
                    expression = expression.AndAlso(filter.BuildExpression(properties));
                }
                return expression;
            }
            case "or": {
                Expression<Func<TSource, bool>> expression = _ => false;
                foreach (IFilteringExpression<TSource> filter in Expressions) {
                    expression = expression.OrElse(filter.BuildExpression(properties));
                }
                return expression;   
            }
            default: return _ => false;
        }
    }
}
