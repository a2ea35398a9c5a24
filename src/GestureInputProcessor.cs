using UnityEngine;

/// <summary>
/// Gesture state shared with the handlers through CInputEvent.inputProcessor. For a two finger
/// pinch it keeps where both fingers first went down, in input coordinates (y counts up from the
/// bottom of the screen), so a zoom can pivot on the point between them.
/// </summary>
public class GestureInputProcessor
{
	public Vector2[] pinchDownOrigin = new Vector2[2];
}
