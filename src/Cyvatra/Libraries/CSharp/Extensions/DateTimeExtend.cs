namespace Cyvatra.Libraries.CSharp.Extensions;

public static class DateTimeExtend
{
    /// <summary>
    /// Unix seconds; a time of unspecified kind is read as UTC.
    /// </summary>
    public static long ToTimestamp(this DateTime value)
        => new DateTimeOffset(value.Kind == DateTimeKind.Local ? value : DateTime.SpecifyKind(value, DateTimeKind.Utc)).ToUnixTimeSeconds();
}
