using System;

using UnityEngine;

namespace pumpkin.core.net
{
	/// <summary>
	/// Binds an endpoint to a ServiceManager, which owns the queue and connection state; calls made
	/// here are forwarded to it.
	/// </summary>
	public class NetworkService 
	{
		protected string				m_EndPointUrl;
		protected ServiceManager		m_ServiceManager;
		
		/// <summary>
		/// A null manager is rejected here, so every other member can dereference m_ServiceManager
		/// without a check.
		/// </summary>
		public NetworkService (ServiceManager serviceManager, string endPointUrl ) {
			if (serviceManager == null ) {
				throw new System.Exception ("NetworkService '" + this + "' initialised with null serviceManager arg" );
			}
			
			m_EndPointUrl = endPointUrl;
			m_ServiceManager = serviceManager;

		}

		public ServiceManager serviceManager {
			get {
				return m_ServiceManager;
			}
		}

		public T getServiceManager<T>() where T:ServiceManager
		{
			return m_ServiceManager as T;
		}
		
		public string endPointUrl {
			get {
				return m_EndPointUrl;
			}
		}
		
		public string absoluteUrl {
			get {
				return m_ServiceManager.getBaseServiceUrl() + "/" + m_EndPointUrl;
			}
		}
		
		public string rpcUrl {
			get {
				// When joinBaseUrl is set, the manager's rpc joins the base URL itself, so the
				// bare endpoint is returned to avoid prefixing it twice.
				if ( m_ServiceManager.joinBaseUrl ) return m_EndPointUrl;
				return m_ServiceManager.getBaseServiceUrlWithEndpoint(m_EndPointUrl);
			}
		}
		
		public virtual IServiceCall rpc(string methodName) {
			// Passes the bare endpoint; the manager adds the base URL when joinBaseUrl is true.
			return m_ServiceManager.rpc( endPointUrl, methodName, null );
		}
		
		public virtual IServiceCall rpc(string methodName, params object [] callParams) {
			return m_ServiceManager.rpc( endPointUrl, methodName, callParams );
		}
		
		public bool isOnline {
			get {
				return	m_ServiceManager.getNetworkState() == NetworkState.Online;
			}
		}

	}
}
