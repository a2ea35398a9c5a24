/*
 * Reads swipe gestures from the first touch or the mouse. Each frame it adds the pointer position,
 * scaled by gestureScaling, to a sliding window of sampleCount points. From that window it
 * computes the path length and an averaged direction. When the path exceeds triggerDist and the
 * pointer is not over an interactive HUD element, triggered is set and the angle stored. Releasing
 * clears the state and counts a touch. swipeDPadVector snaps the direction to one of four axis
 * vectors on the XZ plane.
 */
using UnityEngine;
using System.Collections.Generic;

using pumpkin.events;
using pumpkin.geom;
using pumpkin.display;

#pragma warning disable 0618

public class SwipeController : MonoBehaviour
{
	public static SwipeController instance;

	public List<Vector2> samplePoints;
	public int sampleCount = 16; // averaging shit...

	public bool touchDown;
	public Vector2 averageDir;
	public float currentDist;
	public float triggerDist = 10;
	public float angle;

	public bool triggered;
	public bool triggerUsed;

	protected bool m_LastDown;
	protected int m_LastFingerId = -1;

	public int lagging;
	public static float LAG_TIME = 0.1f;
	public float lastUpdateTime;
	public int ignoreFrames;

	public bool enableSwipeDragDir = true;

	public int touchCount;

	protected float m_SampleTime;
	private Vector3 m_PlayerMoveVec = new Vector3();

	void Awake()
	{
		instance = this;

		// global gesture override distance
		triggerDist *= GameConfigVO.instance.gestureTriggerDistScale;
		enableSwipeDragDir = GameConfigVO.instance.enableDefaultSwipeDrag;
	}

	void Update()
	{
		// Skipped frames also skip the lastUpdateTime update at the end.
		if (ignoreFrames > 0)
		{
			ignoreFrames--;
			return;
		}

		// lagging rises by one for each frame more than 0.1 s after the previous update and falls
		// by one otherwise, never below zero.
		if (Time.timeSinceLevelLoad - lastUpdateTime > LAG_TIME)
		{
			lagging++;
		}
		else
		{
			lagging--;
			if (lagging < 0) lagging = 0;
		}

		// sample points
		Touch[] touches = Input.touches;
		
		touchDown = Input.GetMouseButton(0) || touches.Length > 0;
		
		int fingerId = -1;
		
		if (touchDown)
		{
			float gestureScaling = GameConfigVO.instance.gestureScaling;

			m_SampleTime = 0;
			
			if (touches.Length > 0)
			{
				fingerId = touches[0].fingerId;
				// A new finger starts a fresh path, so points from different touches are never
				// joined.
				if (m_LastFingerId != fingerId)
				{
					samplePoints.Clear();
				}

				samplePoints.Add(touches[0].position * gestureScaling);
			}
			else
			{
				samplePoints.Add(Input.mousePosition * gestureScaling);
			}
			// moving average
			while (samplePoints.Count > sampleCount)
			{
				samplePoints.RemoveAt(0);
			}
			
			if (samplePoints.Count > 1)
			{
				Vector2 avg = new Vector2();
				float dist = 0;
				
				// quickly calculate avg vector of all the segments in the sample
				for (int i = 1; i < samplePoints.Count; i++)
				{
					Vector2 previous = samplePoints[i - 1];
					Vector2 current = samplePoints[i];
					
					Vector2 vec = current - previous;
					
					dist += vec.magnitude;
					
					// add to avg vector
					avg += vec;
				}
				
				// The sum is divided by the point count, not the segment count: 16 points with 15
				// segments of (2,0) give (1.875,0), which has the same direction but a shorter
				// length.
				averageDir.x = avg.x / (float)samplePoints.Count;
				averageDir.y = avg.y / (float)samplePoints.Count;
				
				currentDist = dist;
				
				if (currentDist > triggerDist)
				{
					Vector2 pos;
					if (touches.Length > 0)
					{
						pos = touches[0].position;
					}
					else
					{
						pos = Input.mousePosition;
					}
					
					// Input positions have their origin at the bottom left, so y is flipped for
					// the HUD hit test; this position is not scaled by gestureScaling.
					pos.y = Screen.height - pos.y;
					
					if (HUD.instance.hitTestInteractable(pos))
					{
						triggered = false;
					}
					else
					{
						triggered = true;
					}

					// Without drag direction enabled, a trigger that has been used stays used
					// until release.
					if (enableSwipeDragDir)
					{
						triggerUsed = false;
					}

					angle = Angle.normaliseAngleDeg(Angle.angleBetweenDeg(Vector2.zero, averageDir));
				}
			}
		}
		
		// Release is detected on the down-to-up transition, so this cleanup runs once per touch.
		if (m_LastDown && !touchDown)
		{
			samplePoints.Clear();
			averageDir = Vector2.zero;
			currentDist = 0;
			triggered = false;
			triggerUsed = false;
			touchCount++;
		}
		
		m_LastDown = touchDown;
		m_LastFingerId = fingerId;

		lastUpdateTime = Time.timeSinceLevelLoad;
	}

	public Vector3 swipeDPadVector
	{
		get
		{
			// itz better to set these manually
			m_PlayerMoveVec.x = m_PlayerMoveVec.y = m_PlayerMoveVec.z = 0;

			// 45–135 degrees gives +Z, 225–315 gives −Z, below 45 or above 315 gives +X, and
			// 135–225 gives −X; the exact boundary angles match none and return the zero vector.
			float deg = Angle.normaliseAngleDeg(Angle.angleBetweenDeg(Vector2.zero, averageDir));
			if (deg < 135f && deg > 45f)
			{
				if (m_PlayerMoveVec.z == 0)
				{
					m_PlayerMoveVec = new Vector3(0, 0, 1);
				}
			}
			else if (deg > 225 && deg < 315)
			{
				if (m_PlayerMoveVec.z == 0)
				{
					m_PlayerMoveVec = new Vector3(0, 0, -1);
				}
			}
			else if (deg < 45 || deg > 315)
			{
				if (m_PlayerMoveVec.x == 0)
				{
					m_PlayerMoveVec = new Vector3(1, 0, 0);
				}
			}
			else if (deg > 135 && deg < 225)
			{
				if (m_PlayerMoveVec.x == 0)
				{
					m_PlayerMoveVec = new Vector3(-1, 0, 0);
				}
			}
			return m_PlayerMoveVec;
		}
	}
}
