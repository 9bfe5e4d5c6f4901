using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;

namespace Cyvatra.Libraries.CSharp.Abstractions.Reports;

/// <summary>
/// Reports an exception under a tag and returns the report it made.
/// </summary>
public interface IBugReporter
{
    BugReport ProcessException(string tag, Exception exception, string description = "");

    Task<BugReport> ProcessExceptionAsync(string tag, Exception exception, string description = "");
}

/// <summary>
/// A reporter that a composite reporter hands each report on to.
/// </summary>
public interface IExceptionReportChannel : IBugReporter
{
}
