using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using pumpkin.core.events;
using pumpkin.core.app;
using pumpkin.core.net;
using pumpkin.core.serialization.json;

/// <summary>
/// This component is the base class for an 'engine'. Child components ( CoreComponentBehaviour ) are configured during the app initialisation stage
/// from the configuration section named after them.
///
/// 
/// Configuration settings and options can be manipulated via the configure()
/// Application events such as fatal error and application ready can be subscribed to.
///
/// app functions include level loading and management
/// </summary>
public class  CoreApplication :  MonoBehaviour {

    public delegate void AppEvent( CoreFrameworkEvent e );
    public delegate void AppErrorEvent( CoreFrameworkErrorEvent e );

    //properties
    public static string CONFIG_SECTION_GLOBAL = "GLOBAL";
    /// <summary>
    /// Keyed by section name; each value maps a component field name to its raw config value,
    /// converted only when applyConfig runs.
    /// </summary>
    protected Dictionary< string,IDictionary> m_ConfigurationSections = new Dictionary<string, IDictionary>();

    //options
    public bool broadcastOnAppReady = true;         // automatically broadcast ( event ) that this app as ready - when all components have initialised
    /// <summary>
    /// Awake reads this to keep a single live instance; when false, the instance never claims
    /// m_isActiveInstance, so a later persisting copy treats itself as the first.
    /// </summary>
    public bool persistBetweenLevels = true;    // when true then this app will be made persistent betwen level loads

    // app persistance data
    private static CoreApplication _instance;
    /// <summary>
    /// Filled by DefaultLevelLoader just before the scene load, so it can be read once the new
    /// scene is running.
    /// </summary>
    public ValueObject currentLevelOptions;
    /// <summary>
    /// Only the surviving instance has this set; Awake uses it to tell the original apart from
    /// copies that arrive with a newly loaded scene.
    /// </summary>
    [System.NonSerialized] private bool m_isActiveInstance;

    /// events that can be subscribed to 
    protected List< AppEvent > m_OnReady								    = new List<AppEvent>();
    /// <summary>
    /// Flushed once during the first Start; the list is emptied as callbacks run.
    /// </summary>
    protected List< AppEvent > m_OnConfigure                                = new List<AppEvent>();
    protected List< AppErrorEvent > m_OnFatalError                          = new List<AppErrorEvent>();
    protected List< AppEvent > m_OnLevelChange                              = new List<AppEvent>();
    protected bool m_QueueUserIdentityChangeEvent;

    /// guarded members - again for subclasses to get weird
    [System.NonSerialized] private int m_LastLoadedLevelId                  = -2;
    [System.NonSerialized] private bool m_ComponentHandlesOnReady;
    [System.NonSerialized] private ICoreComponent m_OnReadyHandlerComponent;
    /// <summary>
    /// Set at the end of Start and never cleared, so ready callbacks registered after init still
    /// fire on the next Update.
    /// </summary>
    [System.NonSerialized] private bool m_ProcessOnReadyEvents;
    /// <summary>
    /// Starts true so configure callbacks are flushed only by the first Start.
    /// </summary>
    [System.NonSerialized] private bool m_ProcessOnConfigureEvents          = true;
    /// <summary>
    /// Once set, Update returns early and Start stops after the component currently starting.
    /// </summary>
    [System.NonSerialized] private bool m_FatalError;                                       // fatal error caused
    private bool m_Ready                                                    = false;
    /// <summary>
    /// Armed after init and after every level change; Update clears it after sending OnAppReady
    /// once.
    /// </summary>
    private bool m_BroadcastOnReady                                         = false;

    /// progress event
    public delegate void AppProgressEvent( CoreComponentInitEvent e );
    /// <summary>
    /// A multicast event with no duplicate check, unlike the lists above; registering the same
    /// delegate twice makes it fire twice.
    /// </summary>
    protected event AppProgressEvent OnInitialiseProgress;

    /// Loaders
    public ILevelLoader levelLoader = new DefaultLevelLoader();


    //--------------------------------------------------------------------------------
    // interface overrides
    //--------------------------------------------------------------------------------

    // public facing

    /// <summary>
    /// Registers a new delegate for event : FRAMEWORK_READY 
    /// </summary>
    /// <param name="e">event callback</param>
    public void registerOnReady( AppEvent e ) { if (m_OnReady.Contains(e) == false) m_OnReady.Add(e); }
    /// <summary>
    /// Registers a new delegate for event : FRAMEWORK_CONFIGURE 
    /// </summary>
    /// <param name="e">event callback</param>
    public void registerOnConfigure(AppEvent e){ if (m_OnConfigure.Contains(e) == false) m_OnConfigure.Add(e); }
    /// <summary>
    /// Registers a new delegate for event : FRAMEWORK_ON_INITIALISE_PROGRESS 
    /// </summary>
    /// <param name="e">event callback</param>
    public void registerOnInitialiseProgress(AppProgressEvent e){ OnInitialiseProgress += e; }
    /// <summary>
    /// Registers a new delegate for event : FRAMEWORK_FATAL_ERROR
    /// </summary>
    /// <param name="e">event callback</param>
    public void registerOnFatalError(AppErrorEvent e){ if (m_OnFatalError.Contains(e) == false) m_OnFatalError.Add(e); }
    /// <summary>
    /// Registers a new delegate for event :  FRAMEWORK_LEVEL_CHANGE 
    /// </summary>
    /// <param name="onCallback">callback delegate</param>
    public void registerLevelChange( AppEvent onCallback ) { if (m_OnLevelChange.Contains(onCallback) == false) m_OnLevelChange.Add(onCallback); }
    /// <summary>
    /// un-register from a level change event previously registered
    /// </summary>
    /// <param name="onCallback">callback delegate</param>
    public void unRegisterLevelChange( AppEvent onCallback )  { 
        if (m_OnLevelChange.Contains(onCallback)){ m_OnLevelChange.Remove(onCallback); }
    }

    /// <summary>
    /// not available - logs an error
    /// </summary>
    public void fireOnReadyEvent(){ Debug.LogError("Not implemented"); }

    //--------------------------------------------------------------------------------
    // Level change Management
    //--------------------------------------------------------------------------------

    /// <summary>
    /// Fires all level change events - used internally
    /// </summary>
    public virtual void fireLevelChangeEvent(){

        CorePersistenceDataBehaviour cpdb = getCorePersistenceDataBehaviour();
        // Only loadLevel sets this flag, so a scene that was not loaded through it raises no level
        // change.
        if (cpdb.isLevelChange){

            // Cleared before dispatch so a second duplicate app in the same scene does not fire
            // the event again.
            cpdb.isLevelChange = false;

            CoreFrameworkEvent e = new CoreFrameworkEvent( CoreFrameworkEvent.LEVEL_CHANGED );

            /// all child components
            foreach(CoreComponentBehaviour c in getCoreComponentsByPriority())
            {
                // Child components hear about the change in priority order, before the delegates;
                // DontRequireReceiver keeps components without the method quiet.
                c.SendMessage( "OnLevelChange" , SendMessageOptions.DontRequireReceiver );
            }

            /// registered delegates
            for (int i = 0; i < m_OnLevelChange.Count; i++)
            {
                if (m_OnLevelChange[i] == null){ continue; }
                // Unlike ready and fatal error callbacks, level change delegates stay registered
                // and fire on every change.
                m_OnLevelChange[ i ]( e );
            }


            // Because m_ProcessOnReadyEvents stays true after init, the next Update sends
            // OnAppReady to the objects of the new scene.
            m_BroadcastOnReady = true;
        }
    }


    //--------------------------------------------------------------------------------
    // CoreComponent Implementation
    //--------------------------------------------------------------------------------


	public virtual void Awake()
	{
		// check to see if another instance of this object exists ( either in the starting scene or another level ), in this case we just destroy it
		if (persistBetweenLevels == true) {
			// The result includes this instance and only active objects.
			CoreApplication[] prevInstances = (CoreApplication[])FindObjectsOfType(typeof(CoreApplication));
			CoreApplication activeInstance = null;
			for(var i = 0; i < prevInstances.Length ; i ++ ){ if (prevInstances[i].m_isActiveInstance) { activeInstance = prevInstances[i]; } }
			if (activeInstance == null){

				// this is the first
				m_isActiveInstance = true;
				DontDestroyOnLoad(gameObject);
			} else {
				// A copy that arrived with the new scene removes itself and has the surviving
				// instance raise the level change; returning here leaves its own flag unset.
				if (activeInstance != this){

					Destroy(gameObject);
					activeInstance.fireLevelChangeEvent();
					return;
				}
			}
            m_isActiveInstance = true;
        }
    }

    //
    // Update is called once per frame
    //
	public void Update(){

        // check for fatal error
        if (m_FatalError){ return; }

        /// check for level change 
        if (Application.loadedLevel != m_LastLoadedLevelId){
            m_LastLoadedLevelId = Application.loadedLevel;
            fireLevelChangeEvent();
        }


        //
        // process onReady events, and start all child components
        //
        if ( m_ProcessOnReadyEvents ){

            // Each callback is removed before it runs, so it fires exactly once, and one added
            // during a callback is picked up by this same loop.
            while (m_OnReady.Count > 0)
            {
                AppEvent eventCallback = m_OnReady[0];
                m_OnReady.RemoveAt(0);
                CoreFrameworkEvent readyEvent = new CoreFrameworkEvent( CoreFrameworkEvent.READY );
                eventCallback( readyEvent );
            }

            // broadcast the onReady event if needed
            if ( m_BroadcastOnReady ){
            	m_BroadcastOnReady = false;

                // Scans every active GameObject in the scene, so it runs only when the broadcast
                // is armed.
                GameObject[] allGameObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
                for(var i = 0; i < allGameObjects.Length ; i ++ ){
                	allGameObjects[i].SendMessage( "OnAppReady" , SendMessageOptions.DontRequireReceiver );
                }
			}
        }
    }

    //
    // kick off all of the components
    //
    public virtual  IEnumerator Start()
    {
        // objects will persist between loaded levels
        if ( persistBetweenLevels ){ DontDestroyOnLoad(gameObject); }

        // get all child scripts from this script and sort them in terms of execution order
        CoreComponentBehaviour[] components = getCoreComponentsByPriority();

        //
        // we need to set up configured objects now, so dispatch any config and OnAppConfigure events that may have been subscribed
        // to the components during level loading
        //
        if (m_ProcessOnConfigureEvents == true )
        {
            m_ProcessOnConfigureEvents = false;
            // Only callbacks registered before this first Start run; later registrations are
            // stored, but this loop is not reached again.
            while (this.m_OnConfigure.Count > 0)
            {
                AppEvent e = m_OnConfigure[0];
                m_OnConfigure.RemoveAt(0);
                CoreFrameworkEvent configureEvent = new CoreFrameworkEvent( CoreFrameworkEvent.CONFIGURE );
                e( configureEvent );
            }
        }


        //
        // run configure rules on any component that has a registered configSectionName
        //
        var i = 0;
        IDictionary sectionConfigDict;

        // components was gathered before the configure callbacks ran, so children added by those
        // callbacks are neither configured nor started here.
        for (; i < components.Length; i++)
        {
            ICoreComponent component = components[i];
            // The default is the component's type name, so an empty result only comes from an
            // override.
            string configName = component.getConfigSectionName();
            if (String.IsNullOrEmpty(configName))
            {
                Debug.LogWarning("Component.getConfigSectionName() returns null name on component type '" + component.GetType().Name + "'");
                continue;
            }

            sectionConfigDict = getConfigurationSection(configName);
            // With no matching section, the component keeps its inspector values.
            if (sectionConfigDict == null){ continue; }

            // this will potentially throw config errors if mismatched types are returned from the config
            component.applyConfig(sectionConfigDict);
        }


        //
        // Components are initialised ( started ) in priority order. For sequential checks all componenst will start before execution returns
        // for async components like file loaders and any component that uses delays to check some state, 1.0f of progress must be
        // fired as broadcast and subscribed to from the start callback to ensure chain sequentially carries on.
        // Example - a component that does async file loading should await to the load operation to be completed before firing the
        // progress broadcast and starting any other components and leaves. This causes OnStart of the component 'next in the chain' to delay
        // until the files are loaded 
        //

        var debugLogComponents = false;



        for ( i = 0 ; i < components.Length ; i ++ ){

            ICoreComponent component = components[i];

            if (OnInitialiseProgress != null)
            {
                OnInitialiseProgress(new CoreComponentInitEvent(CoreComponentInitEvent.INIT_COMPLETE, component));
            }



            // Time.time only advances between frames, so a start that finishes without yielding
            // logs a duration of 0.
            var componentStartTime = Time.time;
            if (debugLogComponents){ Debug.Log("BEGIN: " + components[i] + ".OnComponentStart()");}

            // start the call chain and await possible async completion. The next component in the chain will not start until the previous has completed
            yield return StartCoroutine( components[i].OnComponentStart() );

            if (debugLogComponents){ Debug.Log("END: " + components[i] + ".OnComponentStart(), took: " + (Time.time - componentStartTime) ); }

            // halt component init if a fatal error has been raised
            if (m_FatalError){  Debug.LogWarning("CoreApplication Fatal error detected during initialisation, aborting component init"); yield break; }

            if (OnInitialiseProgress != null)
            {
                OnInitialiseProgress(new CoreComponentInitEvent(CoreComponentInitEvent.INIT_COMPLETE, component));
            }
		}


		// same again but for OnComponentStartComplete
		for ( i = 0; i < components.Length; i ++ ){

			// This second pass begins only after every component has finished OnComponentStart, so
			// OnStartComplete can rely on all the others having started.
			CoreComponentBehaviour component = components[i];
			yield return StartCoroutine( component.OnComponentStartComplete() );
			// halt component start complete if a fatal error has been raised
			if (m_FatalError){  Debug.LogWarning("CoreApplication Fatal error detected during initialisation (completion phase), aborting component init"); yield break; }
		}




        // in some cases a component may need to 'take ownership' of app init - like a lobby system for example
        // this would hold up release of OnReady until unlocked. 
        if (m_ComponentHandlesOnReady == false )
        {
            // When a component has claimed ready handling, Start leaves these unset, so OnReady
            // callbacks and the OnAppReady broadcast stay held.
            m_ProcessOnReadyEvents  = true;
            m_Ready                 = true;
            m_BroadcastOnReady      = true;
        }
    }

    public virtual CoreComponentBehaviour[] getCoreComponentsByPriority(){
        // Includes a component on this object itself and skips inactive children; a new array is
        // built and sorted on every call.
        CoreComponentBehaviour[] allComponents = GetComponentsInChildren<CoreComponentBehaviour>();
        Array.Sort(allComponents, new ComponentSorter());
        return allComponents;
    }

    //--------------------------------------------------------------------------------
    // configure applciation behaviour
    //--------------------------------------------------------------------------------

    /// <summary>
    /// obtain the global instance of CoreApplication
    /// </summary>
    public static CoreApplication instance{
        get {
            // A destroyed instance compares equal to null in Unity, so the cache is refreshed with
            // a new lookup.
            if (_instance == null){ _instance = ( CoreApplication )FindObjectOfType(typeof(CoreApplication)); }
            return _instance;
        }
    }

    /// <summary>
    /// create an new 'default' instance of CoreApplication if nothing is in the scene
    /// </summary>
    public static CoreApplication createInstance(){
        // Adding the component runs its Awake at once, and since persistBetweenLevels defaults to
        // true, the new object becomes the active instance.
        if (instance != null){ return instance; }
        var obj_instance = new GameObject();
        obj_instance.name = "CoreApplication";
        return obj_instance.AddComponent<CoreApplication>();
    }


    /// <summary>
    /// Fires the OnInitialiseProgress event
    /// </summary>
    /// <param name="e">The CoreComponentInitEvent to be dispatched</param>
    public void fireOnInitialiseProgressEvent( CoreComponentInitEvent e ){
        if (OnInitialiseProgress != null)
        {
            OnInitialiseProgress( e );
        }
    }

    /// <summary>
    /// Add a new child CoreComponent
    /// </summary>
    /// <typeparam name="T">CoreComponentBehaviour - type to add</typeparam>
    /// <returns>The newly created component</returns>
    public T AddCoreComponent<T>( ) where T : CoreComponentBehaviour{
        var gameObject      = new GameObject();
        gameObject.name     = typeof(T).ToString();
        // Parenting under this app lets getCoreComponentsByPriority find it; if added after Start
        // has gathered components, it is neither configured nor started.
        gameObject.transform.parent = this.transform;
        var component       = gameObject.AddComponent<T>();
        return component;
    }

    /// <summary>
    /// Mark that a component will handle OnStart events ( such as an external server connectivity manager )
    /// </summary>
    /// <param name="component"></param>
    /// <param name="setting"></param>
    public void setComponentHandlesOnReady( ICoreComponent component, bool setting ){
        m_OnReadyHandlerComponent = component;
        // Only this flag gates the ready release in Start; the component is stored just so
        // setOnReadyHandler can return it. Call this before Start finishes.
        m_ComponentHandlesOnReady = setting;
    }

    /// <summary>
    /// Return the registered onReady handler
    /// </summary>
    /// <returns></returns>
    public ICoreComponent setOnReadyHandler(){
        return m_OnReadyHandlerComponent;
    }

    /// <summary>
    /// Request mode to the specified level. This could be overridden to explicitly handle dress transitions
    /// </summary>
    /// <param name="levelName">Name of the level.</param>
    public virtual void loadLevel( string levelName , ValueObject levelOptions = null ){
        var cpd = getCorePersistenceDataBehaviour();
        // DontDestroyOnLoad applies only to root objects, so the data object is detached first.
        cpd.transform.parent = null;
        DontDestroyOnLoad( cpd.gameObject );

        // seed for persistence level checks
        cpd.isLevelChange = true;
        // Counts load requests, including loads a custom loader may later defer.
        cpd.levelLoadCount ++;

        // remove the child components from this game object chain
        foreach(CoreComponentBehaviour task in getCoreComponentsByPriority()){
            if (task.persistBetweenLevels == false){
                // Detached children become roots of the current scene, so they are destroyed with
                // it instead of travelling with the persistent app.
                task.transform.parent = null;
            }
        }

        // default level loader uses Application.LoadLevel, however a 3rd party loader could be plugged in, such as UMA Manager, which allows
        // for dress room flow
        levelLoader.OnLoadLevel(levelName, levelOptions);
    }

    /// <summary>
    /// obtain the persistence data behaviour
    /// </summary>
    public virtual CorePersistenceDataBehaviour getCorePersistenceDataBehaviour(){
        // Only an active object is found; if there is none, a new one is created, so this never
        // returns null.
        var obj = FindObjectOfType(typeof(CorePersistenceDataBehaviour));
        CorePersistenceDataBehaviour corePersistenceDataBehaviour = (CorePersistenceDataBehaviour)obj;

        // create one now if it doesnt exist
        if (corePersistenceDataBehaviour == null){
            var gameObject                          = new GameObject();
            gameObject.name                         = "CorePersistenceDataBehaviour";
            corePersistenceDataBehaviour            = gameObject.AddComponent<CorePersistenceDataBehaviour>();
        }

        // assign to the core framework
        corePersistenceDataBehaviour.gameObject.transform.parent   = transform;
        DontDestroyOnLoad( corePersistenceDataBehaviour.gameObject );

        return corePersistenceDataBehaviour;
    }


    //--------------------------------------------------------------------------------
    // config options/management
    //--------------------------------------------------------------------------------

    /// <summary>
    /// returns the all of the current configuration sections
    /// </summary>
    public virtual Dictionary< string, IDictionary > getConfigurationSections(){
        return m_ConfigurationSections;
    }

    /// <summary>
    /// access a configuration section / dictionary
    /// </summary>
    /// <param name="name">the name of this configuration dictionarys</param>
    public virtual IDictionary getConfigurationSection( string name ){
        // A null name throws ArgumentNullException from the dictionary.
        if ( m_ConfigurationSections.ContainsKey( name) == true ){ return m_ConfigurationSections[name]; }
        return null;
    }

    /// <summary>
    /// create a new named configuration section
    /// </summary>
    /// <param name="name">the name of this configuration dictionarys</param>
    public virtual IDictionary createConfigurationSection( string name ){
        // An existing section is returned untouched, so a name never maps to two dictionaries.
        if ( m_ConfigurationSections.ContainsKey( name) == true ){ return m_ConfigurationSections[name]; }
        Dictionary< string, object > dict = new Dictionary<string, object >();
        m_ConfigurationSections[name] = dict;
        return dict;
    }

    /// <summary>
    /// Configure apps settings and behaviour.
    /// </summary>
    /// <param name="config">Can be a dictionary, parsed json or a json string file.</param>
    public void configure( object config ){
        IDictionary configDict = convertConfigObjectToDictionary( config, "Root" );
        // A failed conversion returns null, which this check also rejects.
        if (!(configDict is IDictionary)){ Debug.LogError("configure() ( All component sections ) called with invalid json layout. expected IDictionary on the root"); return; }
        foreach( string section in configDict.Keys){
            // Each top-level key becomes a section name and is merged into any existing section.
            configure( configDict[ section ], section, true );
        }
        return;
    }
    // no need for this really
    public void configure( object config, bool append) {
        // Sends config with no section name to GLOBAL.
        configure( config, CONFIG_SECTION_GLOBAL, append ); }

    /// <summary>
    /// Configure a specific component section by appending to the section
    /// </summary>
    /// <param name="config">the configuration array or dictionary</param>
    /// <param name="section">the name of this config section</param>
    public void configure( object config, String section) {
        configure( config, section, true );
    }

    /// <summary>
    /// Configure a specific component section
    /// </summary>
    /// <param name="config">the configuration array or dictionary</param>
    /// <param name="sectionName">the name of this config section</param>
    /// <param name="append">Whether to append to the existing sections</param>
    public virtual void configure( object config, String sectionName, bool append)
    {
        configureWithDictionary( convertConfigObjectToDictionary(config, sectionName), sectionName, append);
    }

    public virtual void configureWithDictionary( IDictionary configDict, String sectionName, bool append){
        // Null means conversion failed and was already logged; the section is left unchanged.
        if (configDict == null){ return; }
        IDictionary section = getConfigurationSection( sectionName );
        if (section == null){ section = createConfigurationSection( sectionName); }
        // Clears the shared section object in place, so anyone holding it sees the keys removed.
        if (append == false){ section.Clear(); }

        // all dict parsing is typed once the json has decoded, it is very hard to parse both string, bool, int and float without custom types with json, so that is delayed until we know what is required
        foreach (String key in configDict.Keys)
        {
            object propValue = configDict[ key ];
            // Later values overwrite earlier ones with the same key, e.g. {a:1} then {a:2} leaves
            // a = 2.
            section[ key ] = propValue;
        }

    }


    //--------------------------------------------------------------------------------
    // utils
    //--------------------------------------------------------------------------------

    //
    // configure helper. If first arg is a json string it is parsed, if json a dictionary it is returned, else the config is perceived as a raw dictionary and returned
    //
    protected virtual IDictionary convertConfigObjectToDictionary( object config, String sectionName)
    {
        if (config is IDictionary){ return config as IDictionary; }
        if (config is String)
        {
            object configData = JSON.decode(config as String, true);
            if (!(configData is IDictionary))
            {
                Debug.LogError("configure() called with invalid json layout. expected IDictionary on the root of section '" + sectionName + "'");
                return null;
            }
            return configData as IDictionary;
        }
        // A null config reaches this line, and GetType throws NullReferenceException.
        Debug.LogError("configure() called with invalid object of type: " + config.GetType());
        return null;
    }


    //--------------------------------------------------------------------------------
    // convenience and static functions
    //--------------------------------------------------------------------------------

    // error reporting
    // this can be extended to supply error reporting to reporting mechanisims like application logs.
    // errorReportData can be an extra argument or additional data to support this



    /// <summary>
    /// fire a FATAL error event
    /// </summary>
    /// <param name="errorReason"></param>
    /// <param name="errorDetail"></param>
    /// <param name="causeComponent"></param>
    /// <param name="errorReportData"></param>
    public void fireOnFatalErrorEvent( string errorReason , string errorDetail ,
                                       ICoreComponent causeComponent = null, object errorReportData = null )
	{
		CoreFrameworkErrorEvent errorEvent = new CoreFrameworkErrorEvent( CoreFrameworkErrorEvent.FATALERROR );
		errorEvent.errorReason = errorReason;
		errorEvent.errorDetail = errorDetail;
		errorEvent.causeComponent = causeComponent;
		errorEvent.errorReportData = errorReportData;

		// if there are no error delegates registered - auto display a debuginfo box
		if (m_OnFatalError.Count == 0){
			Debug.LogError("CoreApplication:FatalError() errorReason: " + errorEvent.errorReason + ", detail: " + errorEvent.errorDetail);
		}

		// dispatch all handlers - they could throw UI/dialogs or reporting
		while (m_OnFatalError.Count > 0)
		{
			// Handlers are removed before they run, so each fires once; a second fatal error finds
			// an empty list and only logs.
			AppErrorEvent eventCallback = m_OnFatalError[0];
			m_OnFatalError.RemoveAt(0);
			eventCallback( errorEvent );
		}

		// Set after the handlers run; from here on Update does nothing and Start aborts.
		m_FatalError  = true;
		
	}
    /// <summary>
    /// Flag the application before the onReady processing - to notify to 'dispatch a version change event'
    /// </summary>
    /// <param name="doFire">Queue OnChangeState event.</param>
    public void queueNotifyUserIdentityChanged(bool doFire = true){
        m_QueueUserIdentityChangeEvent = doFire;
    }

    /// <summary>
    /// Emulate jsons Hash object - dynamically create a key pair based dictionary
    /// </summary>
    /// <param name="args">Arguments, must correlate to even number a list of 'key', 'value' dynamic arguments</param>
    /// <returns>a dictionary containing the 'hashed' key pair values</returns>
    public static Dictionary < String , object > Hash( params  object[] args ) {

        Dictionary<String,object> hash = new Dictionary<String, object>();
        // An odd argument count returns null instead of a partial dictionary.
        if (args.Length % 2 != 0) { Debug.LogError("Hash requires an even number of args eg. Hash( 'valueA', 1,  'valueB',  2 ); " ); return null; }
        for ( var i = 0 ; i < args.Length - 1 ; i+=2 ){
            // Hash("a", 1, "b", 2) gives {a:1, b:2}; a non-string key becomes null and Add throws,
            // as does a repeated key.
            hash.Add( args[i] as String, args[i+1] );
        }
        return hash;
    }


}

/// <summary>
/// base framework class. With a bit of luck and train this will orient you.
/// </summary>
public class CoreComponentBehaviour :  MonoBehaviour , ICoreComponent
{

    /// <summary>
    /// the id of this component
    /// </summary>
    public int componentId {
        get {
            // Always -1 for every component.
            return -1;
        }
    }

    /// <summary>
    /// Init priority in which this setup component should execute
    /// </summary>
    public int          initPriority;
    /// <summary>
    /// Progress - if this component loads instantiated 3d objects or assets use this to bound progress info to a framework event
    /// </summary>
    public float        initProgress;
    /// <summary>
    /// The name of the config section which this psecific setup comonent should look for ( default = the component's type name )
    /// </summary>
    public String       configSectionName = String.Empty;
    /// <summary>
    /// set to TRUE if this component should survive a Dontdestroy after a Level Load. Quite handy for things that have no concept on proper level persistance ( like mobile plugins ) - anything that doesent belong to another level specifically
    /// </summary>
    public bool persistBetweenLevels = true;

    private void Awake(){ }

    private void Start(){ }

    /// <summary>
    /// Gets the name of the config section/key.
    /// </summary>
    /// <returns>the name of the config section</returns>
    public virtual String getConfigSectionName(){
        // Caches the type name into the field on first call, so a later empty value is filled
        // again.
        if (String.IsNullOrEmpty(configSectionName)){configSectionName = this.GetType().Name; }
        return configSectionName;
    }

    /// <summary>
    /// Gets the initalise priority. Higher numbers are executed first in order
    /// </summary>
    /// <returns>the  init priority of this component</returns>
    public virtual int getInitPriority(){ return initPriority; }
    /// <summary>
    /// Gets the initialise progress.
    /// </summary>
    /// <returns>The initialise progress.</returns>
    public virtual float getInitProgress(){ return initProgress; }

    /// <summary>
    /// should be overridden - the first stage of component execution
    /// </summary>
    public virtual IEnumerator OnComponentStart() { SendMessage( "OnStart", SendMessageOptions.DontRequireReceiver ); yield break; }

    /// <summary>
    /// should be overridden- the second stage of component execution
    /// </summary>
    public virtual IEnumerator OnComponentStartComplete() { SendMessage( "OnStartComplete", SendMessageOptions.DontRequireReceiver ); yield break; }

    /// <summary>
    /// applies the specified config options: usually called by framework
    /// </summary>
    /// <param name="config">a dictionary of config options, where the key represents the property name</param>
    public bool applyConfig( IDictionary config )
    {

        foreach (String key in config.Keys)
        {
            // GetField matches public fields only and is case sensitive, so properties and private
            // fields are skipped with a warning.
            System.Reflection.FieldInfo propInfo = this.GetType().GetField( key );
            if (propInfo == null)
            {
                Debug.LogWarning("Failed to apply config prop '" + key + "' to component type '" + this.GetType().Name + "'" );
                continue;
            }
            object value = config[ key ];
            object correctedValue = ValueObject.convertToTypeValue( propInfo.FieldType, value );
            propInfo.SetValue(this, correctedValue);

        }
        // Returns true even when some keys were skipped.
        return true;
    }


	protected void setInitProgressEvent( float progress ){

		initProgress = progress;

		// Requires a CoreApplication in the scene; the progress value is stored before the event
		// so listeners can read it.
		CoreApplication.instance.fireOnInitialiseProgressEvent(new CoreComponentInitEvent(CoreComponentInitEvent.INIT_PROGRESS, this));
	}


}
