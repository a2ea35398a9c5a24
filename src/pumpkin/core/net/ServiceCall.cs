using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using pumpkin.core.net;
using pumpkin.core.events;

using UnityEngine;

namespace pumpkin.core.net {
	
	/// <summary>
	/// A single queued remote call. Subclasses supply run and internalUpdate, and must finish
	/// through handleResultSuccess or handleResultError so that isComplete becomes true.
	/// </summary>
	public class ServiceCall : EventDispatcher, IServiceCall {
		
		protected Type  _mapResultType;
		protected Type  _mapErrorType;
		protected object _result;
		protected object _rawResult;
		protected int _faultCode = -1;//default no fault
		
		protected bool          logErrors;
		
		/// <summary>
		/// Both values are in milliseconds, the same unit as NetUtils.getTimer.
		/// </summary>
		internal int CALL_TIMEOUT = 60 * 1000;
		internal int RETRY_INTERVAL = 1 * 1000;
		internal int MAX_RETRY = 1;
		
		protected List<ServiceCallback>	m_SuccessCallbacks = new List<ServiceCallback>();
		protected List<ServiceCallback>	m_FailureCallbacks = new List<ServiceCallback>();
		
		protected bool _success;
		protected bool cancelled;
		protected object _error;
		
		protected string tag;
		
		//---meta-data
		protected object userdata;
		protected int callCreateStartTime;
		
		protected int _id;

		protected string methodName;


		/// <summary>
		/// The creation time comes from the level clock in milliseconds, so it resets when a level
		/// loads.
		/// </summary>
		public ServiceCall () {
			
			callCreateStartTime = NetUtils.getTimer();
			
		}

		/// <summary>
		/// A null callback or one already in the list is ignored. Returns this so calls can be
		/// chained.
		/// </summary>
		public IServiceCall onSuccess(ServiceCallback cb) {
			if (cb == null) return this;
			int pos = m_SuccessCallbacks.IndexOf(cb);
			if (pos == -1) m_SuccessCallbacks.Add(cb);
			return this;
		}
		
		/// <summary>
		/// Sets mapResultType to T so the raw result is copied into a new T. On failure the
		/// callback receives an ERROR event carrying errorString and a null T.
		/// </summary>
		public void onResult<T>(Action<CoreErrorEvent, T> onCallback) where T : ValueObject
		{
			mapResultType = typeof(T);
			onSuccess (delegate (IServiceCall call) {
				onCallback(null, call.result as T);
			});
			
			onFailure (delegate (IServiceCall call) {
				
				CoreErrorEvent er = new CoreErrorEvent(CoreErrorEvent.ERROR);
				er.error = call.errorString;

				onCallback(er, (T)null);
			});
		}
		
		public void removeOnSuccess(ServiceCallback cb) {
			int pos = m_SuccessCallbacks.IndexOf(cb);
			if (pos != -1)
				m_SuccessCallbacks.RemoveAt(pos);
		}

		public IServiceCall onFailure(ServiceCallback cb) {
			if (cb == null) return this;
			int pos = m_FailureCallbacks.IndexOf(cb);
			if (pos == -1) m_FailureCallbacks.Add(cb);
			return this;
		}
		
		public void removeOnFailure(ServiceCallback cb) {
			int pos = m_FailureCallbacks.IndexOf(cb);
			if (pos != -1)
				m_FailureCallbacks.RemoveAt(pos);
		}
		
		protected virtual void handleResultSuccess(object callResultObject) {
			m_Done = true;
			// Stays false while mapping, so errorString does not report success if Activator or
			// copyAttributes throws.
			_success = false;
			//valueobject mapping
			if ( mapResultType != null && callResultObject != null) {
				//re-map return object to strongly typed return object
				object obj =  Activator.CreateInstance(mapResultType);
				// Types that are not ValueObject are wrapped so copyAttributes can fill the new
				// instance through the wrapper. _result is still the unwrapped obj.
				if ( obj is ValueObject ) {
					ValueObject.copyAttributes(callResultObject, obj);
				} else {
					//force wrap in ValueObject to dynamically map object
					ValueObject vo = new ValueObject(obj);
					ValueObject.copyAttributes(callResultObject, vo);
				}
				_result = obj;
			} else {
				_result = callResultObject;
			}
			
			// This reads the result property, which by now holds the mapped object, not the raw
			// callResultObject.
			_rawResult = result;
			_success = true;
			
			// Callbacks run after all state is set, so they can read result and isSuccess.
			for(int i=0; i < m_SuccessCallbacks.Count ; i++) {
				m_SuccessCallbacks[i]( this );
			}		
					
		}
		
		/// <summary>
		/// The error is mapped to mapErrorType only when an IO error event is present. Timeouts
		/// pass null and keep the plain message.
		/// </summary>
		protected virtual void handleResultError(object errorResultObject, IOErrorEvent ioError ) {
			m_Done = true;
			_success = false;		
			//error mapping
			if (mapErrorType != null && ioError != null) {
				var obj =  (ValueObject)Activator.CreateInstance(mapErrorType);
				ValueObject.copyAttributes(errorResultObject, obj);
				_error = obj;
			} else {
				_error = errorResultObject;
			}

			if (logErrors) {
				if (ioError != null) {
					Debug.LogWarning ("ServiceCall: '" + methodName + "' failed with error, reason: " + _error);
				} else {
					Debug.LogWarning ("ServiceCall: '" + methodName + "' failed with ioError, reason: " + _error);					
				}
			}
				
			_ioError = ioError;
			
			for(int i=0; i < m_FailureCallbacks.Count ; i++) {
				m_FailureCallbacks[i]( this );
			}
		}

		/// <summary>
		/// Set timeout error if needed
		/// </summary>
		internal void setTimeoutError(string detail = null)
		{
			// Both branches go through handleResultError, so a timed-out call is marked complete
			// and its failure callbacks run.
			if (String.IsNullOrEmpty (detail))
			{
				handleResultError ("Operation timedout", null);
			}
			else
			{
				handleResultError ("Operation timedout, " + detail, null);
			}
		}

		public virtual void run()
		{
			return;
		}
		
		public virtual void internalUpdate()
		{
			return;
		}
		
		public void cancel()
		{
			// Only sets the flag; nothing in this class checks it.
			cancelled = true;
		}
		
		public IEnumerator waitRpcCompletion() {
			// Timeout 0 waits with no limit.
			return ServiceManager.waitRpcCompletion(new ServiceCall[]{this}, 0);
		}	
		
		public IEnumerator waitRpcCompletion(int timeoutSec) {
			return ServiceManager.waitRpcCompletion(new ServiceCall[]{this}, timeoutSec);
		}	
		
		//getters/setters
		
		public Type mapResultType {
			set {	_mapResultType = value;	}
			get { return	_mapResultType; }
		}
		
		public Type mapErrorType {
			set {	_mapErrorType = value;	}
			get { return	_mapErrorType; }
		}

		public object result {
			get { return	_result; }
		}
		
		public object error {
			get { return	_error; }
		}
		
		public int faultCode {
			get { return _faultCode; }
		}
		
		// isComplete
		protected bool m_Done = false;
		public bool isComplete { 
			get {
				return m_Done;
			}
		}

		public int id { 
			get {
				return _id;
			}
		}
		
		/// <summary>
		/// The manager argument is not stored; only the id is kept.
		/// </summary>
		public void internalAddedToQueue(ServiceManager manager, int callId) {
			_id = callId;
		}
		
		public T getResult<T>() where T:class{
			return _result as T;
		}
		
		public T getError<T>() where T:class{
			return _error as T;
		}
		
		public bool	isSuccess {
			get {
				return	_success;
			}
		}
		
		protected IOErrorEvent _ioError;
		public IOErrorEvent ioError {
			get {
				return _ioError;
			}
		}
		
		protected int		_networkMaxRetryCount;
		public int			networkMaxRetryCount {
			get { return _networkMaxRetryCount; }
			set { _networkMaxRetryCount = value; }
		}

		public string errorString {
			get {
				// The stored error is preferred over the IO event. Returns null once the call has
				// succeeded.
				if (!_success) {
					if(error != null) {
						return error.ToString();
					}else if(ioError != null) {
						return ioError.ToString();
					}
					return "Unkown error";
				}
				return null;
			}
		}

		protected ServiceManager	m_ServiceManager;
	}
}
