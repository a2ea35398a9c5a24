/*
 * Routes focus changes on text fields to touch-keyboard hooks. Start subscribes both handlers on
 * the overlay camera's stage, and bindTextFieldTouchInputEvents does the same for single fields.
 * OnDestroy removes only the stage subscriptions. Each handler passes the event on only when it
 * resolves to a TextField.
 */
using pumpkin.core;
using pumpkin.text;
using pumpkin.display;
using pumpkin.events;

using UnityEngine;

public class TouchInputHelper : MonoBehaviour
{
	static private TouchInputHelper _instance;
	/// <summary>
	/// Found lazily with FindObjectOfType and cached until that object is destroyed, since Unity's
	/// null check is then true.
	/// </summary>
	static public TouchInputHelper instance {
		get { 
			if (!_instance) {
				_instance = (TouchInputHelper)FindObjectOfType(typeof(TouchInputHelper));
			} 
			return _instance;
		}
	}
	
	public void releaseAll() {
		var all = (TouchInputHelper[])FindObjectsOfType( typeof(TouchInputHelper) );
		for (int i = 0; i < all.Length; i++ ) {
		}
	}
	
	private Stage stageRef;
	
	
	void Start()
	{	
		// MovieClipOverlayCameraBehaviour.instance must already be set by the time Start runs.
		listenForAllFocusEvents( MovieClipOverlayCameraBehaviour.instance.stage );
	}
	
	public void listenForAllFocusEvents( Stage stage ) {
		this.stageRef = stage;
		stage.addEventListener( FocusEvent.FOCUS_IN, this.onTouchKeyboardFocusIn );
		stage.addEventListener( FocusEvent.FOCUS_OUT, this.onTouchKeyboardFocusOut );
	}
	
	void OnDestroy() {
		if (this.stageRef != null) {
			this.stageRef.removeEventListener( FocusEvent.FOCUS_IN, this.onTouchKeyboardFocusIn );
			this.stageRef.removeEventListener( FocusEvent.FOCUS_OUT, this.onTouchKeyboardFocusOut );
		}
    }
	
	public void bindTextFieldTouchInputEvents( TextField txt ) {
		txt.addEventListener( FocusEvent.FOCUS_IN, this.onTouchKeyboardFocusIn );
		txt.addEventListener( FocusEvent.FOCUS_OUT, this.onTouchKeyboardFocusOut );
	}

	protected void onTouchKeyboardFocusIn( CEvent e ) {
		var tfOver = e.target as TextField;
		if ( tfOver != null ) {
			handleTouchKeyboardFocusIn( tfOver );
		}
	}
	
	protected void handleTouchKeyboardFocusIn( TextField txt ) {
	}
	
	protected void onTouchKeyboardFocusOut( CEvent e ) {
		// Focus-out checks the event's currentTarget, while focus-in checks its target.
		var tfOut = e.currentTarget as TextField;
		if ( tfOut != null ) {
			handleTouchKeyboardFocusOut( tfOut );
		}
	}
	
	protected void handleTouchKeyboardFocusOut( TextField txt ) {
	}
	
	void Update()
	{
	}

}
