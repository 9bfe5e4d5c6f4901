using Cyvatra.Libraries.CSharp.Updates.Adapters.Results;
using Cyvatra.Libraries.CSharp.Updates.Partial.Abstractions;
using Cyvatra.Libraries.CSharp.Updates.Partial.Bindings;

namespace Cyvatra.Libraries.CSharp.Updates.Partial;

public static class UpdateContainersExtend
{
    public static Func<T, UpdateResult<T>> UpdateFunc<T>(this IEnumerable<IUpdateContainer> updates)
        => updates.UpdateFunc(new PropertyBindings<T>());

    /// <summary>
    /// Sets each named property to its value, converted to the property's type. When a change names
    /// no writable property, nothing is set and the entity is not updated.
    /// </summary>
    public static Func<T, UpdateResult<T>> UpdateFunc<T>(this IEnumerable<IUpdateContainer> updates, PropertyBindings<T> bindings)
        => entity =>
        {
            var changes = updates.Select(u => (Property: bindings.Find(u.Property), u.Update)).ToArray();
            if (changes.Any(c => c.Property is null || !c.Property.CanWrite))
                return UpdateResult.NotUpdated(entity);

            foreach (var (property, value) in changes)
                property.SetValue(entity, Convert(value, property.PropertyType));

            return UpdateResult.Updated(entity);
        };

    private static object Convert(object value, Type type)
    {
        if (value is null || type.IsInstanceOfType(value))
            return value;

        return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type);
    }
}
