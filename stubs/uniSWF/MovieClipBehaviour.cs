// Stand-in for the UI library's world-space clip component (UI library not available): a clip on its own stage, ticked each frame; nothing is drawn.
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

public class MovieClipBehaviour : MonoBehaviour
{
	Stage m_Stage;
	MovieClip m_MovieClip;
	GraphicsGenerator m_GfxGenerator;

	public bool flipY { get; set; }

	public GraphicsGenerator gfxGenerator
	{
		get { return m_GfxGenerator; }
	}

	/// <summary>The clip shown on the stage: a blank placeholder named after the game object, as its art is not here.</summary>
	public MovieClip movieClip
	{
		get { return m_MovieClip; }
		set {
			if (m_MovieClip != null && m_MovieClip.parent == m_Stage) m_Stage.removeChild(m_MovieClip);
			m_MovieClip = value;
			if (m_MovieClip != null && m_Stage != null) m_Stage.addChild(m_MovieClip);
		}
	}

	public bool renderOnAwake { get; set; } = true;

	public Stage stage
	{
		get { return m_Stage; }
	}

	/// <summary>If set before Start, the component stops ticking its clip once started.</summary>
	public bool staticRemoveOnStart { get; set; }

	/// <summary>Makes a fresh stage and placeholder clip (so a copied component does not share them),
	/// and the renderer the component requires, when the object has none.</summary>
	public void Awake()
	{
		if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
		m_Stage = new Stage();
		m_GfxGenerator = new GraphicsGenerator();
		m_MovieClip = null;
		movieClip = new MovieClip(gameObject.name);
	}

	public void Start()
	{
		if (staticRemoveOnStart) enabled = false;
	}

	public void Update()
	{
		m_Stage.updateFrame(new CEvent(CEvent.ENTER_FRAME));
	}

	/// <summary>Would draw the current frame now; nothing is drawn.</summary>
	public void renderFrame()
	{
	}
}
