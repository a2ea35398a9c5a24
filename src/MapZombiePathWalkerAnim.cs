using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;

/// <summary>
/// Walks one map zombie along a path of points at a steady speed, after a start delay. The owner
/// calls update every frame; the position follows from the time since the start, so a frame the
/// owner skips is caught up on the next call. The zombie faces the way it walks, shows when it
/// sets off and is taken off the map once it reaches the last point.
/// </summary>
public class MapZombiePathWalkerAnim
{
	// Map units per second.
	const float SPEED = 150f;

	public MovieClip zomb;
	public List<Vector2> points;
	/// <summary>
	/// The map content the walk takes place on.
	/// </summary>
	public DisplayObjectContainer screenContent;
	public bool isDone = false;

	private float m_StartTime = -1;
	private bool m_Started = false;

	public MapZombiePathWalkerAnim()
	{
	}

	public void start(float delay)
	{
		m_StartTime = Time.time + delay;
		m_Started = true;
		isDone = false;
	}

	public void update()
	{
		if (!m_Started || isDone || zomb == null)
		{
			return;
		}
		if (points == null || points.Count == 0)
		{
			finish();
			return;
		}

		float walked = (Time.time - m_StartTime) * SPEED;
		if (walked < 0)
		{
			return;
		}

		if (!zomb.visible)
		{
			zomb.visible = true;
			zomb.play();
		}

		Vector2 from = points[0];
		for (int i = 1; i < points.Count; i++)
		{
			Vector2 to = points[i];
			float length = Vector2.Distance(from, to);
			if (walked <= length && length > 0)
			{
				Vector2 pos = Vector2.Lerp(from, to, walked / length);
				face(to.x - from.x);
				zomb.x = pos.x;
				zomb.y = pos.y;
				return;
			}
			walked -= length;
			from = to;
		}

		zomb.x = from.x;
		zomb.y = from.y;
		finish();
	}

	private void face(float dx)
	{
		if (dx == 0)
		{
			return;
		}
		float sx = Mathf.Abs(zomb.scaleX);
		zomb.scaleX = (dx < 0) ? -sx : sx;
	}

	private void finish()
	{
		isDone = true;
		if (zomb.parent != null)
		{
			zomb.parent.removeChild(zomb);
		}
	}
}
