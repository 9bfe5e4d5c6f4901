/*
 * Collects every message logged through the loggers it creates into one shared thread-safe queue,
 * each tagged with its category and level, so tests can read what was logged. Each Logger reports
 * every level as enabled, formats the message straight away with the caller's formatter, and
 * returns no scope.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Support;

/// <summary>
/// Keeps every log entry written through it, with its category.
/// </summary>
public class RecordingLoggerProvider : ILoggerProvider
{
    /// <summary>
    /// All loggers from this provider append here, so entries from concurrent requests land in one
    /// queue in enqueue order.
    /// </summary>
    public ConcurrentQueue<(string Category, LogLevel Level, string Message, Exception Exception)> Entries { get; } = new();

    public ILogger CreateLogger(string categoryName) => new Logger(this, categoryName);

    public void Dispose()
    {
    }

    private class Logger(RecordingLoggerProvider provider, string category) : ILogger
    {
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            => provider.Entries.Enqueue((category, logLevel, formatter(state, exception), exception));
    }
}
