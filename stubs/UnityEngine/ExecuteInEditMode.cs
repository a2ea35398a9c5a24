// Stand-in for UnityEngine.ExecuteInEditMode (engine not available): marks a behaviour that also runs in the editor.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : System.Attribute
	{
	}
}
