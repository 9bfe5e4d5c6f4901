/*
 * Builds paged SelectResult objects from a collection and the request's select parameters. There
 * is a synchronous form over IEnumerable and async forms over IQueryable through Entity Framework
 * Core. Every builder clamps take and skip with PrepareTake and PrepareSkip, counts the whole
 * collection only when pagination is requested, and loads and converts a page only when elements
 * are requested. The simple variants convert element by element, while the composite variants hand
 * the whole page to one converter.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Api;
using Microsoft.EntityFrameworkCore;

namespace Cyvatra.Libraries.CSharp.Server.Api.Tools;

/// <summary>
///     Provides methods for building select results
/// </summary>
public static class SelectResult
{
    #region Methods

    #region Simple

    /// <inheritdoc cref="Build{TEntity,TExport}(System.Collections.Generic.IEnumerable{TEntity},Cyvatra.Libraries.CSharp.Abstractions.Api.ISelectParameters,System.Func{TEntity,TExport},int,int)" />
    public static SelectResult<TExport> Build<TEntity, TExport>(
        IEnumerable<TEntity> collection,
        ISelectParameters parameters,
        Func<TEntity, TExport> converter,
        int minimumTake = 1,
        int maximumTake = 100
    )
    {
        // Wraps the per-element converter in a sequence converter, so this overload shares
        // BuildComposite's paging logic.
        return BuildComposite<TEntity, TExport>(
            collection,
            parameters,
            elements => elements.Select(converter),
            minimumTake,
            maximumTake
        );
    }

    /// <inheritdoc
    ///     cref="BuildComposite{TEntity,TExport}(System.Collections.Generic.IEnumerable{TEntity},Cyvatra.Libraries.CSharp.Abstractions.Api.ISelectParameters,System.Func{System.Collections.Generic.IEnumerable{TEntity},System.Collections.Generic.IEnumerable{TExport}},int,int)" />
    public static SelectResult<TExport> BuildComposite<TEntity, TExport>(
        IEnumerable<TEntity> collection,
        ISelectParameters parameters,
        Func<IEnumerable<TEntity>, IEnumerable<TExport>> converter,
        int minimumTake = 1,
        int maximumTake = 100
    )
    {
        // Elements is set to null here, replacing the constructor's empty array, so a result built
        // with NeedElements off carries null elements rather than an empty list.
        var result = new SelectResult<TExport>
        {
            Pagination = null,
            Elements = null!
        };

        var take = PrepareTake(parameters, minimumTake, maximumTake);
        var skip = PrepareSkip(parameters);

        if (parameters.NeedPagination)
        {
            // The total is counted before Skip and Take, so pagination describes the whole
            // collection, not just the returned page.
            var totalCount = collection.Count();

            // For example, totalCount 250, take 100 and skip 200 give Count 50, Page 3 and
            // TotalPages 3 (250 / 100 = 2, plus 1 for the remainder of 50), and a next page of 4
            // with skip 300.
            result.Pagination = new SelectResultPagination(totalCount, take, skip);
        }

        if (parameters.NeedElements)
        {
            // Skip and Take are deferred here, so nothing is enumerated yet. With Build's Select
            // converter, Elements stays a lazy sequence over the original collection.
            var elements = collection
                .Skip(skip)
                .Take(take);

            result.Elements = converter(elements);
        }

        return result;
    }

    #endregion

    #region Utilities

    /// <summary>
    ///     Prepares <c>take</c> parameter and return it
    /// </summary>
    public static int PrepareTake(ISelectParameters parameters, int minimumTake, int maximumTake)
    {
        // For example, take = 0 becomes minimumTake (1), take = 500 becomes maximumTake (100), and
        // take = 40 stays 40; with minimumTake = 10, take = 5 becomes 10.
        var take = parameters.Take;

        // For example, take 0 becomes minimumTake (1), take 500 becomes maximumTake (100), and
        // take 40 stays 40. With minimumTake 10, take 5 becomes 10.
        if (take < minimumTake)
        {
            take = minimumTake;
        }

        if (take > maximumTake)
        {
            take = maximumTake;
        }

        // Guards against limits below 1. With maximumTake 0, take 5 is first cut to 0 and then
        // raised to 1.
        return Math.Max(take, 1);
    }

    /// <summary>
    ///     Prepares <c>skip</c> parameter and return it
    /// </summary>
    public static int PrepareSkip(ISelectParameters parameters)
    {
        var skip = parameters.Skip;

        // A negative skip such as -5 becomes 0, so paging starts at the first element.
        if (skip < 0)
        {
            skip = 0;
        }

        return Math.Max(skip, 0);
    }

    #endregion

    #endregion

    #region Methods (async)

    #region Simple

    /// <inheritdoc
    ///     cref="Build{TEntity,TExport}(System.Collections.Generic.IEnumerable{TEntity},Cyvatra.Libraries.CSharp.Abstractions.Api.ISelectParameters,System.Func{TEntity,TExport},int,int)" />
    public static async Task<SelectResult<TExport>> BuildAsync<TEntity, TExport>(
        IQueryable<TEntity> collection,
        ISelectParameters parameters,
        Func<TEntity, TExport> converter,
        int minimumTake = 1,
        int maximumTake = 100
    )
    {
        var result = new SelectResult<TExport>
        {
            Pagination = null,
            Elements = null!
        };

        var take = PrepareTake(parameters, minimumTake, maximumTake);
        var skip = PrepareSkip(parameters);

        if (parameters.NeedPagination)
        {
            // CountAsync runs as its own query over the unpaged IQueryable, separate from the page
            // query below.
            var totalCount = await collection.CountAsync();

            result.Pagination = new SelectResultPagination(totalCount, take, skip);
        }

        if (parameters.NeedElements)
        {
            // ToArrayAsync materializes the page, so the converter runs in memory on loaded
            // entities instead of being translated into the query.
            var elements = await collection
                .Skip(skip)
                .Take(take)
                .ToArrayAsync();

            result.Elements = elements.Select(e => converter(e))
                .ToArray();
        }

        return result;
    }

    /// <inheritdoc cref="BuildComposite{TEntity,TExport}(System.Collections.Generic.IEnumerable{TEntity},Cyvatra.Libraries.CSharp.Abstractions.Api.ISelectParameters,System.Func{System.Collections.Generic.IEnumerable{TEntity},System.Collections.Generic.IEnumerable{TExport}},int,int)" />
    public static Task<SelectResult<TExport>> BuildCompositeAsync<TEntity, TExport>(
        IQueryable<TEntity> collection,
        ISelectParameters parameters,
        Func<IReadOnlyCollection<TEntity>, IEnumerable<TExport>> converter,
        int minimumTake = 1,
        int maximumTake = 100
    )
    {
        // Wraps the synchronous converter in an already completed task, so paging is handled only
        // by the async-converter overload.
        return BuildCompositeAsync<TEntity, TExport>(
            collection,
            parameters,
            elements => Task.FromResult(converter(elements)),
            minimumTake,
            maximumTake
        );
    }

    /// <inheritdoc
    ///     cref="BuildComposite{TEntity,TExport}(System.Collections.Generic.IEnumerable{TEntity},Cyvatra.Libraries.CSharp.Abstractions.Api.ISelectParameters,System.Func{System.Collections.Generic.IEnumerable{TEntity},System.Collections.Generic.IEnumerable{TExport}},int,int)" />
    public static async Task<SelectResult<TExport>> BuildCompositeAsync<TEntity, TExport>(
        IQueryable<TEntity> collection,
        ISelectParameters parameters,
        Func<IReadOnlyCollection<TEntity>, Task<IEnumerable<TExport>>> asyncConverter,
        int minimumTake = 1,
        int maximumTake = 100
    )
    {
        var result = new SelectResult<TExport>
        {
            Pagination = null,
            Elements = null!
        };

        var take = PrepareTake(parameters, minimumTake, maximumTake);
        var skip = PrepareSkip(parameters);

        if (parameters.NeedPagination)
        {
            var totalCount = await collection.CountAsync();

            result.Pagination = new SelectResultPagination(totalCount, take, skip);
        }

        if (parameters.NeedElements)
        {
            var elements = await collection
                .Skip(skip)
                .Take(take)
                .ToArrayAsync();

            // The converter receives the loaded array as an IReadOnlyCollection, so it sees the
            // whole page with a known count in one call.
            result.Elements = await asyncConverter(elements);
        }

        return result;
    }

    #endregion

    #endregion
}
