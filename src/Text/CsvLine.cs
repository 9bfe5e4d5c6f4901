/*
 * Collects one CSV row as strings. Double and Guid values are formatted by string interpolation,
 * which for doubles follows the current culture.
 */
namespace Cyvatra.Libraries.CSharp.Server.Text;

public class CsvLine
{
    internal List<string> Values;

    public CsvLine()
    {
        Values = new List<string>();
    }

    public CsvLine Add(string value)
    {
        Values.Add(value);
        return this;
    }

    public CsvLine Add(double value) => Add($"{value}");

    public CsvLine Add(Guid value) => Add($"{value}");

    /// <summary>
    /// Adds this row by reference, so values added afterwards still appear in the built output.
    /// </summary>
    public void AppendTo(CsvBuilder builder)
    {
        builder.Add(this);
    }
}
