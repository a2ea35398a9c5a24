using System.Collections.Generic;

using UnityEngine;

namespace pumpkin.core.net
{
	/// <summary>
	/// Runs URLLoader requests on the frame loop: each frame, loaders whose WWW is done (and
	/// resource loads at once) are completed through URLLoader.OnProcessComplete. Created on first
	/// use and kept across level loads.
	/// </summary>
	public class CoreURLLoaderManager : MonoBehaviour
	{
		private class DelayedRequest
		{
			public URLLoader loader;
			public float time;
		}

		private static CoreURLLoaderManager _instance;

		private List<URLLoader> m_Requests = new List<URLLoader>();
		private List<DelayedRequest> m_Delayed = new List<DelayedRequest>();

		public static CoreURLLoaderManager getInstance()
		{
			if (_instance == null) {
				GameObject obj = new GameObject("CoreURLLoaderManager");
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<CoreURLLoaderManager>();
			}
			return _instance;
		}

		/// <summary>
		/// The loader counts as loading until its request completes.
		/// </summary>
		public void addLoadRequest(URLLoader loader)
		{
			loader.loading = true;
			if (!m_Requests.Contains(loader)) m_Requests.Add(loader);
		}

		/// <summary>
		/// Sends the loader's last request again after delay seconds (real time, so a paused game
		/// still retries).
		/// </summary>
		public void addLoadRequestWithDelay(URLLoader loader, float delay)
		{
			loader.loading = true;
			DelayedRequest d = new DelayedRequest();
			d.loader = loader;
			d.time = Time.realtimeSinceStartup + delay;
			m_Delayed.Add(d);
		}

		void Update()
		{
			for (int i = 0; i < m_Delayed.Count; ) {
				DelayedRequest d = m_Delayed[i];
				if (Time.realtimeSinceStartup >= d.time) {
					m_Delayed.RemoveAt(i);
					d.loader.loading = false;
					d.loader.retryLast();
				} else {
					i++;
				}
			}

			// Completion may queue new requests, so the finished ones are taken off first.
			List<URLLoader> done = null;
			for (int i = 0; i < m_Requests.Count; ) {
				URLLoader loader = m_Requests[i];
				bool isResource = loader.request != null && loader.request.url != null
					&& loader.request.url.StartsWith(URLLoader.RESOURCE_URL_PREFIX);
				if (isResource || loader.www == null || loader.www.isDone) {
					m_Requests.RemoveAt(i);
					if (done == null) done = new List<URLLoader>();
					done.Add(loader);
				} else {
					i++;
				}
			}
			if (done == null) return;
			for (int i = 0; i < done.Count; i++) {
				done[i].loading = false;
				done[i].OnProcessComplete(this);
			}
		}
	}
}
