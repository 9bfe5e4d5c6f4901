/*
 * Collects sort keys in call order, each with its direction, for later use by the ordering
 * extensions. Callers add keys through OrderBy, OrderByDescending or Add, check Any before
 * ordering, and call Build to get the keys.
 */
using System.Linq.Expressions;

using Cyvatra.Libraries.CSharp.Server.Contexts.Tools.Abstractions;



namespace Cyvatra.Libraries.CSharp.Server.Contexts.Tools;



public class OrderBySelectorsContainer<T>
{


    private readonly List<IOrderBySelector<T>>  selectors;


    public OrderBySelectorsContainer()
    {
        selectors = new List<IOrderBySelector<T>>();
    }



    public bool Any => selectors.Any();



    public void OrderBy<TKey>(Expression<Func<T, TKey>> keySelector)
    {
        this.Add(keySelector);
    }

    public void OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
    {
        this.Add(keySelector, false);
    }

    public void Add<TKey>(Expression<Func<T, TKey>> keySelector, bool orderByAscending = true)
    {
        var selector = new OrderBySelector<T, TKey>(keySelector, orderByAscending);
        selectors.Add(selector);
    }

    public void Clear()
    {
        selectors.Clear();
    }

    public IEnumerable<IOrderBySelector<T>> Build()
    {
        // Returns a copy, so keys added or cleared afterwards do not change an earlier result.
        return selectors.ToArray();
    }



}
