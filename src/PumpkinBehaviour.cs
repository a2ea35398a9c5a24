using UnityEngine;

/// <summary>
/// Behaviour with timed named states: SetState("Detonate", 3) calls the subclass's
/// DetonateStart() three seconds later.
/// </summary>
public class PumpkinBehaviour : MonoBehaviour
{
	/// <summary>
	/// Enters the state after time seconds (scaled game time) by calling its "Start" method. A
	/// state set again before it began restarts its countdown instead of running twice.
	/// </summary>
	public void SetState(string state, float time)
	{
		string methodName = state + "Start";
		CancelInvoke(methodName);
		Invoke(methodName, time);
	}
}
