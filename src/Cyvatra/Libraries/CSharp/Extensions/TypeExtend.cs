namespace Cyvatra.Libraries.CSharp.Extensions;

public static class TypeExtend
{
    /// <summary>
    /// The tag that reports and messages name a type by: its plain name.
    /// </summary>
    public static string GetTag(this Type type) => type.Name;
}
