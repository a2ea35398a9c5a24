using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;
using pumpkin.core.events;
using pumpkin.core.net;

namespace pumpkin.core.net {
	/// <summary>
	/// Runs at most one queued rpc call at a time from a per-frame updater, and tracks connection
	/// state, retries and pings. Calls are dequeued only while the state is WaitConnect or
	/// Connected.
	/// </summary>
	public class ServiceManager : EventDispatcher {
		public Type serviceCallType;
		public static ServiceManager globalInstance;
		public bool joinBaseUrl = true;
		
		// === State
		protected const int STATE_Disconnected = 0;
		protected const int STATE_WaitConnect  = 1;
		protected const int STATE_Connected	   = 2;
		protected const int STATE_WaitForConRetry = 3;
		protected const int STATE_NetFailed = 4;
		protected const int STATE_AuthFailed = 5;
		
		// Connection properties
		protected int WAIT_CONNECT_RETRY = 3000; // millseconds
		/// <summary>
		/// Static so that it can initialise m_WaitConnectTimeout. The update loop reads this
		/// constant and not the per-instance waitConnectTimeout.
		/// </summary>
		protected static int WAIT_CONNECT_TIMEOUT = 10000; // millseconds
		protected int DEFAULT_CONNECT_RETRY = 1;

		//
		protected int SERVER_PING_INTERVAL = 30000; // milliseconds
		
		// Max limit for IOErrors on running rpc calls
		// After this, we consider the connection as dead
		protected int MAX_IO_ERROR = 8;

		protected int MAX_PING_ERROR = 8;

		protected int IO_ERROR_CLEAR_INTERVAL = 5000; // milliseconds

		/// <summary>
		/// Stays 0 unless a subclass sets it, which allows one dequeue per frame.
		/// </summary>
		protected int MIN_RPCCALL_INTERVAL;
		
		protected bool PING_ENABLED = true;
		
		// Connection state
		protected int m_ConnState = -1;
		protected bool                        m_Debug=false;

		// Service call queue
		protected List<IServiceCall > m_RpcCallQueue = new List<IServiceCall>();

		// Currently running rpc call
		protected IServiceCall m_CurrentRpcCall;

		protected int m_StateChangeTime;
		protected int m_LastRpcCallTime;
		
		protected int m_ConnectRetryCnt;
		/// <summary>
		/// Only increased when a connection happens with a count already above zero. Nothing shown
		/// raises it from 0, so CONNECTED is dispatched on every connect in that case.
		/// </summary>
		protected int m_ConnectCnt;   // Track connections (2+ considered reconnections)
		protected int m_IOErrorCnt;
		protected int m_SuccessCallCnt; // Good call cnt
		
		protected int m_PingTime;
		protected int m_PingMsgId;
		protected int m_PingFailCnt;

		// unique id for rpc calls
		protected int m_LastId;

		
		/// <summary>
		/// Initializes a new instance of the <see cref="pumpkin.core.net.ServiceManager"/> class.
		/// </summary>
		public ServiceManager () {
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="pumpkin.core.net.ServiceManager"/> class.
		/// </summary>
		/// <param name="baseUrl">Base URL.</param>
		public ServiceManager(string baseUrl) {
			m_BaseServiceUrl = baseUrl;
		}

		/// <summary>
		/// Gets the base service url.
		/// </summary>
		/// <returns>The base service URL.</returns>
		public string getBaseServiceUrl() {
			return m_BaseServiceUrl;
		}
		/// <summary>
		/// Gets the base service url with endpoint.
		/// </summary>
		/// <returns>The base service url with endpoint.</returns>
		/// <param name="endPoint">End point.</param>
		public string getBaseServiceUrlWithEndpoint(string endPoint) {
			return URLRequest.joinUrl(m_BaseServiceUrl,endPoint);
		}

		protected string						m_BaseServiceUrl=String.Empty;

		protected float						m_WaitConnectTimeout = WAIT_CONNECT_TIMEOUT;

		public int connectRetryCount {
			set { m_ConnectRetryCnt = value; }
			get { return m_ConnectRetryCnt;}
		}

		public float waitConnectTimeout {
			set { m_WaitConnectTimeout = value; }
			get { return m_WaitConnectTimeout;}
		}

		protected int 						m_LastConnectionState = -1;
		
		protected bool 						m_HasUpdater;
		protected CoreNetUpdaterBehaivour		m_CoreUpdater;
		public void registerNetUpdater() {

			// The Unity null check also catches an updater whose GameObject was destroyed, so
			// registration runs again. While a live updater is set, the callback is never added
			// twice.
			if (!m_HasUpdater || !m_CoreUpdater) {

				// With m_LastRpcCallTime at 0, the first frame can dequeue a call at once.
				m_LastRpcCallTime = 0;

				m_HasUpdater = true;
				m_CoreUpdater = CoreNetUpdaterBehaivour.getInstance (GetType().ToString() + "Updater");
				m_CoreUpdater.addUpdateCallback(onNetUpdate);
			}
		}
		
		public void connect() {
			registerNetUpdater();
			if(m_Debug) {
				Debug.Log("BaseServiceManager:connect()");
			}

			m_IOErrorCnt = 0;
			m_PingFailCnt = 0;
			m_SuccessCallCnt = 0;
			
			// Records the state-change time that the WaitConnect timeout is measured from.
			_setNetState(STATE_WaitConnect, "connect");
			onConnect();
		}

		protected virtual void onConnect()
		{
			
		}

		// Disconnect and clear all failed calls
		public virtual void disconnect() {

			// Only pending queued calls are dropped. A running call and its callbacks are left
			// untouched.
			flushFailedCalls();

			_setNetState(STATE_Disconnected, "disconnect");
			
		}

		public virtual void onNetUpdate(CoreNetUpdaterBehaivour updater) {
			update();
		}
		
		// app layer call
		//
		public void update() {
			// check state
			
			if ( m_Debug && m_LastConnectionState != m_ConnState ) {
				m_LastConnectionState = m_ConnState;
				Debug.Log("VOnUpdate change connectionState=" + getNetworkState());						
			}
			
			bool processCalls = false;
			switch(m_ConnState) {
			case STATE_Disconnected:

				break;				
			case STATE_WaitConnect:
				// After 10000 ms without a connection an exhausted retry budget is reset to
				// DEFAULT_CONNECT_RETRY. With the value 1, the next retry wait decrements it to 0
				// and goes straight to NetFailed.
				if((NetUtils.getTimer() - m_StateChangeTime) > WAIT_CONNECT_TIMEOUT) {
					if (m_ConnectRetryCnt <= 0)
						m_ConnectRetryCnt  = DEFAULT_CONNECT_RETRY;
					_setNetState(STATE_WaitForConRetry,"VOnUpdate:STATE_WaitConnect");
				}
				// Queued calls still run while waiting to connect, so the connect request itself
				// can be sent.
				processCalls = true;
				break;
			case STATE_Connected:
				processCalls = true;
				break;				
			case STATE_WaitForConRetry:
				// Waits WAIT_CONNECT_RETRY, 3000 ms, after entering this state. Each expiry uses
				// up one retry.
				if((NetUtils.getTimer() - m_StateChangeTime) > WAIT_CONNECT_RETRY) {
					m_ConnectRetryCnt--;
					if(m_ConnectRetryCnt <= 0) {
						_setNetState(STATE_NetFailed,"VOnUpdate:STATE_WaitForConRetry");
					}else{
						_setNetState(STATE_WaitConnect,"VOnUpdate:STATE_WaitForConRetry");
						// connect() sets WaitConnect again; it is already set, so the state change
						// is skipped. It also resets the error and ping counters.
						connect();
					}
				}
				break;
				
			case STATE_NetFailed:
				break;
			}


			if (processCalls) {
				if (PING_ENABLED) {
					// A ping id other than -1 means a ping is in flight. After
					// WAIT_CONNECT_TIMEOUT the ping is abandoned by resetting the id, and the ping
					// failure count is not touched.
					if (m_PingMsgId != -1) {
					
						if((NetUtils.getTimer() - m_PingTime) > WAIT_CONNECT_TIMEOUT ) {
						m_PingTime = NetUtils.getTimer();

						m_PingMsgId = -1;
						}
					}else if ( (NetUtils.getTimer() - m_PingTime) > SERVER_PING_INTERVAL) {
		
						m_PingTime = NetUtils.getTimer();
						doPing();
					}
				}

				// only 1 rpc call can be running at a time
				bool isCurrentRpcCallComplete = false;
				
				if (m_CurrentRpcCall != null) {

					// The finished call is released in this frame, and the next one can start
					// below in the same frame.
					if (m_CurrentRpcCall.isComplete) {
						isCurrentRpcCallComplete = true;
						m_CurrentRpcCall = null;
					} else {
						m_CurrentRpcCall.internalUpdate();
					}

				} else {
					isCurrentRpcCallComplete = true;
				}
				
							

				// Throttles dequeuing to one call per MIN_RPCCALL_INTERVAL ms. The timestamp
				// updates even when the queue is empty.
				if((NetUtils.getTimer() - m_LastRpcCallTime) > MIN_RPCCALL_INTERVAL ) {

					m_LastRpcCallTime = NetUtils.getTimer();
					
					if (m_RpcCallQueue.Count > 0) {
						
						
						if (isCurrentRpcCallComplete) {						
							m_CurrentRpcCall = m_RpcCallQueue[0];
							m_RpcCallQueue.RemoveAt(0);
							
							if (m_Debug) {
								Debug.Log ("ServiceManager:rpcCallImpl " + m_CurrentRpcCall + ", qsz=" + m_RpcCallQueue.Count);
							}

							m_CurrentRpcCall.run();
							
						} 
						
					}
				}
			}

				
				
			

			// Requires more than MAX_IO_ERROR, so the 9th IO error triggers reconnect waiting.
			// Nothing shown increments m_IOErrorCnt.
			if ( m_ConnState == STATE_Connected && m_IOErrorCnt > MAX_IO_ERROR) {
				_setNetState(STATE_WaitForConRetry,"BaseServiceManager:update");
			}
			
		}
		
		/// <summary>
		/// The CHANGE event is dispatched before m_ConnState is updated. If a listener changes the
		/// state during dispatch, the oldState check below keeps that listener's value.
		/// </summary>
		protected void _setNetState(int newState, string debugCaller = "", bool fireEvents = true) {
			if(m_ConnState != newState) {
				if(m_Debug) {
					Debug.Log("BaseServiceManager:setNetState conState: " + _networkStateIdToEnum( newState ) + ", called=" + debugCaller);
				}

				m_StateChangeTime = NetUtils.getTimer();

				dispatchEvent(new NetworkStateChange(NetworkStateChange.CHANGE, newState));
				
				int oldState = m_ConnState;

				if(newState == STATE_Connected) {
					if(m_ConnectCnt <= 0) {
						if (fireEvents)
							dispatchEvent (new NetworkStateChange (NetworkStateChange.CONNECTED));
					} else {
						m_ConnectCnt++;
						if (fireEvents)
							dispatchEvent (new NetworkStateChange (NetworkStateChange.RECONNECTED));
					}
				} else {	
					
					// clear all call queue if can not reconnect
					if (newState != STATE_WaitConnect)
						flushFailedCalls();
						
					// FAIL fires when leaving Connected, or when entering NetFailed from any
					// state.
					if( (m_ConnState == STATE_Connected && newState != STATE_Connected) || newState == STATE_NetFailed) {
						if (fireEvents) {
							var nsc = new NetworkStateChange (NetworkStateChange.FAIL);
							nsc.debug = "Network state changed (caller=" + debugCaller + ")";
							nsc.fatal = false;
							dispatchEvent (nsc);
						}
					}
				}

				if(oldState == m_ConnState) {
					m_ConnState = newState;
					if(m_Debug) {
						Debug.Log("BaseServiceManager:connState: " + _networkStateIdToEnum(newState));						
					}
				} else {
					if(m_Debug) {
						Debug.Log("\tBaseServiceManager:EventChangeConState connState:" + _networkStateIdToEnum(newState));						
					}
				}
			}
		}
		
		public void flushFailedCalls() {
			// Replaced rather than cleared, so a list obtained earlier from getCallQueue keeps the
			// old entries.
			m_RpcCallQueue = new List<IServiceCall>();
		}
		
		public  int  getNetState(){
			return m_ConnState;
		}

		public List<IServiceCall> getCallQueue()
		{
			return m_RpcCallQueue;
		}

		protected virtual void doPing() {
		}
		
		protected virtual void notifyPingFailure(string reasonInfo){
			m_PingFailCnt++;
			
			if(m_PingFailCnt >= MAX_PING_ERROR) {
				_setNetState(STATE_WaitForConRetry,"notifyPingFailure");
			}
		}
		

		public void setDebugLevel(int l) {
			m_Debug = l >0;
		}
		
		public int getDebugLevel() {
			if(m_Debug){
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// serviceCallType needs a public parameterless constructor. The endpoint, method and
		/// parameters are not passed to it, so a subclass must override this to use them.
		/// </summary>
		public virtual IServiceCall createServiceCallInstance(string endPoint, string methodName, IList callParams) {
			if (serviceCallType != null) {
				var instance = Activator.CreateInstance (serviceCallType);
				return (IServiceCall)instance;
			}
			throw new Exception ("newCall not implemented");
		}


		
		public virtual IServiceCall rpc(URLRequest url) {
			return rpc (url.url, url.methodName, null);
		}
		
		public virtual IServiceCall rpc(URLRequest url, params object[] callParams) {
			return rpc (url.url, url.methodName, callParams);
		}
				
		public virtual IServiceCall rpc(string endPoint, string methodName) {
			return rpc (endPoint, methodName, null);
		}
		
		/// <summary>
		/// Always queues the call, whatever the connection state.
		/// </summary>
		public virtual IServiceCall rpc(string endPoint, string methodName, params object[] callParams) {
		
			if(joinBaseUrl) {
				endPoint = getBaseServiceUrlWithEndpoint(endPoint);
			}
			IServiceCall call = createServiceCallInstance(endPoint, methodName, callParams);
			
			queueCall(call);

			if(m_Debug) {
				Debug.Log("BaseServiceManager:rpc() endPoint '" + endPoint + "', methodName '" + methodName + "', queueSz:" + m_RpcCallQueue.Count);
			}
			return call;
		}
		
		public bool queueCall(IServiceCall pRpcCall) {
			// Assigns a new id before the duplicate check, so requeueing the same instance changes
			// its id and still uses up a number.
			pRpcCall.internalAddedToQueue(this, m_LastId);
			m_LastId++;
			

				// make sure it is not in queue yet
				for(int i = 0; i < m_RpcCallQueue.Count; i++) {
					if (m_RpcCallQueue[i] == pRpcCall) {
						return true;
					}
				}
				
				m_RpcCallQueue.Add(pRpcCall);

			return true;
			
		}

		/// <summary>
		/// Coroutine that yields once per frame until every call is complete. With timeoutSec above
		/// 0, the time is checked every 8 frames in whole seconds, so the timeout can overrun by up
		/// to 8 frames plus rounding.
		/// </summary>
		public static IEnumerator waitRpcCompletion(IServiceCall [] calls, int timeoutSec) {
			bool allComplete = false;
			int delay = 0;
			uint startTime = NetUtils.time();
			bool timedout = false;
			while(!allComplete) {
				allComplete = true;
				for (int i =0 ; i<calls.Length; i++) {	
					if (!calls[i].isComplete)
					{
						allComplete = false;
						break;//to outter loop
					}
				}
				
				yield return new WaitForEndOfFrame();

				// check elapsed time every 8 frames
				if (timeoutSec > 0) {
					delay++;
					if ((delay >=8)) {
						delay = 0;

						if ((NetUtils.time() - startTime) > timeoutSec) {
							timedout = true;
							break; // timeout
						}
					}
				}
			}

			// Only ServiceCall instances can be failed on timeout. Other IServiceCall
			// implementations stay incomplete.
			if (timedout) {
				for (int i =0 ; i<calls.Length; i++) {	
					if (!calls[i].isComplete)
					{                    
						// set call instance timeout error
						var sc = calls[i] as ServiceCall;
						if (sc != null) {
							sc.setTimeoutError ("waitRpcCompletion() call timedout, underlying service call failed to respond in time!");
						}
					}
				}
			
			}
			
			yield return new WaitForEndOfFrame();
		}
		

		
		
		#region flash style helpers
		public NetworkState getNetworkState() {
			return _networkStateIdToEnum(m_ConnState);
		}
		public void setNetworkState(NetworkState networkState ) {
			_setNetState(_networkEnumToStateId(networkState),"setNetworkState");	
		}

		/// <summary>
		/// WaitConnect and WaitForConRetry both map to WaitRetry, and Disconnected and NetFailed
		/// both map to Offline, so mapping back is not exact.
		/// </summary>
		protected NetworkState _networkStateIdToEnum(int id) {
			switch(id) {
			case STATE_Disconnected:
				return NetworkState.Offline;
			case STATE_WaitConnect:
				return NetworkState.WaitRetry;
			case STATE_Connected:
				return NetworkState.Online;
			case STATE_WaitForConRetry:
				return NetworkState.WaitRetry;
			case STATE_NetFailed:
				return NetworkState.Offline;
			}
			return NetworkState.UnkownUserStateId;
		}

		protected int _networkEnumToStateId(NetworkState id) {
			switch(id) {
			case NetworkState.Offline:
				return STATE_Disconnected;
			case NetworkState.WaitRetry:
				return STATE_WaitConnect;
			case NetworkState.Online:
				return STATE_Connected;
			}
			return STATE_Disconnected;
		}

		public bool isOnline {
			get {
				return	getNetworkState() == NetworkState.Online;
			}
		}
		
		#endregion

		#region getter/setters

		public bool verboseLogging {
			set {
				m_Debug = value;
			}
			get {
				return m_Debug;
			}
		}

		#endregion
		
	}
}
