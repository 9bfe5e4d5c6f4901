using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace Cyvatra.Libraries.CSharp.Server.Api;

/// <summary>
///     Emits extensions for API controller
/// </summary>
public static class BaseApiControllerExtensions
{
    #region With repository

    /// <summary>
    ///     Checks for entity in repository and if it's not - throws exception
    /// </summary>
    public static async Task CheckAsync<T>(this IReadRepository<T> repository, long id)
        where T : class, IDataType<long>
    {
        // Only existence is checked here, so the entity is never loaded. The not-found response
        // gets the type and id, with an empty message.
        if (!await repository.ExistAsync(id))
        {
            throw new ResponsesAsExceptionsFactory(null)
                .NotFound<T>(id, "", null, null);
        }
    }

    /// <summary>
    ///     Checks for entity in repository and if it's not - throws exception. Otherwise - returns it from storage
    /// </summary>
    public static async Task<T> CheckAndFindAsync<T>(
        this IReadRepository<T> repository,
        long id,
        string? message = null,
        string? entity = null
    )
        where T : class, IDataType<long>
    {
        // The id is turned into a predicate so both repository overloads share one lookup and one
        // not-found path.
        return await CheckAndFindAsync(repository, e => e.Id == id, message, entity);
    }

    /// <summary>
    ///     Checks for entity in repository and if it's not - throws exception. Otherwise - returns it from storage
    /// </summary>
    public static async Task<T> CheckAndFindAsync<T>(
        this IReadRepository<T> repository,
        Expression<Func<T, bool>> predicate,
        string? message = null,
        string? entity = null
    )
        where T : class, IDataType<long>
    {
        // Blank names and messages fall back to defaults. An explicit caller value is kept as
        // given.
        entity = PrepareEntityName<T>(entity);
        message = PrepareMessage(message, $"Not found {entity} by that conditions.");

        // A null result from the repository is the only thing treated as "not found".
        var element = await repository.FindAsync(predicate);

        if (element == null)
        {
            // The not-found response is thrown as an exception, so the controller action stops
            // here and never sees a null entity.
            throw new ResponsesAsExceptionsFactory(null)
                .NotFound(message, null);
        }

        return element;
    }

    #endregion

    #region With query

    /// <summary>
    ///     Checks in query and if entity not - throws exception
    /// </summary>
    public static async Task CheckAsync<T>(this IQueryable<T> query, long id)
        where T : class, IDataType<long>
    {
        // AnyAsync runs the check as an existence query and does not materialize the row.
        var isExist = await query.AnyAsync(e => e.Id == id);

        if (!isExist)
        {
            throw new ResponsesAsExceptionsFactory(null)
                .NotFound<T>(id, "", null, null);
        }
    }

    /// <summary>
    ///     Checks in query and if entity not - throws exception. Otherwise - return it
    /// </summary>
    public static async Task<T> CheckAndFindAsync<T>(
        this IQueryable<T> query,
        long id,
        string? message = null,
        string? entity = null
    )
        where T : class, IDataType<long>
    {
        entity = PrepareEntityName<T>(entity);
        // This message names the id. The predicate overload's default message cannot do that
        // because it only has an expression.
        message = PrepareMessage(message, $"{entity} with ID (#{id}) not found.");

        // The entity name is not passed on because the message is already complete. The callee
        // would only rebuild the name for its own default, which is unused here.
        return await CheckAndFindAsync(query, e => e.Id == id, message);
    }

    /// <summary>
    ///     Checks in query and if entity not - throws exception. Otherwise - return it
    /// </summary>
    public static async Task<T> CheckAndFindAsync<T>(
        this IQueryable<T> query,
        Expression<Func<T, bool>> predicate,
        string? message = null,
        string? entity = null
    )
        where T : class, IDataType<long>
    {
        entity = PrepareEntityName<T>(entity);
        message = PrepareMessage(message, $"Not found {entity} by that conditions.");

        // SingleOrDefaultAsync throws if more than one row matches, so the predicate must identify
        // at most one entity.
        var element = await query.SingleOrDefaultAsync(predicate);

        if (element == null)
        {
            throw new ResponsesAsExceptionsFactory(null)
                .NotFound(message, null);
        }

        return element;
    }

    #endregion

    #region Preparings

    /// <summary>
    ///     Prepares entity's name and return it
    /// </summary>
    private static string PrepareEntityName<T>(string? entity)
    {
        // A null, empty or whitespace name falls back to the CLR type name, for example "User" for
        // T = User.
        return string.IsNullOrWhiteSpace(entity)
            ? typeof(T).Name
            : entity;
    }

    /// <summary>
    ///     Prepares message and return it
    /// </summary>
    private static string PrepareMessage(string? message, string @default)
    {
        // A null, empty or whitespace message counts as not given.
        return string.IsNullOrWhiteSpace(message)
            ? @default
            : message;
    }

    #endregion
}
