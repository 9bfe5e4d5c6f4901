namespace Cyvatra.Libraries.CSharp.Updates.Adapters.Results;

/// <summary>
/// The entity an update worked on, and whether it was updated.
/// </summary>
public class UpdateResult<T>
{
    public UpdateResult(T entity, bool isUpdated)
    {
        Entity = entity;
        IsUpdated = isUpdated;
    }

    public T Entity { get; }

    public bool IsUpdated { get; }
}

public static class UpdateResult
{
    public static UpdateResult<T> Updated<T>(T entity) => new(entity, true);

    public static UpdateResult<T> NotUpdated<T>(T entity) => new(entity, false);
}
