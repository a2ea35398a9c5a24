/*
 * Holds one touch gesture's values: position, deltas, distances, pinch, angle and a
 * GestureInputProcessor reference.
 */
using UnityEngine;
// Tap Event
public class CInputEvent 
{
	public Vector2 touchPosition;
	public bool actionHandled;
	
	public float dist;
	public Vector2 delta;
	
	public float pinchDelta;
	
	// Drag Event
	public Vector2 absDelta;
	public float absDist;
	public float originDelta;
	
	public float angle;
	
	public GestureInputProcessor inputProcessor = null;
	
	/// <summary>
	/// Zeroes position, deltas and distances and sets actionHandled true; pinchDelta and angle keep
	/// their values.
	/// </summary>
	public void clear()
	{
		touchPosition = Vector2.zero;	
		dist = 0;
		actionHandled =true;	
		delta = Vector2.zero;
		absDelta = Vector2.zero;
		absDist = 0;
		originDelta = 0;
		
	}
	
}
