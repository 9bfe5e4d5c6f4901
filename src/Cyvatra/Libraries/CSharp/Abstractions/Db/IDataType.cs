namespace Cyvatra.Libraries.CSharp.Abstractions.Db;

/// <summary>
/// A stored record that can take its data from another record.
/// </summary>
public interface IDataType
{
    void UpdateData(IDataType update);
}

/// <summary>
/// A stored record with a key, soft-delete fields and an update time.
/// </summary>
public interface IDataType<TKey>
{
    TKey Id { get; set; }

    bool Deleted { get; set; }

    DateTimeOffset? DeletedAt { get; set; }

    DateTime UpdatedAt { get; set; }
}
