/*
 * Draws Unity debug lines around an axis-aligned Bounds box. DebugBounds outlines the whole box
 * and DebugFlat only its bottom rectangle at min y. DroneCollisionDebug is a MonoBehaviour that
 * holds a target box, a colour and contact points as public fields.
 */
using pumpkin.events;
using pumpkin.text;
using pumpkin.display;
using UnityEngine;

public class DebugDraw {

	/// <summary>
	/// Builds the eight corners from min and max, where 1 in a name means min and 2 means max on
	/// that axis, then joins them with twelve lines.
	/// </summary>
	public static void DebugBounds(Bounds bounds, Color color) {
	     // calc all the corner points:

	     Vector3 x1y1z1 = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z); 
	     Vector3 x1y1z2 = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z); 
	     Vector3 x2y1z2 = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z); 
	     Vector3 x2y1z1 = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z); 
	     Vector3 x1y2z1 = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z); 
	     Vector3 x1y2z2 = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z); 
	     Vector3 x2y2z2 = new Vector3(bounds.max.x, bounds.max.y, bounds.max.z); 
	     Vector3 x2y2z1 = new Vector3(bounds.max.x, bounds.max.y, bounds.min.z);
	                          
	     // render the bounds box by drawing edges between the points:
	                                
	     Debug.DrawLine(x1y1z1, x1y1z2, color);
	     // The first four lines close the bottom rectangle at min y.
	     Debug.DrawLine(x1y1z2, x2y1z2, color);
	     Debug.DrawLine(x2y1z2, x2y1z1, color);
	     Debug.DrawLine(x2y1z1, x1y1z1, color);
	     // These four close the top rectangle at max y.
	     Debug.DrawLine(x1y2z1, x1y2z2, color);
	     Debug.DrawLine(x1y2z2, x2y2z2, color);
	     Debug.DrawLine(x2y2z2, x2y2z1, color);
	     Debug.DrawLine(x2y2z1, x1y2z1, color);
	     // The last four are the vertical edges joining matching bottom and top corners.
	     Debug.DrawLine(x1y1z1, x1y2z1, color);
	     Debug.DrawLine(x1y1z2, x1y2z2, color);
	     Debug.DrawLine(x2y1z2, x2y2z2, color);
	     Debug.DrawLine(x2y1z1, x2y2z1, color);
	}

	/// <summary>
	/// Uses only the four min-y corners, giving the box's footprint in the x–z plane.
	/// </summary>
	public static void DebugFlat(Bounds bounds, Color color) {
	     // calc all the corner points:
	     // render the bounds box by drawing edges between the points:
	     
	     Vector3 x1y1z1 = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z); 
	     Vector3 x1y1z2 = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z); 
	     Vector3 x2y1z2 = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z); 
	     Vector3 x2y1z1 = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z); 

	     // Lines drawn with Debug.DrawLine and no duration show only in the Scene view, for one
	     // frame, so callers must redraw each frame.
	     Debug.DrawLine(x1y1z1, x1y1z2, color);
	     Debug.DrawLine(x1y1z2, x2y1z2, color);
	     Debug.DrawLine(x2y1z2, x2y1z1, color);
	     Debug.DrawLine(x2y1z1, x1y1z1, color);

	}

}

public class DroneCollisionDebug : MonoBehaviour {

	public Bounds targetBounds;
	public Color targetColor;
	/// <summary>
	/// Starts as an empty array rather than null, so code can loop over it before any contacts are
	/// set.
	/// </summary>
	public Vector3[] contacts = new Vector3[0];
	public static void createWithCollision(Collision collision) {
	}

	public static void cresteWithBounds(Bounds b) {
	}
}
