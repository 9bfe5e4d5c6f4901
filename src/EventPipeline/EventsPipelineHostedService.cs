/*
 * Hosted background service that keeps the pipeline handler running until the host's token is
 * cancelled. Any exception other than cancellation is reported and the handler is called again;
 * cancellation leaves the loop.
 */
namespace Cyvatra.Libraries.CSharp.Server.EventPipeline
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Libraries.CSharp.Server.WebJobs.HostedServices;
    using Abstractions.Reports;
    using Interfaces;
    using Extensions;

    public class EventsPipelineHostedService : BaseHostedService
    {
        private readonly IEventsPipelineHandler handler;
        private readonly IBugReporter reporter;
        private readonly string tag = typeof(EventsPipelineHostedService).GetTag();

        public EventsPipelineHostedService(IEventsPipelineHandler handler, IBugReporter reporter)
        {
            this.handler = handler;
            this.reporter = reporter;
        }

        protected override async Task ExecuteAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Returns only when cancellation is requested or an exception escapes; in the
                    // latter case, the catch below reports the exception and the loop calls it
                    // again.
                    await this.handler.ProcessAsync(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception exception)
                {
                    await this.reporter.ProcessExceptionAsync(this.tag, exception);
                }
            }
        }
    }
}
