/*
 * Names the two fail policies; TaskPoolOptions defaults to FailureOnError.
 */
namespace Cyvatra.Libraries.CSharp.Server.Async.Pool.Models;

public enum TaskPoolFailPolicy
{
	FailureOnError,

	ContinueOnError,
}
