/*
 * Records each tag, exception and description in a thread-safe queue and returns a BugReport built
 * from the same values. The async method runs the synchronous path and returns an
 * already-completed task, so the report is recorded before any await on it resumes.
 */
using System.Collections.Concurrent;
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Support;

/// <summary>
/// Keeps every report it is given, for tests to read.
/// </summary>
public class RecordingReporter : IBugReporter
{
    public ConcurrentQueue<(string Tag, Exception Exception, string Description)> Reports { get; } = new();

    public BugReport ProcessException(string tag, Exception exception, string description = "")
    {
        Reports.Enqueue((tag, exception, description));
        return new BugReport(tag, exception, description);
    }

    public Task<BugReport> ProcessExceptionAsync(string tag, Exception exception, string description = "")
        => Task.FromResult(ProcessException(tag, exception, description));
}
