using System.Linq.Expressions;
using System.Reflection;

namespace Cyvatra.Libraries.CSharp.Updates.Partial.Bindings;

/// <summary>
/// Which entity property an update's name sets. A name with no binding sets the property of that
/// name, ignoring case.
/// </summary>
public class PropertyBindings<T>
{
    private readonly Dictionary<string, PropertyInfo> bindings = new(StringComparer.OrdinalIgnoreCase);

    public PropertyBindings<T> Bind<TProperty>(string name, Expression<Func<T, TProperty>> property)
    {
        bindings[name] = (PropertyInfo)((MemberExpression)property.Body).Member;
        return this;
    }

    internal PropertyInfo Find(string name)
    {
        if (name is null) return null;
        if (bindings.TryGetValue(name, out var property)) return property;
        return typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
    }
}
