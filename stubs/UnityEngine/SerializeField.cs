// Stand-in for UnityEngine.SerializeField (engine not available): marks a private field the editor saves.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class SerializeField : System.Attribute
	{
	}
}
