/*
 * Builds CSV text from a header row and lines of values. Every value is wrapped by Wrap, and Build
 * writes the header row, then each line in insertion order, then a final empty line.
 */
using System.Text;

namespace Cyvatra.Libraries.CSharp.Server.Text;

public class CsvBuilder
{
    private List<string> headers;
    private List<CsvLine> lines;

    public CsvBuilder()
    {
        headers = new List<string>();
        lines = new List<CsvLine>();
    }

    /// <summary>
    /// The parameterless constructor leaves Separator null, and interpolating null appends nothing,
    /// so without a separator the fields run together.
    /// </summary>
    public CsvBuilder(string separator) : this()
    {
        Separator = separator;
    }

    public string Separator { get; set; }

    public CsvBuilder AddHeader(string value)
    {
        headers.Add(value);
        return this;
    }

    public CsvBuilder Add(CsvLine line)
    {
        lines.Add(line);
        return this;
    }

    public string Build()
    {
        var builder = new StringBuilder();

        foreach (string header in headers)
        {
            builder.Append(Wrap(header));
        }

        // The header line is ended even when no headers were added, so the output then starts with
        // an empty line.
        builder.AppendLine();

        foreach (CsvLine line in lines)
        {
            foreach (string value in line.Values)
            {
                builder.Append(Wrap(value));
            }

            builder.AppendLine();
        }

        builder.AppendLine();

        return builder.ToString();
    }

    /// <summary>
    /// Quotes a value, doubles any inner quotes and appends the separator, so every field, the last
    /// one included, ends with it. For example, with separator ";", the value a"b becomes "a""b";
    /// and a null or whitespace value becomes just ;.
    /// </summary>
    private string Wrap(string value)
    {
        string modif = value?.Replace("\"", "\"\"");

        if (string.IsNullOrWhiteSpace(modif))
        {
            return Separator;
        }

        return $"{"\""}{modif}{"\""}{Separator}";
    }
}
