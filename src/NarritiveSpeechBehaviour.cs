/*
 * Shows one shared speech bubble at a time. speechBubble lazily creates a single g_confirmation
 * object and retargets it, setText fills, places and pops in the text clip, and Update hides the
 * bubble once its time runs out. removeAll hides the bubble, and disableAll also blocks every
 * later call.
 */
using UnityEngine;
using pumpkin.tweener;
using pumpkin.display;

public class NarritiveSpeechBehaviour : MonoBehaviour 
{  
	public static float g_LastNpcSay;
	
	public int priority;
	
	public bool isDynamic;

	public bool isCutscene;

	public static bool g_SpeechEnabled = true;

	public pumpkin.text.TextField txtField;

	public MovieClipBehaviour mcb;	
	public float expireTime;

	protected float lastSayTime;
	
	protected MovieClip m_TxtClip;
	
	protected float m_OrigX;
	
	protected float m_OrigY;
	
	protected TopDownSortBehaivour m_Sort;
	
	void Awake()
	{
		mcb = gameObject.AddComponent<MovieClipBehaviour>();

		m_Sort = gameObject.AddComponent<TopDownSortBehaivour>();

		m_Sort.layerId = 3f;

		mcb.flipY = true;


		m_TxtClip = new MovieClip(GameConstants.SPEECH_BUBBLE);
		
		txtField = m_TxtClip.getChildByName<pumpkin.text.TextField>("txt");
		
		mcb.stage.addChild(m_TxtClip); 
		 
		// The text field's starting position is recorded so each setText centers from the same
		// origin, not from the last shifted value.
		m_OrigX = txtField.x;
		m_OrigY = txtField.y;
	}

	public static NarritiveSpeechBehaviour g_confirmation;

	public static void removeAll()
	{
		if(g_confirmation)
		{
			g_confirmation.enabled = false;
			g_confirmation.GetComponent<Renderer>().enabled = false;
		}
	}

	public static void disableAll()
	{
		removeAll();
		g_SpeechEnabled = false;
	}

	public void Update()
	{
		// An expireTime of zero or less keeps the bubble up until something else hides it.
		if(expireTime > 0f && Time.time - lastSayTime > expireTime)
		{
			enabled = false;
			GetComponent<Renderer>().enabled = false;
		}
	}

	public static void speechBubble(Vector3 pos, string txt, float time, GameObject parent, int priority = 0)
	{ 
		if(!g_SpeechEnabled) return;

		// A destroyed bubble, such as one removed along with the parent it was attached to, tests
		// as false here and is recreated.
		if(!g_confirmation)
		{ 
			var obj = new GameObject(); 
			
			obj.name = "confirmation_"+txt; 
			 
			g_confirmation = obj.AddComponent<NarritiveSpeechBehaviour>();

		}else if(g_confirmation.enabled && priority < g_confirmation.priority)
		{
			// While a bubble is showing, a lower-priority request is dropped; an equal or higher
			// priority replaces the text.
			return;
		}

		g_confirmation.setText(pos, txt, time, parent, priority);
	}



	public void setText(Vector3 pos, string txt, float time, GameObject parent, int priority=0)
	{

		this.priority = priority;
		expireTime = time;

		if(txt.StartsWith("ID_"))
			txt = pumpkin.core.text.Localization.t (txt);

		txtField.text = txt;
		
		var bounds = txtField.getBounds( m_TxtClip ).rect;
		 
		var tf_rect = new Rect( m_OrigX, m_OrigY, txtField.srcWidth , txtField.srcHeight );
		
		// Centers the text vertically in its original box: origY 10, srcHeight 40 and text 20 high
		// give 10 + 20 - 10 = 20.
		txtField.y = (tf_rect.y + (tf_rect.height /2f)) - (bounds.height / 2f);

		if(parent)
		{
			transform.parent = parent.transform;
		}

		transform.position = pos;
		
		transform.localScale = Vector3.one * 1.431005f ;
		
		transform.rotation = Quaternion.Euler(90f,0f,0f);

		m_Sort.isDirty = true;
		// Sorting is applied now so the first rendered frame is already in the right order.
		m_Sort.Update();
		 
		// Scale starts at zero and tweens to one over half a second, so the bubble pops in.
		m_TxtClip.scaleX = m_TxtClip.scaleY  = 0;

		Tweener.addTween(m_TxtClip, 
		                 Tweener.Hash( new object[] {"scaleX", 1, "scaleY", 1, "time", 0.5f, "transition", Tweener.TransitionType.easeOutBack } ) );

		g_LastNpcSay = Time.time;

		lastSayTime = g_LastNpcSay;

		enabled = true;

		GetComponent<Renderer>().enabled = true;

		mcb.renderFrame();
	}

}
