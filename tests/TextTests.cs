using Cyvatra.Libraries.CSharp.Server.Text;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests;

public class TextTests
{
    [Fact]
    public void CsvBuilderQuotesValuesAndEndsEachFieldWithTheSeparator()
    {
        var csv = new CsvBuilder(";").AddHeader("Name").AddHeader("Note");
        new CsvLine().Add("say \"hi\"").Add(" ").AppendTo(csv);
        csv.Add(new CsvLine().Add(Guid.Empty));

        var nl = Environment.NewLine;
        Assert.Equal(
            $"\"Name\";\"Note\";{nl}\"say \"\"hi\"\"\";;{nl}\"{Guid.Empty}\";{nl}{nl}",
            csv.Build());
    }
}
