/*
 * A MovieClip that plays at its own fps: it sums Unity frame time and advances a frame only after
 * more than 1/fps seconds.
 */
using UnityEngine;

using pumpkin.events;
using pumpkin.display;

public class FrameRateDisplayObjectContainer : MovieClip {

	public float fps;
	protected float m_Time = 0;

	public FrameRateDisplayObjectContainer(string uri, float fps):base(uri) {
		this.fps = fps;
	}
	
	public override void updateFrame(CEvent e) {
		
		m_Time += Time.deltaTime;
		
		if(m_Time > 1/fps) {
			// Resetting to zero throws away the leftover time.
			m_Time = 0;
			base.updateFrame(e);
		}
	}
}
