// Stand-in for UnityEngine.YieldInstruction (engine not available): base of what a coroutine can wait for.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
