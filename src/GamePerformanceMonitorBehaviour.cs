/*
 * Measures frame rate and frame-time spikes in a Unity behaviour and stores them in the current
 * GamePerfStats, which can be sent to analytics. Update adds timeScale/deltaTime each frame and
 * publishes the mean as lastFps at the end of each updateInterval. A coroutine samples lastFps
 * every sampleInterval into a rolling window whose mean becomes averageFps. setPerfContext swaps
 * in a new stats object, optionally tracking the old one first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using pumpkin.analytics;
using pumpkin.core;

public class GamePerfStats
{
	public string trackId;
	public string screenId;
	private PerfSamppleContext sampleContext;
	/// <summary>
	/// A value of -1 marks a statistic not yet recorded, and the min/max updates treat it as unset.
	/// </summary>
	public float minFps = -1;
	public float maxFps = -1;
	public float averageFps = -1;
	public int lagSpikes = -1;
	public float minLagSpike = -1;
	public float maxLagSpike = -1;
	public Dictionary<string, int> componentMaxUsage = new Dictionary<string, int>();
	
	public GamePerfStats(string trackId, string screenId, PerfSamppleContext sampleContext)
	{
		this.trackId = trackId;
		this.screenId = screenId;
		this.sampleContext = sampleContext;
	}
	
	public Dictionary<string, object> toHash()
	{
		// trackId is not in the hash, because trackStats passes it as the analytics event name.
		Dictionary<string, object> hash = CoreApplication.Hash(
 		"screen", screenId,
		"minFps", minFps,
		"maxFps", maxFps,
		"averageFps", averageFps,
		"lagSpikes", lagSpikes,
		"minLagSpike", minLagSpike,
		"maxLagSpike", maxLagSpike,
		"componentMaxUsage", componentMaxUsage);
				
		return hash;
	}
}

public class GamePerformanceMonitorBehaviour : MonoBehaviour
{
	// Global instance
	private static GamePerformanceMonitorBehaviour _instance = null;

	protected GamePerfStats m_PerfStats = null;
	
	public float sampleInterval = 1;
	public int maxSamples = 10;
	public List<float> fpsSamples = new List<float>();
	
	public float updateInterval = 0.5f;
	
	// Accumulated frame rate
	private float accum = 0;

	// Frames per second
	public float lastFps = 0;

	// Frames rendered
	private int frames = 0;

	// Left time for current interval
	private float timeleft;

	// Frame time above this is a lag spike
	public float maxDt = 0.080f;
	public int lagSpikes = 0;

	public static GamePerformanceMonitorBehaviour instance 
	{
		get {
			if (_instance == null) 
			{
				_instance = (GamePerformanceMonitorBehaviour)FindObjectOfType(typeof(GamePerformanceMonitorBehaviour));
			}
			
			return _instance;
		}
	}

	private void Start()
	{
		timeleft = updateInterval;
		StartCoroutine(FpsSampler());
	}
	
	private IEnumerator FpsSampler()
	{
		while (true)
		{		
			yield return new WaitForSeconds(sampleInterval);
			
			// gather samples...

			fpsSamples.Add(lastFps);
			
			// Oldest samples are dropped first. With maxSamples 10 and sampleInterval 1, the
			// average covers roughly the last ten seconds.
			while (fpsSamples.Count > maxSamples)
			{
				fpsSamples.RemoveAt(0);
			}
			
			if (m_PerfStats != null)
			{
				float total = 0;
				for (int i = 0; i < fpsSamples.Count; i++)
				{
					total += fpsSamples[i];
				}
				m_PerfStats.averageFps = total / (float)fpsSamples.Count;
			}
		}
	}
	
	private void Update()
	{
		float dt = Time.deltaTime;

		// Interval ended - update fps and start new interval
		timeleft -= Time.deltaTime;
		// FPS is averaged per frame as timeScale/dt, so a paused or slowed game lowers the figure.
		// A zero deltaTime adds nothing here.
		if (Time.deltaTime > 0) accum += Time.timeScale/Time.deltaTime;
		++frames;

		if( timeleft <= 0.0 )
		{
			// Example: at timeScale 1 with a steady 0.02 s frame, each frame adds 50, so lastFps
			// becomes 50.
			lastFps = accum/frames;
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}

		if (dt > maxDt)
		{
			lagSpikes++;
		}
		
		// Update perf tracker
		if (m_PerfStats != null)
		{
			// frames is 0 only on the frame where an interval has just closed, so minFps is
			// compared only against a freshly computed lastFps.
			if (frames == 0 && (lastFps < m_PerfStats.minFps || m_PerfStats.minFps == -1))
			{
				m_PerfStats.minFps = lastFps;
			}
			if (lastFps > m_PerfStats.maxFps || m_PerfStats.maxFps == -1)
			{
				m_PerfStats.maxFps = lastFps;
			}
			m_PerfStats.lagSpikes = lagSpikes;
			// minLagSpike and maxLagSpike take every frame's deltaTime, not only frames above
			// maxDt.
			if (dt < m_PerfStats.minLagSpike || m_PerfStats.minLagSpike == -1)
			{
				m_PerfStats.minLagSpike = dt;
			}
			if (dt > m_PerfStats.maxLagSpike || m_PerfStats.maxLagSpike == -1)
			{
				m_PerfStats.maxLagSpike = dt;
			}
		}
	}

	public void setPerfContext(GamePerfStats stats, bool reportLast = true)
	{
		if (reportLast)
		{
			trackStats();
		}
		// Only the samples, spike count and lastFps are reset, while the per-frame accumulator and
		// interval timer keep running.
		fpsSamples.Clear();
		lagSpikes = 0;
		lastFps = 0;
		
		m_PerfStats = stats;
	}
	
	public void trackStats()
	{
		if (m_PerfStats == null) return;
		
		pumpkin.analytics.Analytics.track(m_PerfStats.trackId, m_PerfStats.toHash());
	}

	public void beginLevelLoad(string levelId)
	{
	}

	public void endLevelLoad(bool track = true)
	{
	}

	public GamePerfStats currentStats
	{
		get { return m_PerfStats; }
	}
}
