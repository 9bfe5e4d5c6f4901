/*
 * Renders a BugReport as a Slack message with two attachments. The first is a red main block with
 * the time, app name, tag, type, description and exception name. The second holds the stack trace
 * and the full exception text. Channel, username and icons come from the configuration, captured
 * at construction.
 */
using System;
using System.Text;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.Slack.Models;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Slack;

internal class SlackReportRender {
    private readonly string appName;
    private readonly string channel;
    private readonly string username;
    private readonly string iconEmoji;
    private readonly string iconUrl;

    private readonly string color;
    private readonly string fallback;

    internal SlackReportRender(SlackBugReporterConfiguration configuration) {
        appName   = configuration.AppName;
        channel   = configuration.Channel;
        username  = configuration.Username;
        iconEmoji = configuration.IconEmoji;
        iconUrl   = configuration.IconUrl;

        // The colour and fallback apply only to the main attachment. The additional one passes
        // null for both.
        color    = "#FF0000";
        fallback = "Bug report";
    }

    internal SlackMessage Build(BugReport report, Exception exception) {
        SlackAttachment mainAttachment       = BuildMain(report);
        SlackAttachment additionalAttachment = BuildAdditional(report, exception);

        return new SlackMessage(new[] { mainAttachment, additionalAttachment }) {
            Channel   = channel,
            Username  = username,
            IconEmoji = iconEmoji,
            IconUrl   = iconUrl
        };
    }

    private SlackAttachment BuildMain(BugReport report) {
        var sb = new StringBuilder();
        // The "*" and "_" arguments are Slack's bold and italic markers.
        sb.AppendFormatLine(report.CreatedAt, "*");
        sb.AppendFormatLine(appName, "*");
        sb.AppendFormatLine($"<{report.Tag}> {report.Type}", "*");
        sb.AppendSpacer();
        sb.AppendFormatLine(report.Description, "_");
        sb.AppendSpacer();

        sb.AppendNotEmptyLine(report.ExceptionName, "*Exception name:* ", "");
        return new SlackAttachment(sb.ToString(), color, fallback);
    }

    private SlackAttachment BuildAdditional(BugReport report, Exception exception) {
        var sb = new StringBuilder();
        // Each section is added only when its data exists. With no stack trace and a null
        // exception, the second attachment has empty text but is still included in the message.
        if (!string.IsNullOrEmpty(report.StackTrace)) {
            sb.AppendSpacer();
            sb.AppendFormatLine("Stack trace", "*");
            sb.AppendLine(report.StackTrace.Trim());
        }

        if (exception != null) {
            sb.AppendSpacer();
            sb.AppendFormatLine("Full exception info", "*");
            sb.AppendLine(exception.ToString().Trim());
        }

        return new SlackAttachment(sb.ToString(), null, null);
    }
}
