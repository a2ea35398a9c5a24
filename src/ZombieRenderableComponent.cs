/*
 * Draws a character from Flash-style clips baked into a sprite-sheet mesh, choosing frames by
 * facing and animation kind. Awake bakes the body, optional head and attack clips into a sheet and
 * maps keys of (facing frame << 8) | kind to sheet animations. Components sharing a cacheKey reuse
 * the first bake's frames, map and material but build their own mesh. setBodyDirection turns a
 * degree angle into one of eight facing frames and marks the animation dirty. stepZombieFrame,
 * which must be called regularly, then plays the matching animation and advances frames on a
 * timer.
 */
using UnityEngine;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.display;

[ExecuteInEditMode]
public class ZombieRenderableComponent : MonoBehaviour
{

	/// <summary>
	/// Shared by cacheKey across every instance. clearCache replaces this dictionary but leaves the
	/// shared id maps in place.
	/// </summary>
	static public Dictionary<string,AnimSpriteSheet> sharedSpriteSheets = new Dictionary<string, AnimSpriteSheet>();
	public Sprite m_SwfRenderable;
	public string m_LinkageUrl;
	public MovieClip m_body;
	public MovieClip m_attack;
	public bool hasHead;
	public MovieClip m_Head;
	public string m_headUrl;
	public string m_bodyUrl;
	public string m_attackUrl;
	public int m_offsetBodyX;
	public int m_offsetBodyY;
	public int m_offsetHeadX;
	public int m_offsetHeadY;

	static public uint ANIM_IDLE = 0;
	static public uint ANIM_WALK = 1;
	static public uint ANIM_ATTACK = 2;
	static public uint ANIM_HEAD = 3;

	static public Dictionary<string,uint> animNameMappings = new Dictionary<string, uint>{
		{"walk",ANIM_WALK},
		{"attack",ANIM_ATTACK},
		{"head",ANIM_HEAD}
	};
	public int fps = 24;
	private float m_lastAngle;
	public string m_lastAnimPrefix = "";
	public AnimSpriteSheet spriteSheet;
	private double lastInterval;
	/// <summary>
	/// Seconds between frame advances: 2/fps, so about 0.083 s at 24 fps. Auto-play rewrites it
	/// from movement speed.
	/// </summary>
	private double updateInterval;
	public string cacheKey = string.Empty;
	public uint animPrefixId;
	/// <summary>
	/// Map of packed facing/kind keys to frame ids for this component's sprite sheet. Components
	/// that share a cacheKey share the map built by the first one to wake.
	/// </summary>
	private Dictionary<uint,int> animIdMap = new Dictionary<uint, int>();
	static private Dictionary<string,Dictionary<uint,int>> sharedAnimIdMaps = new Dictionary<string, Dictionary<uint, int>>();

	private bool m_Started = false;
	public float topdownZScale=0;

	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	public float animAutoPlayMoveSpeed;

	protected Vector3 m_AutoMoveLastPos;
	public bool animDirty = true;
	public Vector2 drawScale = Vector2.one;
	public int m_lastAnimId = -1;
	public int m_TargetAngleFrameId = -1;

	public static void clearCache()
	{
		sharedSpriteSheets = new Dictionary<string, AnimSpriteSheet>();
	}

	private void OnBecameVisible()
	{
		isVisible = true;
	}

	private void OnBecameInvisible()
	{
		isVisible = false;
	}
	
	public void Awake() 
	{
		// Sets the frame timing from fps and clears m_lastAngle to -1, so the first
		// setBodyDirection is not skipped.
		updateInterval = 2f/fps;
		useGUILayout = false;
		m_lastAngle = -1f;
		animDirty = true;
		topdownZScale = -transform.localScale.z;


		meshFilter = (MeshFilter) gameObject.GetComponent(typeof(MeshFilter));	
		
		if (meshFilter == null) {
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		
		meshRenderer = (MeshRenderer) gameObject.GetComponent(typeof(MeshRenderer));
		
		if (meshRenderer == null) {
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}

		spriteSheet = new AnimSpriteSheet();
		spriteSheet.initialize();
		
		// A bake happens when no sheet exists for the key or when the cached sheet has lost its
		// material. The new sheet and map then replace the cached ones.
		if( !sharedSpriteSheets.ContainsKey(cacheKey) || sharedSpriteSheets[cacheKey].lastMaterial == null)
		{
			sharedSpriteSheets[cacheKey] = spriteSheet;
			sharedAnimIdMaps[cacheKey] = animIdMap = new Dictionary<uint, int>();
			m_SwfRenderable = new Sprite();
			m_SwfRenderable.scaleX = drawScale.x;
			m_SwfRenderable.scaleY = drawScale.y;
			m_body = new MovieClip(m_bodyUrl);
			if(!string.IsNullOrEmpty(m_attackUrl) && m_body.numChildren == 0)
				Debug.LogError( "ZombieRenderableComponent["+gameObject.transform.gameObject+"] m_body '"+m_bodyUrl+"' has null children");
			
			m_attack = new MovieClip(m_attackUrl);

			if(!string.IsNullOrEmpty(m_attackUrl) && m_attack.numChildren == 0)
				Debug.LogError( "ZombieRenderableComponent["+gameObject.transform.gameObject+"] m_attack '"+m_attackUrl+"' has null children");

			
			if (hasHead)
			{
				m_Head = new MovieClip(m_headUrl);
				m_Head.x = m_offsetHeadX;
				m_Head.y = m_offsetHeadY;
				m_Head.visible = true;
			}
			
			m_body.y = m_offsetBodyY;
			m_body.x = m_offsetBodyX;
			m_attack.y = m_offsetBodyY;
			m_attack.x = m_offsetBodyX;
			m_attack.visible = false;
			
			m_SwfRenderable.addChild(m_body);
			m_SwfRenderable.addChild(m_attack);
			
			if (hasHead)
			{
				m_SwfRenderable.addChild(m_Head);
			}
			
			// The clips are put on a stage before their frames are captured into the sheet.
			Stage usStage = new Stage();
			usStage.addChild(m_SwfRenderable);
			
			m_attack.visible = false;
			m_body.visible = true;
			
			int j;

			// Each body frame is one facing. Idle and walk are both captured from it and differ
			// only in name, key and the range arguments passed.
			for(j=0;j<m_body.totalFrames;j++)
			{
				m_body.setFrame(j+1);
				var bodySprite = m_body.getChildAt<global::pumpkin.swf.MovieClipPlayer>(1);
				if(bodySprite == null) {
					Debug.Log("Idle sprite missing at frame : "+(j+1));
					continue;
				}
				var animFrameId = spriteSheet.addAnimFrameFromMovieClipRange("idle_angle_"+(j+1),usStage,bodySprite,1,1);
				// The key packs the facing frame in the upper bits and the kind in the low byte.
				// For example, facing 3 idle gives 768 and facing 3 walk gives 769.
				var animAngleId = (uint)(((j+1)<<8)|ANIM_IDLE&0xff);
				animIdMap[animAngleId] = animFrameId;
			}
			
			m_attack.visible = false;
			m_body.visible = true;
			
			for(j=0;j<m_body.totalFrames;j++)
			{
				m_body.setFrame(j+1);
				var walkSprite = m_body.getChildAt<global::pumpkin.swf.MovieClipPlayer>(1);
				if(walkSprite == null) {
					Debug.Log("Walk sprite missing at frame : "+(j+1));
					continue;
				}
				var animFrameId = spriteSheet.addAnimFrameFromMovieClipRange("walk_angle_"+(j+1),usStage,walkSprite,1,-1);
				var animAngleId = (uint)(((j+1)<<8)|ANIM_WALK&0xff);
				animIdMap[animAngleId] = animFrameId;
			}

			if(hasHead)
			{
				for(j=0;j<m_Head.totalFrames;j++)
				{
					m_Head.setFrame(j+1);
					var headSprite = m_Head.getChildAt<global::pumpkin.swf.MovieClipPlayer>(0);
					if(headSprite == null) {
						Debug.Log("Head sprite missing at frame : "+(j+1));
						continue;
					}
					var animFrameId = spriteSheet.addAnimFrameFromMovieClipRange("head_angle_"+(j+1),usStage,headSprite,1,-1);
					var animAngleId = (uint)(((j+1)<<8)|ANIM_HEAD&0xff);
					animIdMap[animAngleId] = animFrameId;
				}
			}
			
			m_attack.visible = true;
			m_body.visible = false;
			
			for(j=0;j<m_attack.totalFrames;j++)
			{
				m_attack.setFrame(j+1);
				// The attack sprite is looked for at child 1 and then child 2. Frames with neither
				// are left out of the map.
				var attackSprite = m_attack.getChildAt(1) as global::pumpkin.swf.MovieClipPlayer;
				if(attackSprite == null)
					attackSprite = m_attack.getChildAt(2) as global::pumpkin.swf.MovieClipPlayer;
				if(attackSprite == null)
					continue;
				var animFrameId = spriteSheet.addAnimFrameFromMovieClipRange("attack_angle_"+(j+1),usStage,attackSprite,1,-1);
				var animAngleId = (uint)(((j+1)<<8)|ANIM_ATTACK&0xff);
				animIdMap[animAngleId] = animFrameId;
			}
			
			spriteSheet.generateMesh();
			meshFilter.mesh = spriteSheet.mesh;
			meshRenderer.material = spriteSheet.lastMaterial;
		}
		else{
			var cachedSheet = sharedSpriteSheets[cacheKey];
			animIdMap = sharedAnimIdMaps[cacheKey];
			// A cached bake is reused: the tables are copied over, but a mesh is still generated
			// for this object while the material is shared.
			spriteSheet.frames = cachedSheet.frames;
			spriteSheet.anims = cachedSheet.anims;
			spriteSheet.animNameMap = cachedSheet.animNameMap;
			spriteSheet.maxIndexMap = cachedSheet.maxIndexMap;
			spriteSheet.generateMesh();
			meshFilter.mesh = spriteSheet.mesh;
			meshRenderer.material = cachedSheet.lastMaterial;
		}

		// The facing defaults to frame 1 until the forced setBodyDirection below picks the facing
		// for defaultAngle.
		m_TargetAngleFrameId = 1;
		setAnimPrefixId(ANIM_IDLE);
		
		m_Started = true;
		m_AutoMoveLastPos = transform.position;
		setBodyDirection (defaultAngle, true);
	}

	public bool npcPanic = false;
	public float defaultAngle = 0;

	public void charAttacking(){
		// Clearing the stored angle makes the next setBodyDirection call run even with the same
		// angle.
		m_lastAngle = -1;
		animDirty = true;
	}

	public void charNotAttacking(){
		// Sets the field directly rather than through setAnimPrefixId and marks the animation
		// dirty in any case.
		animPrefixId = ANIM_IDLE;
		m_lastAngle = -1;
		animDirty = true;
	}

	public bool isVisible;
	
	public void setAnimPrefixId( uint id ){
		if (id != animPrefixId) {
			animPrefixId = id;
			animDirty = true;
		}
	}
	
	public int walkFrame;
	
	public void stepZombieFrame()
	{
		// Does nothing until Awake has finished building the sheet.
		if(m_Started == false)
			return;
		
		if (animAutoPlayMoveSpeed > 0) {


			float distance = (m_AutoMoveLastPos - transform.position).magnitude;
			float playRate = distance * animAutoPlayMoveSpeed;
			
			playRate = fps * playRate;
			
			// The playback rate follows distance moved since the last call. With distance 0.05,
			// speed 10 and fps 24, playRate is 12 and the interval about 0.167 s. With no movement
			// the rate is 0, the interval becomes infinite and frames stop advancing.
			updateInterval = 2f/playRate;
			
			if (distance > 0.01f) {
				// Head and panic states override the walk/idle choice whether or not the character
				// moved.
				if( hasHead )
					setAnimPrefixId(ANIM_HEAD);
				else if(npcPanic)
					setAnimPrefixId(ANIM_ATTACK);
				else	
					setAnimPrefixId(ANIM_WALK);
			
			} else {
				if( hasHead )
					setAnimPrefixId(ANIM_HEAD);
				else if(npcPanic)
					setAnimPrefixId(ANIM_ATTACK);
				else
					setAnimPrefixId(ANIM_IDLE);
			}
			
			if(animDirty && m_TargetAngleFrameId != -1){
				animDirty = false;
				
				var animAngleId = (uint)(((m_TargetAngleFrameId)<<8)|animPrefixId&0xff);
				
				var tCurrentFrameId = spriteSheet.currentFrameId;
				
				if(animIdMap.ContainsKey(animAngleId))
				{
					m_lastAnimId = spriteSheet.playAnim(animIdMap[animAngleId]);
					// The current frame index is restored after switching, so a change of facing
					// or kind keeps the animation's position.
					spriteSheet.currentFrameId = tCurrentFrameId;
				}
				
			}
			
			var t = Time.realtimeSinceStartup;
			
			if(t > lastInterval + updateInterval)
			{
				spriteSheet.frameUpdate();
				lastInterval = t;
				// Marking dirty after each advance makes the next call re-select the animation for
				// the current facing and kind.
				animDirty = true; //force animation to go to next frame
			}
			
			m_AutoMoveLastPos = transform.position;

			if(spriteSheet != null) spriteSheet.mesh.RecalculateBounds();
		} else {
			var t = Time.realtimeSinceStartup;
			
			// Without auto-play, the animation choice and frame advance both wait for the fixed
			// interval.
			if(t > lastInterval + updateInterval)
			{
				
				if(animDirty && m_TargetAngleFrameId != -1){
					animDirty = false;
					
					var animAngleId = (uint)(((m_TargetAngleFrameId)<<8)|animPrefixId&0xff);
					if(animIdMap.ContainsKey(animAngleId))
					{
						var tCurrentFrameId = spriteSheet.currentFrameId;
						Debug.Log("PLAY[2] animIdMap[animAngleId]="+animIdMap[animAngleId]+", animAngleId="+animAngleId+",  fId="+tCurrentFrameId);
						m_lastAnimId = spriteSheet.playAnim(animIdMap[animAngleId]);
						Debug.Log("PLAY[2] m_lastAnimId="+m_lastAnimId);
						spriteSheet.currentFrameId = tCurrentFrameId;
						spriteSheet.frameUpdate();
					}
				}
				
				if(spriteSheet != null)
				{
					spriteSheet.mesh.RecalculateBounds();
					spriteSheet.frameUpdate();
				}
				lastInterval = t;
			}
		}
	}
	
	//	angle in degree
	public void setBodyDirection(float normAngle, bool force = false)
	{
		if (m_lastAngle == normAngle && !force)
			return;

		m_lastAngle = normAngle;
		int frameId = -1;
		
		// Each 45-degree sector maps to a facing frame, with 0 to 22.5 and 337 to 361 both giving
		// 7. For example, 90 gives 1 and 45 gives 8. Exact boundaries such as 22.5 or 67.5, and
		// angles outside 0 to 361, keep the previous facing.
		if( normAngle >= 0 && normAngle < 22.5f)
			frameId = 7;
		else if( normAngle >= 337 && normAngle <= 361)
			frameId = 7;
		else if( normAngle > 22.5f && normAngle < 67.5f)
			frameId = 8;
		else if( normAngle > 67.5f && normAngle < 112.5f)
			frameId = 1;
		else if( normAngle > 112.5f && normAngle < 157.5f)
			frameId = 2;
		else if( normAngle > 157.5f && normAngle < 202.5f)
			frameId = 3;
		else if( normAngle > 202.5f && normAngle < 247.5f)
			frameId = 4;
		else if( normAngle > 247.5f && normAngle < 292.5f)
			frameId = 5;
		else if( normAngle > 292.5f && normAngle < 337.5f)
			frameId = 6;
		else
			frameId = m_TargetAngleFrameId;


		
		// Only a real facing change marks the animation dirty. An angle that maps to the same
		// frame leaves playback alone.
		if (m_TargetAngleFrameId != frameId)
		{
			animDirty = true;
		} 

		m_TargetAngleFrameId = frameId;
	}
	
	public float getLastAngle()
	{
		return m_lastAngle;
	}
}
