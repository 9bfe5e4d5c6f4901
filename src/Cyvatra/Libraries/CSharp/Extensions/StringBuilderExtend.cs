using System.Text;

namespace Cyvatra.Libraries.CSharp.Extensions;

public static class StringBuilderExtend
{
    /// <summary>
    /// Writes the value between two markers, then a line break.
    /// </summary>
    public static StringBuilder AppendFormatLine(this StringBuilder builder, object value, string marker)
        => builder.Append(marker).Append(value).Append(marker).AppendLine();

    public static StringBuilder AppendSpacer(this StringBuilder builder) => builder.AppendLine();

    /// <summary>
    /// Writes prefix, value and suffix as a line only when the value is not empty.
    /// </summary>
    public static StringBuilder AppendNotEmptyLine(this StringBuilder builder, string value, string prefix, string suffix)
        => string.IsNullOrEmpty(value) ? builder : builder.Append(prefix).Append(value).Append(suffix).AppendLine();
}
