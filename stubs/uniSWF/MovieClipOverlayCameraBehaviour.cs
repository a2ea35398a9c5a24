// Stand-in for the UI library's overlay camera component (UI library not available): owns the screen's stage, keeps it the screen's size and ticks it each frame.
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

public class MovieClipOverlayCameraBehaviour : MonoBehaviour
{
	static MovieClipOverlayCameraBehaviour s_Instance;

	Stage m_Stage;
	GraphicsGenerator m_GfxGenerator;

	/// <summary>The last one to wake up.</summary>
	public static MovieClipOverlayCameraBehaviour instance
	{
		get { return s_Instance; }
	}

	/// <summary>Whether pointer input would reach the stage (the host's clicks are dispatched directly).</summary>
	public bool enableMouse { get; set; } = true;

	public GraphicsGenerator gfxGenerator
	{
		get { return m_GfxGenerator; }
	}

	public Stage stage
	{
		get { return m_Stage; }
	}

	public void Awake()
	{
		s_Instance = this;
		m_Stage = new Stage();
		m_GfxGenerator = new GraphicsGenerator();
	}

	/// <summary>Resizes the stage to the screen (RESIZE if it changed), then updates every display object on it (ENTER_FRAME, clip frames).</summary>
	public void Update()
	{
		m_Stage.resize(Screen.width, Screen.height);
		m_Stage.updateFrame(new CEvent(CEvent.ENTER_FRAME));
	}

	public void OnDestroy()
	{
		if (s_Instance == this) s_Instance = null;
	}
}
