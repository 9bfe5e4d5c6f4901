/*
 * Turns a text filter made of a field, an operator and a value into a predicate over TSource. The
 * field is looked up in a PropertiesStorage and its value is read through the stored getter. On
 * every evaluation, the text value is converted to the field's declared type. The sign of
 * CompareTo then decides the result, and an operator outside the six supported ones yields a
 * predicate that is always false.
 */
using System.Linq.Expressions;



namespace Cyvatra.Libraries.CSharp.Server.FilterExpressionBuilder.ExpressionsSegments;



public class СomparativeSegment<TSource> : IFilteringExpression<TSource>
{


    public СomparativeSegment(string field, string sign, string value)
    {
        Field = field;
        Sign  = sign;
        Value = value;
    }



    public string Field { get; }
    public string Sign  { get; }
    public string Value { get; }



    public Expression<Func<TSource, bool>> BuildExpression(PropertiesStorage<TSource> properties)
    {
        switch (Sign)
        {
            case "==": return x => WrapAndCompare(x, properties, r => r == 0);
            case "!=": return x => WrapAndCompare(x, properties, r => r != 0);
            case ">":  return x => WrapAndCompare(x, properties, r => r > 0);
            case ">=": return x => WrapAndCompare(x, properties, r => r >= 0);
            case "<":  return x => WrapAndCompare(x, properties, r => r < 0);
            case "<=": return x => WrapAndCompare(x, properties, r => r <= 0);
            default:   return x => false;
        }
    }



    private bool WrapAndCompare(TSource source, PropertiesStorage<TSource> properties, Func<int, bool> comparer)
    {
        int? result = CompareTo(source, properties);

        if (!result.HasValue)
            return false;

        return comparer.Invoke(result.Value);
    }

    /// <summary>
    /// Returns null when the field is unknown, its getter throws or the value does not convert to
    /// the field's type, which makes every comparison false.
    /// </summary>
    private int? CompareTo(TSource source, PropertiesStorage<TSource> properties)
    {
        PropertiesStorage<TSource>.Container? property = properties[Field];

        if (property is null)
            return null;

        object? field = null;

        try      { field = property.Getter.Invoke(source); }
        catch    { return null; }

        object? value = null;

        try      { value = ParseValue(property.Type); }
        catch    { return null; }

        // For field 5 and value "3" on an int, 5.CompareTo(3) is positive, so ">" holds and "<="
        // does not.
        if (field is not null)
            return ((IComparable)field).CompareTo(value);

        // With a null field, the value is compared to null and the sign is flipped, so the result
        // still reads as field versus value. When both are null the result is 0, so "==" with
        // "null" matches.
        if (value is not null)
            return -1 * ((IComparable)value).CompareTo(field);

        return 0;
    }

    private object? ParseValue(Type type)
    {
        if (Value == "null" || Value is null)
            return null;

        // Dates are given as Unix seconds in UTC, so "0" becomes the Unix epoch and each 86400
        // adds one day.
        if (type == typeof(DateTime?) || type == typeof(DateTime))
        { 
            long seconds = Convert.ToInt64(Value);
            return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
        }


        // Nullable fields convert to their underlying type, because ChangeType cannot target
        // Nullable<T> directly.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            return Convert.ChangeType(Value, type.GetGenericArguments()[0]);

        
        return Convert.ChangeType(Value, type);
    }


}
