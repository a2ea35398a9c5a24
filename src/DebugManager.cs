/*
 * Builds a DebugConsole at startup and feeds it log text from the pumpkin Logger and, optionally,
 * from Unity's log callback. It also shows or hides that console on screen. Keyboard keys and, on
 * iPhone and Android, a touch in a chosen corner change visibility. Showing adds a DebugOnGUI
 * component that draws the shared console, and hiding destroys that component.
 */
using System;

using pumpkin.display;
using pumpkin.game;

using pumpkin.events;
using pumpkin.logging;

using UnityEngine;

/*
 * DebugManager will handle the creation of the DebugConsole and have it present any debug messages.
 */

public class DebugManager : MonoBehaviour 
{
    /// <summary>
    /// Update builds a touch region only for the four corners, so None, Top and Bottom never
    /// trigger the console by touch.
    /// </summary>
    public enum TriggerLocation
    {
        None=0,
        TopLeft,        
        TopRight,       
        BottomLeft,     
        BottomRight,    
        Bottom,         
        Top, 
    }
    
    public DebugConsole DebugConsole; // The DebugConsole being used to capture log messages. 
    public bool objectSystemLog = false;
	public bool logToConsole = false;
    public TriggerLocation position = TriggerLocation.BottomLeft;    // position to draw onscreen console gui
    public TriggerLocation touchTriggerLocation = TriggerLocation.None; // front button trigger point
    public float touchTriggerSize = 100; // size of trigger
    public bool registgerUnityLogCallback = false; // Should we register the unity debug logger 

    /// <summary>
    /// Holds the previous frame's trigger state, so one press toggles once instead of on every
    /// frame it is held.
    /// </summary>
    protected bool m_LastTouchDown = false; 
    protected bool m_Visible = false;       
    protected DebugOnGUI m_DebugOnGUI = null;


    /// <summary>
    /// Searches the scene with FindObjectOfType on every access, and gives null when no
    /// DebugManager exists.
    /// </summary>
    static public DebugManager instance
    {
        get
        {
            return (DebugManager)FindObjectOfType(typeof(DebugManager));
        }
    }

    /// <summary>
    /// Creates the console and loads its saved history. An ObjectSystem is created only when none
    /// exists, before subscribing to Logger events.
    /// </summary>
    void Awake()
    {
        DebugConsole = new DebugConsole();
		DebugConsole.logToConsole = logToConsole;
        DebugConsole.loadHistory();
        if(objectSystemLog)
        {
            if (ObjectSystem.instance == null)
            {
                new ObjectSystem();
            }
            Logger.getInstance().addEventListener(LogEvent.LOGEVENT, onLog);
        }

        if(registgerUnityLogCallback)
            Application.RegisterLogCallback(HandleLog);
    }

    /// <summary>
    /// Every Unity log line goes to the console, and each is also passed to analytics, with its
    /// stack trace and type, when that component exists.
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        DebugConsole.LogAppend( logString );
        if( AnalyticsComponent.instance )
            AnalyticsComponent.instance.logError( logString, stackTrace, type );
    }

    void onLog(CEvent e)
    {
        LogEvent logEvent = e as LogEvent;
        DebugConsole.LogAppend( logEvent.logStr );
    }

    void Update()
    {
        // Toggle debug screen with escape key.  (Use 'Tab' to show)
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            visible = false;
        }
        else if (Input.GetKeyDown(KeyCode.Tab))
        {
            visible = true;
        }

        // Trigger via touchscreen
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            bool touchDown = false;

            if (Input.touches.Length > 0)
            {
                Rect touchRect = new Rect(0.0f, 0.0f, 0, 0);
                Vector2 touchPos = Input.touches[0].position;

                // Touch positions start at the bottom-left, so the top corners use Screen.height -
                // touchTriggerSize. On a 1024x768 screen with size 100, TopRight covers x 924-1024
                // and y 668-768.
                if (touchTriggerLocation == TriggerLocation.TopLeft)
                {
                    touchRect = new Rect(0.0f, Screen.height - touchTriggerSize, touchTriggerSize, touchTriggerSize);
                }
                else if (touchTriggerLocation == TriggerLocation.TopRight)
                {
                    touchRect = new Rect(Screen.width - touchTriggerSize, Screen.height - touchTriggerSize, touchTriggerSize, touchTriggerSize);
                }
                else if (touchTriggerLocation == TriggerLocation.BottomLeft)
                {
                    touchRect = new Rect(0.0f, 0.0f, touchTriggerSize, touchTriggerSize);
                }
                else if (touchTriggerLocation == TriggerLocation.BottomRight)
                {
                    touchRect = new Rect(Screen.width - touchTriggerSize, 0.0f, touchTriggerSize, touchTriggerSize);
                }

                touchDown = (touchRect.width != 0.0f) && touchRect.Contains(touchPos);
            }

            // Did we start this press down within the trigger region?
            if (m_LastTouchDown != touchDown)
            {
                if (touchDown)
                {
                    // Toggle visible
                    visible = !m_Visible;
                }
            }

            // Track last triggered state to edge detect
            m_LastTouchDown = touchDown;
        }

        // manually disable debug console
        if( !DebugConsole.displayConsole )
            visible = false;
    }

    /// <summary>
    /// Repeated values are ignored. Showing adds a DebugOnGUI that shares this console and copies
    /// position at that moment. Hiding destroys it, and since Unity treats a destroyed component as
    /// false, the next show adds a fresh one.
    /// </summary>
    public bool visible
    {
        get
        {
            return m_Visible;
        }
        set
        {
            if (value != m_Visible)
            {
                m_Visible = value;
                
                // Add the DebugOnGUIComponent with the reference to the DebugConsole if it's not already there.
                if (m_Visible && !m_DebugOnGUI)
                {
                    m_DebugOnGUI = gameObject.AddComponent<DebugOnGUI>();
                    m_DebugOnGUI.debugConsole = DebugConsole;
                    m_DebugOnGUI.position = position;
                }
                else if (!m_Visible && m_DebugOnGUI)
                {
                    Destroy(m_DebugOnGUI);
                }

                DebugConsole.DisplayConsole = m_Visible;
            }
        }
    }
}
