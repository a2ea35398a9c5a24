// Stand-in for UnityEngine.WaitForFixedUpdate (engine not available): a coroutine resumes after the next fixed step.
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
