/*
 * Contract for the loop that consumes queued events until the token is cancelled.
 */
namespace Cyvatra.Libraries.CSharp.Server.EventPipeline.Interfaces
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IEventsPipelineHandler
    {
        Task ProcessAsync(CancellationToken token);
    }
}
