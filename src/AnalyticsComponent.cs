/*
 * Queues analytics events in memory and sends them in batches as JSON form posts. It can also
 * record logged errors and changes of the device ID as events. track builds each event with an id
 * or string-table index, optional data, a Unix-seconds timestamp and a running queue id, appends
 * it to m_TrackQueue and trims the queue to maxQueue. OnStart installs the component as the
 * Analytics implementation and starts the _analyticsPusher coroutine, which picks its wait by
 * queue size, removes a batch from the front and retries failed posts. submitId numbers both batch
 * posts and custom API posts.
 */
using UnityEngine;
using pumpkin.core.serialization.json;
using System.Collections;
using System.Collections.Generic;
using pumpkin.analytics;

public class AnalyticsComponent : CoreComponentBehaviour, IAnalyticsImplementation
{
    public float pushInterval = 30; // in secs

    /// <summary>
    /// Used instead of pushInterval when the queue holds more than pressureBatchCount events.
    /// </summary>
    public float pushIntervalPressure = 5; // in secs

    public int batchCount = 32; // How many track calls to batch at a time.

    /// <summary>
    /// It only affects which wait interval the pusher uses; a value of zero or less is replaced in
    /// OnStart by half of batchCount.
    /// </summary>
    public int pressureBatchCount = 0; // if High threshold reached, then uses different batch count.
    public int maxQueue = 128; // How many items max queue on device

    /// <summary>
    /// True drops the oldest events when trimming, false drops the newest.
    /// </summary>
    public bool queueTruncateFirst = true;

    public bool debug = false;

    public bool enablePush = true;

    public static AnalyticsComponent instance;

    /// <summary>
    /// Queue length recorded at the start of each pusher cycle, for inspection; it stays -1 until
    /// the first cycle runs.
    /// </summary>
    public int queueSz = -1;


    public string pushUrl;

    public float pushRetryWaitTime = 30; // Secs

    public int pushRetryCnt = 3;

    /// <summary>
    /// Incremented once per post, shared by batch pushes and custom API calls, and sent as "sid".
    /// </summary>
    public int submitId = 0;

    public bool enableUUIDChangeTrack = true;

    protected string m_LastUUID;

	// Debug stuff
	public string lastPushError;
	/// <summary>
	/// Counts events dropped by trimming since the last successful push; it is sent as "ttc" and
	/// reset to zero when a post succeeds.
	/// </summary>
	public int totalTruncateCnt;
    public int lastQueueId = 0;

    public List<string> stringTable = new List<string>();

    public bool enableErrorLog = true;
	
    public static string SECTION_NAME = "analytics";

    public static string UUID_CHANGE_TRACK = "udid_change";

    public static string LOG_ERROR_TRACK = "log_error";

    protected List<Dictionary<string, object>> 
		m_TrackQueue = new List<Dictionary<string, object>>();


    private List<Dictionary<string, object>>
        m_BatchList = new List<Dictionary<string, object>>();

    /// <summary>
    /// Unix epoch in UTC; event timestamps are whole seconds since this point.
    /// </summary>
    private static System.DateTime
        g_EpochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

	void Awake()
	{
		if (string.IsNullOrEmpty(configSectionName))
			configSectionName = SECTION_NAME;
	}

	public AnalyticsComponent()
	{
    }

    /// <summary>
    /// Static, so one delegate is created and reused; it forwards to whichever instance is current
    /// when a log arrives.
    /// </summary>
    private static UnityEngine.Application.LogCallback logCallback;
	void OnStart ()
	{
        instance = this;
        // For example, batchCount 32 gives 16, so more than 16 queued events switches the pusher
        // to the short wait.
        if (pressureBatchCount <= 0)
            pressureBatchCount = batchCount / 2;

        Analytics.implementation = this;
        StartCoroutine(_analyticsPusher());

        if (enableErrorLog)
        {
            if (logCallback == null)
            {
                logCallback = delegate(string condition, string stackTrace, LogType type)
                {
                    instance.logError(condition, stackTrace, type);
                };
            }
            Application.RegisterLogCallback(logCallback);
        }
	}

	public void track(string trackId, Dictionary<string, object>data)
	{
        if (debug)
            Debug.Log("AnalyticsComponent:track " + trackId + ", queueSz: " + m_TrackQueue.Count);

        // m_LastUUID is seeded with the current UUID on the first call, so later calls can
        // compare against it and report a change.
        if (string.IsNullOrEmpty(m_LastUUID))
            m_LastUUID = UUID.uuid;
        // The change event is added only while the queue is below maxQueue plus ten. It still uses
        // up a qid, and the trim below can remove it.
        if (enableUUIDChangeTrack && !string.IsNullOrEmpty(m_LastUUID) && UUID.uuid != m_LastUUID)
        {
            if (debug)
                Debug.Log("UUID change");
            Dictionary<string, object> trackPoint = new Dictionary<string,object>();
            trackPoint["id"] = UUID_CHANGE_TRACK;
            trackPoint["d"] = CoreApplication.Hash("last", m_LastUUID, "new", UUID.uuid);
            trackPoint["t"] = (int)(System.DateTime.UtcNow - g_EpochStart).TotalSeconds;
            trackPoint["qid"] = lastQueueId++;
            if (m_TrackQueue.Count < maxQueue + 10)
                m_TrackQueue.Add(trackPoint);

            m_LastUUID = UUID.uuid;
        }
        Dictionary<string, object> point = new Dictionary<string, object>();

        // An id found in stringTable is sent as its index in text form, so an id at index 2
        // becomes "2".
        if (stringTable.Contains(trackId))
        {
            point["id"] = stringTable.IndexOf(trackId).ToString();
        }
        else
            point["id"] = trackId;
        
        if (data != null)
            point["d"] = data;

        point["t"] = (int)(System.DateTime.UtcNow - g_EpochStart).TotalSeconds;
        point["qid"] = lastQueueId++;

        m_TrackQueue.Add(point);
        int truncationCount = 0;
		// With maxQueue 128 and 128 events already queued, adding one makes 129, so one event is
		// removed and one truncation is counted.
		while (m_TrackQueue.Count > maxQueue)
		{
			if (queueTruncateFirst)
			{
				m_TrackQueue.RemoveAt(0);
			}
			else
			{
				m_TrackQueue.RemoveAt(m_TrackQueue.Count - 1);
			}
            truncationCount ++;
		}
        totalTruncateCnt += truncationCount;
	}

	private IEnumerator _analyticsPusher()
	{
		while (true)
		{
            queueSz = m_TrackQueue.Count;

            if (debug)
                Debug.Log("AnalyticsComponent: Sleep " + pushInterval + ", cnt=" + m_TrackQueue.Count);

			if (m_TrackQueue.Count > pressureBatchCount) // faster pusing if qeueu pressure high
				yield return new WaitForSeconds(pushIntervalPressure);
			else
				yield return new WaitForSeconds(pushInterval);
            
            // While push is disabled, events keep queuing and track trims them, and the loop keeps
            // waiting.
            if (!enablePush)
                continue;

            if (debug && m_TrackQueue.Count > 0)
                Debug.Log("AnalyticsComponent:Pushing queueSz: " + m_TrackQueue.Count);

            if (m_TrackQueue.Count == 0)
                continue;

			m_BatchList.Clear();
            // Takes events from the front in queue order until batchCount is reached or the queue
            // is empty.
            while (m_TrackQueue.Count > 0) 
            {
                m_BatchList.Add(m_TrackQueue[0]);
                m_TrackQueue.RemoveAt(0);
                if (m_BatchList.Count >= batchCount)
                    break;
            }

			WWWForm form = new WWWForm();
			form.AddField("t", JSON.encode(m_BatchList));
			form.AddField("uid", UUID.uuid);
            form.AddField("sid", submitId ++);
			if (totalTruncateCnt > 0)
				form.AddField("ttc", totalTruncateCnt);

		    // Each failure waits pushRetryWaitTime before the next attempt. The batch has already
		    // left the queue, so if every attempt fails, the next cycle sends later events.
		    for (int i = 0; i < pushRetryCnt; ++i)
            {
				lastPushError = null;
                WWW w = new WWW(pushUrl, form);
            
                yield return w;
                if (w.error != null)
                {
                    if (debug)
                        Debug.LogWarning("AnalyticsComponent: " + w.error);
				    lastPushError = w.error;
				    yield return new WaitForSeconds(pushRetryWaitTime);
                }
                else
                {
					totalTruncateCnt = 0;
					lastPushError = null;
					break;
				}
			}
		}
    }

    public void clearQueue()
    {
        m_TrackQueue.Clear();
    }

    public void setEnablePush(bool setting)
    {
        enablePush = setting;
        // Toggles the behaviour's enabled flag along with the push flag.
        enabled = setting;
    }

    public void logError(string condition, string stackTrace, LogType type)
    {
        // Only LogType.Error entries become events; warnings, asserts and exceptions are ignored.
        if (type == LogType.Error)
        {
            track(LOG_ERROR_TRACK,
                CoreApplication.Hash("s", condition, "t", stackTrace));
        }
    }

    public void customApiCall(string endPointUrl, object jsonData = null)
    {
        StartCoroutine(CoCustomApiPost(endPointUrl, jsonData));
    }
    /// <summary>
    /// One-shot post with no retry; a failure is only logged, and submitId is consumed even when
    /// the post fails.
    /// </summary>
    private IEnumerator CoCustomApiPost(string endPointUrl, object jsonData = null)
    {
        WWWForm form = new WWWForm();

        if (jsonData != null)
            form.AddField("data", JSON.encode(jsonData));

        form.AddField("uid", UUID.uuid);
        form.AddField("sid", submitId++);

        WWW w = new WWW(endPointUrl, form);

        yield return w;
        if (w.error != null)
        {
            Debug.LogError("CoCustomApiPost " + endPointUrl + ", failed with error: " + w.error);
        }
    }
}
