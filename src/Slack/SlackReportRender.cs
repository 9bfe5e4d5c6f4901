/*
 * Turns a bug report and its exception into a Slack message with two attachments. The first is a
 * red summary with time, application, tag and type, description and exception name. The second is
 * a plain block with the stack trace and the full exception text. Channel, username and icons come
 * from the configuration captured at construction.
 */
using System;
using System.Text;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Slack;
using Cyvatra.Libraries.CSharp.Server.Slack.Models;

namespace Cyvatra.Libraries.CSharp.Server.Slack
{
    /// <summary>
    ///     Slack report render
    /// </summary>
    internal class SlackReportRender
    {
        private readonly string appName;
        private readonly string channel;
        private readonly string color;
        private readonly string fallback;
        private readonly string iconEmoji;
        private readonly string iconUrl;
        private readonly string username;

        internal SlackReportRender(SlackBugReporterConfiguration configuration)
        {
            appName = configuration.AppName;
            channel = configuration.Channel;
            username = configuration.Username;
            iconEmoji = configuration.IconEmoji;
            iconUrl = configuration.IconUrl;
            // These fixed values apply only to the summary attachment, and the detail attachment
            // passes null for both.
            color = "#FF0000";
            fallback = "Bug report";
        }

        internal SlackMessage Build(BugReport report, Exception exception)
        {
            SlackAttachment main = BuildMain(report);
            SlackAttachment additional = BuildAdditional(report, exception);

            // Attachment order is fixed, with the summary first and the details second.
            SlackMessage message = new SlackMessage(new[] { main, additional })
            {
                Channel = channel,
                Username = username,
                IconEmoji = iconEmoji,
                IconUrl = iconUrl,
            };
            return message;
        }

        private SlackAttachment BuildMain(BugReport report)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // "*" and "_" are Slack's bold and italic markers for these lines.
            stringBuilder.AppendFormatLine(report.CreatedAt, "*");
            stringBuilder.AppendFormatLine(appName, "*");
            // The tag goes in angle brackets before the report type; for example, tag api gives
            // "<api>" followed by the type.
            stringBuilder.AppendFormatLine($"<{report.Tag}> {report.Type}", "*");
            stringBuilder.AppendSpacer();
            stringBuilder.AppendFormatLine(report.Description, "_");
            stringBuilder.AppendSpacer();
            stringBuilder.AppendNotEmptyLine(report.ExceptionName, "*Exception name:* ", "");
            return new SlackAttachment(stringBuilder.ToString(), color, fallback);
        }

        private SlackAttachment BuildAdditional(BugReport report, Exception exception)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The stack-trace section is left out when the report has none, and the exception
            // section below is left out when no exception is passed, so with neither the
            // attachment text is empty.
            if (!string.IsNullOrEmpty(report.StackTrace))
            {
                stringBuilder.AppendSpacer();
                stringBuilder.AppendFormatLine("Stack trace", "*");
                stringBuilder.AppendLine(report.StackTrace.Trim());
            }

            if (exception != null)
            {
                stringBuilder.AppendSpacer();
                stringBuilder.AppendFormatLine("Full exception info", "*");
                // Exception.ToString includes type, message, inner exceptions and stack trace, so
                // the trace can appear in both sections.
                stringBuilder.AppendLine(exception.ToString().Trim());
            }

            return new SlackAttachment(stringBuilder.ToString(), null, null);
        }
    }
}
