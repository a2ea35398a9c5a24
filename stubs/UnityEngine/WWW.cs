// Stand-in for UnityEngine.WWW (engine not available): real HTTP through HttpClient (GET, or POST of form or raw bytes), and file:// URLs read from disk.
// The request completes before the constructor returns, so to the game the network answers within the frame
// (frames run faster than real time, and a game-time timeout must not fire before a real reply).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

		readonly string m_url;
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		// Written by the background task before isDone is set.
		string m_error;
		byte[] m_bytes = new byte[0];
		volatile bool m_isDone;

		public WWW(string url)
		{
			m_url = url;
			start(null, null);
		}

		public WWW(string url, WWWForm form)
		{
			m_url = url;
			start(form.data, form.headers);
		}

		// Posts the bytes as a form body.
		public WWW(string url, byte[] postData)
		{
			m_url = url;
			start(postData ?? new byte[0], null);
		}

		public string url { get { return m_url; } }

		public bool isDone { get { return m_isDone; } }

		// Null until done and on success; the status ("404 Not Found") or the failure otherwise.
		public string error { get { return m_isDone ? m_error : null; } }

		// The body received (empty until done).
		public byte[] bytes { get { return m_isDone ? m_bytes : new byte[0]; } }

		// The body as UTF-8 text (empty until done).
		public string text
		{
			get
			{
				if (!m_isDone) return "";
				string s = Encoding.UTF8.GetString(m_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		// The stand-in reads no asset bundle files.
		public AssetBundle assetBundle { get { return null; } }

		// Abandons a request still running.
		public void Dispose()
		{
			if (!m_isDone) m_cancel.Cancel();
		}

		// Escapes a string for use in a URL (spaces become '+').
		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s ?? "").Replace("%20", "+");
		}

		void start(byte[] postData, Dictionary<string, string> headers)
		{
			if (m_url != null && m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				readFile();
				return;
			}
			Task.Run(() => fetch(postData, headers)).Wait();
		}

		void readFile()
		{
			string path;
			try
			{
				path = new Uri(m_url).LocalPath;
			}
			catch (UriFormatException)
			{
				path = m_url.Substring("file://".Length);
			}
			try
			{
				m_bytes = File.ReadAllBytes(path);
			}
			catch (Exception)
			{
				m_error = "Couldn't open file " + path;
			}
			m_isDone = true;
		}

		async Task fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, m_url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else
						{
							request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token))
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
			finally
			{
				m_isDone = true;
			}
		}
	}
}
