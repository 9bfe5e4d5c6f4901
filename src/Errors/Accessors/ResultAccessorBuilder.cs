using System.Collections.Generic;
using System.Linq;

namespace Cyvatra.Libraries.CSharp.Server.Errors.Accessors;

/// <summary>
/// Holds the result type once, so each From call here passes only data or errors.
/// </summary>
public sealed class ResultAccessorBuilder<TResultData>
{
    /// <summary>
    /// Each error overload hands off to the next one, so a params array becomes an enumerable, then
    /// a LogicErrorsSet, before the constructor runs.
    /// </summary>
    public ResultAccessor<TResultData> From(params LogicError[] errors) =>
        From(errors.AsEnumerable());
    public ResultAccessor<TResultData> From(IEnumerable<LogicError> errors) =>
        From(new LogicErrorsSet(errors));
    public ResultAccessor<TResultData> From(LogicErrorsSet errors) =>
        new(errors);
    public ResultAccessor<TResultData> From(TResultData data) =>
        new(data);
}

public static class ResultAccessorBuilder
{
    public static ResultAccessorBuilder<TResultData> Empty<TResultData>() =>
        new();
    /// <summary>
    /// Data results are paired with LogicErrorsSet.Ok.
    /// </summary>
    public static ResultAccessor<TResultData> From<TResultData>(TResultData data) =>
        new(data, LogicErrorsSet.Ok);
    public static ResultAccessor<TResultData> From<TResultData>(params LogicError[] errors) =>
        From<TResultData>(errors.AsEnumerable());
    public static ResultAccessor<TResultData> From<TResultData>(IEnumerable<LogicError> errors) =>
        From<TResultData>(new LogicErrorsSet(errors));
    /// <summary>
    /// Error results carry default(TResultData), for example null for reference types or 0 for int.
    /// </summary>
    public static ResultAccessor<TResultData> From<TResultData>(LogicErrorsSet errors) =>
        new(default(TResultData), errors);
}
