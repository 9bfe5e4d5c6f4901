/*
 * Supplies the shared columns of a stored record: a long key, a soft-delete flag, and UTC times
 * for creation, update and deletion. A new instance starts with key 0, not deleted, and both
 * timestamps set to the current UTC time. Cloning is shallow, through MemberwiseClone. Derived
 * types override DeepClone and can use CloneOrNull to copy their cloneable members.
 */
using System.ComponentModel.DataAnnotations;

using Microsoft.EntityFrameworkCore;

using Cyvatra.Libraries.CSharp.Abstractions.Db;

namespace Cyvatra.Libraries.CSharp.Server.DataTypes.BaseDataTypes;



[Serializable]
public class BaseDataType : IDataType<long>, IDataType, ICloneable
{


    private DateTime createdAtSource;
    private DateTime updatedAtSource;


    public BaseDataType()
    {
        Id        = 0;
        CreatedAt = DateTime.UtcNow;
        UpdatedAt = DateTime.UtcNow;
        Deleted   = false;
        DeletedAt = null;
    }



    [Key]
    [Comment("Primary key.")]
    public long Id { get; set; }

    [Comment("Soft delete sign. If 'true', the record is considered logically deleted, but physically it remains in the database.")]
    public bool Deleted { get; set; }

    [Comment("Date and time when the record was created (UTC).")]
    public DateTime CreatedAt 
    {
        get => createdAtSource;
        // SpecifyKind relabels the value as UTC without shifting its clock time, so a local 10:00
        // is stored as 10:00 UTC.
        set => createdAtSource = DateTime.SpecifyKind(value, DateTimeKind.Utc);
    }
    
    [Comment("Date and time when the record was updated (UTC).")]
    public DateTime UpdatedAt 
    {
        get => updatedAtSource;
        set => updatedAtSource = DateTime.SpecifyKind(value, DateTimeKind.Utc);
    }
    
    [Comment("Date and time when the record was softly deleted.")]
    public DateTimeOffset? DeletedAt { get; set; }



    public BaseDataType Clone()
    {
        return DeepClone();
    }

    object ICloneable.Clone()
    {
        return DeepClone();
    }

    protected virtual BaseDataType DeepClone()
    {
        return (BaseDataType)MemberwiseClone();
    }

    protected static T? CloneOrNull<T>(T? data) where T : ICloneable
    {
        if (data is not null)
            return (T)data.Clone();

        // data is null here, so null passes through without Clone being called.
        return data;
    }



    void IDataType.UpdateData(IDataType update) { }

}
