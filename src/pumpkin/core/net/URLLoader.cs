using System;

using UnityEngine;
using pumpkin.core.resources;
using pumpkin.core.events;


namespace pumpkin.core.net
{
	public class URLLoader:EventDispatcher
	{
		//
		public static string RESOURCE_URL_PREFIX = "resource://";

		public bool loading; // is current srv call running
		protected object m_Resource;
		public WWW www;
		public bool cancelled;
		public URLRequest request;
		protected bool m_isResource;
		public int currentRetries;
		
		public int retryCount = 3;
		public float retryInterval = 1; //seconds
		
		#region delegates api
	
		public delegate void RequestHandler(URLLoader loader, URLRequest request);
		
		/// <summary>
		/// Static and replaceable, so every loader's load() goes through one shared handler.
		/// </summary>
		public static RequestHandler requestHandler = loadImpl;
		
		#endregion

		#region static api routines
		
		public void load(URLRequest request) {
			requestHandler(this, request);
		}
		
		public void close() {
			cancelled = true;
		}
		
		#endregion
		
		
		#region accessors
		
		public string text {
			get {
				if(www != null && www.error != null) {
					Debug.LogWarning("URLLoader.text when not valid");
					return null;
				}
				if (www != null)
					return www.text;
				if(m_Resource != null && m_Resource is TextAsset) {
					TextAsset ta = m_Resource as TextAsset;
					return ta.text;
				}
				if(m_Resource != null && m_Resource is string) {
					return m_Resource as string;
				}
				return null;
			}
		}

		public UnityEngine.Object resourceObject {
			get { 
				if (m_Resource is UnityEngine.Object) {
					return m_Resource as UnityEngine.Object;
				}
				return null;
			}
		}
		
		public object resource {
			get {
				if(m_Resource != null) {
					return m_Resource;
				}
				return null;
			}
		}

		#endregion
		
		
		/// <summary>
		/// Retry again the previous failed request
		/// </summary>
		public void retryLast () {
			loadImpl (this, request);
		}
		
		protected static void loadImpl(URLLoader loader, URLRequest request) {
			// A null request is ignored, and so is a load while one is already in progress. No
			// event is raised in either case.
			if (request == null) return;
			
			if(loader.loading) return;
			
			loader.request = request;

			if ( request.url != null && request.url.StartsWith(RESOURCE_URL_PREFIX) ) {
				loader.m_isResource = true;
			} else if(request.method == "POST" || request.form != null) {
				if(request.form != null) {
					loader.www = new WWW(request.url, request.form);
				} else {
					byte [] data = stringToAscii(request.data);
					loader.www = new WWW(request.url, data);
				}
			} else {
				loader.www = new WWW(request.url);
			}

			CoreURLLoaderManager.getInstance().addLoadRequest(loader);
		}
		
		/// <summary>
		/// A C# string  is UTF16 , We convert to ASCII since WWW likes UTF8
		/// </summary>
		/// <param name="str">Str.</param>
		internal static byte [] stringToAscii (string str) {
			// One byte per UTF-16 unit. Any character above 127, including each half of a
			// surrogate pair, becomes '?'.
			byte [] arrBytes = new byte[str.Length];
			for (int i=0; i<str.Length; i++) {
				char ch = str[i];
				if (ch <= 127) {
					arrBytes[i] = (byte) ch;
				} else {
					arrBytes[i] = (byte)'?';
				}
			}
			return arrBytes;
		}
		
		internal virtual void OnProcessComplete(CoreURLLoaderManager manager) {
			
			if( m_isResource ) {
				//URLLoader.RESOURCE_URL_PREFIX
				var resUrl = request.url.Substring(URLLoader.RESOURCE_URL_PREFIX.Length);
				// relative resource path
				m_Resource = CoreResources.Load(resUrl);
				// A missing resource is not retried and fails at once.
				if ( m_Resource != null ) {
					dispatchEvent(new CoreEvent(pumpkin.core.events.CoreEvent.COMPLETE));	
				} else {
					IOErrorEvent ev = new IOErrorEvent( IOErrorEvent.IO_ERROR );
					ev.error = "Resource not found, url: "+resUrl;
					dispatchEvent(ev);	
				}
			} else {
				if(www == null) {
					IOErrorEvent ev = new IOErrorEvent( IOErrorEvent.IO_ERROR );
					ev.error = "Internal error, www instance missing";
					dispatchEvent(ev);	
					return;
				}

				if(www.error != null ) {
					// With retryCount 3, up to 3 retries happen, each one retryInterval seconds
					// later and each announced by IO_ERROR_RETRY. The 4th failure raises IO_ERROR.
					if(retryCount > 0 && currentRetries < retryCount) {
						currentRetries ++;
						Debug.LogWarning("Retrying["+currentRetries+"] URLLoader request: " + request.url);
						manager.addLoadRequestWithDelay(this, retryInterval);
						IOErrorEvent ev = new IOErrorEvent( IOErrorEvent.IO_ERROR_RETRY );
						ev.error = ""+www.error+", url: "+www.url+", retrying["+currentRetries+"]";
						ev.retryCount = currentRetries;
						dispatchEvent(ev);	
						return;
					}
					IOErrorEvent er = new IOErrorEvent( IOErrorEvent.IO_ERROR );
					er.error = www.error+", url: "+www.url;
					dispatchEvent(er);	
				} else {
					// A cancelled load still raises errors and retries, but success is reported
					// without a COMPLETE event.
					if(!cancelled  ) {			
						dispatchEvent(new CoreEvent(pumpkin.core.events.CoreEvent.COMPLETE));	
					}
				}
			}
		}
		

		
	}
}
