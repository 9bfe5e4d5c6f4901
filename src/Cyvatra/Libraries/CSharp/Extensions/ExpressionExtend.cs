/*
 * Joins two predicate expressions over the same type into one with && or ||. The result stays a
 * lambda with a single parameter, so query providers such as EF Core can translate it.
 */
using System.Linq.Expressions;

namespace Cyvatra.Libraries.CSharp.Extensions;

public static class ExpressionExtend
{
    public static Expression<Func<T, bool>> AndAlso<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        => Join(left, right, Expression.AndAlso);

    public static Expression<Func<T, bool>> OrElse<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        => Join(left, right, Expression.OrElse);

    /// <summary>
    /// The right body is moved onto the left parameter, so the result has one parameter and query
    /// providers can translate it.
    /// </summary>
    private static Expression<Func<T, bool>> Join<T>(
        Expression<Func<T, bool>> left,
        Expression<Func<T, bool>> right,
        Func<Expression, Expression, BinaryExpression> join)
    {
        var parameter = left.Parameters[0];
        // Every use of the right lambda's parameter is swapped for the left one's. For x => x.A
        // and y => y.B, AndAlso gives x => x.A && x.B.
        var rightBody = new ParameterReplacer(right.Parameters[0], parameter).Visit(right.Body);
        return Expression.Lambda<Func<T, bool>>(join(left.Body, rightBody), parameter);
    }

    private class ParameterReplacer : ExpressionVisitor
    {
        private readonly ParameterExpression from;
        private readonly ParameterExpression to;

        public ParameterReplacer(ParameterExpression from, ParameterExpression to)
        {
            this.from = from;
            this.to = to;
        }

        /// <summary>
        /// The match is by reference, so only the right lambda's own parameter is replaced and any
        /// other parameter is left as it is.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression node) => node == from ? to : node;
    }
}
