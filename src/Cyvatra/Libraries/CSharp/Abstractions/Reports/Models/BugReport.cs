namespace Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;

/// <summary>
/// What is known of one reported exception, taken when the report is made.
/// </summary>
public class BugReport
{
    public BugReport(string tag, Exception exception, string description)
    {
        Tag = tag;
        Description = description;
        CreatedAt = DateTime.UtcNow;
        Type = exception?.GetType().FullName ?? string.Empty;
        ExceptionName = exception?.GetType().Name ?? string.Empty;
        StackTrace = exception?.StackTrace ?? string.Empty;
    }

    public string Tag { get; }

    public string Description { get; }

    public DateTime CreatedAt { get; }

    public string Type { get; }

    public string ExceptionName { get; }

    public string StackTrace { get; }
}
