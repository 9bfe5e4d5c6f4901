/*
 * Maps filter property names to typed getters on TSource. Filter segments look a name up here to
 * read that value from an element and learn its declared type.
 */
using System;
using System.Collections.Generic;
using System.Transactions;

namespace Cyvatra.Libraries.CSharp.Server.FilterExpressionBuilder;

public class PropertiesStorage<TSource> {
    private SortedDictionary<string, Container> properties;

    public PropertiesStorage() {
        properties = new SortedDictionary<string, Container>();
    }

    public PropertiesStorage<TSource> AddFilterProperty<TProperty>(string name, Func<TSource, TProperty> getter) {
        var container = new Container(typeof(TProperty), x => getter.Invoke(x));
        // Names are stored lowercased and Field lowercases its key, so lookup ignores case. Adding
        // a name that differs only in case throws from SortedDictionary.Add. Returning this allows
        // chained registration.
        properties.Add(name.ToLower(), container);
        return this;
    }

    internal Container Field(string field) {
        // Null, empty or unregistered names give null rather than throwing.
        if (string.IsNullOrEmpty(field)) return null;

        properties.TryGetValue(field.ToLower(), out Container container);
        return container;
    }

    internal Container this[string key] => Field(key);

    internal class Container {
        public Type                Type   { get; }
        public Func<TSource, object> Getter { get; }

        internal Container(Type type, Func<TSource, object> getter) {
            Type = type;
            Getter = getter;
        }
    }
}
