/*
 * Checks CSV output and random tokens. The CSV test pins the exact text: each field is quoted with
 * inner quotes doubled and followed by the separator, blank values are written as nothing, and
 * each line ends with a newline, with one more after the last line.
 */
using Cyvatra.Libraries.CSharp.Server.Protection;
using Cyvatra.Libraries.CSharp.Server.Text;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Utilities;

/// <summary>
/// CSV and tokens.
/// </summary>
public class TextTests
{
    [Fact]
    public void CsvBuilderQuotesValuesAndEndsEachFieldWithTheSeparator()
    {
        var csv = new CsvBuilder(";").AddHeader("Name").AddHeader("Note");
        // A value that is only whitespace becomes an empty field, not quoted spaces.
        new CsvLine().Add("say \"hi\"").Add(" ").AppendTo(csv);
        csv.Add(new CsvLine().Add(Guid.Empty));

        var nl = Environment.NewLine;
        Assert.Equal(
            $"\"Name\";\"Note\";{nl}\"say \"\"hi\"\"\";;{nl}\"{Guid.Empty}\";{nl}{nl}",
            csv.Build());
    }

    [Fact]
    public void TokensHaveTheirLengthAndAlphabetAndDiffer()
    {
        var first = TokensGenerator.NewToken();
        var second = TokensGenerator.NewToken();

        // Tokens are 25 letters or digits; IsToken rejects a 24-character prefix and null.
        Assert.Equal(25, first.Length);
        Assert.Matches("^[A-Za-z0-9]{25}$", first);
        Assert.NotEqual(first, second);
        Assert.True(TokensGenerator.IsToken(first));
        Assert.False(TokensGenerator.IsToken(first[..24]));
        Assert.False(TokensGenerator.IsToken(null));
        Assert.Equal(7, TokensGenerator.RandomString(7).Length);
    }
}
