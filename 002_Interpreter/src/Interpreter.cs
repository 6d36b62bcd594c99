/*
 * Shared contracts: a source interval with a debug-skip flag, and an assignable numeric id.
 */
namespace Interpreter
{
	using Common.Documents;

	public interface IDebugable
	{
		TextFileInterval SourceInterval { get; set; }
		bool SkipInDebug { get; set; }
	}

	internal interface IdOwner
	{
		long Id { get; set; }
	}
}
