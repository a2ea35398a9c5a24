using System;

using UnityEngine;

namespace pumpkin.core.net
{
	/// <summary>
	/// What a URLLoader loads: a "resource://" path, a GET, or a POST of form or data.
	/// </summary>
	public class URLRequest
	{
		public string url;
		public string method = "GET";
		/// <summary>
		/// Body of a POST without form, sent as ASCII.
		/// </summary>
		public string data;
		public WWWForm form;
		/// <summary>
		/// Remote method name for ServiceManager.rpc(URLRequest).
		/// </summary>
		public string methodName;

		/// <summary>
		/// Joins a base url and a path with exactly one '/' between them. An empty side gives the
		/// other one unchanged.
		/// </summary>
		public static string joinUrl(string a, string b)
		{
			if (String.IsNullOrEmpty(a)) return b;
			if (String.IsNullOrEmpty(b)) return a;
			return a.TrimEnd('/') + "/" + b.TrimStart('/');
		}
	}
}
