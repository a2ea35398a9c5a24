// Stand-in for the UI library's static clip component (UI library not available): a clip of the symbol swf:symbolName on its own stage, not ticked.
using UnityEngine;
using pumpkin.display;

public class StaticMovieClipBehaviour : MonoBehaviour
{
	public string swf;
	public string symbolName;

	Stage m_Stage;
	MovieClip m_MovieClip;

	/// <summary>The placeholder clip of the symbol (its art is not here).</summary>
	public MovieClip movieClip
	{
		get { return m_MovieClip; }
		set {
			if (m_MovieClip != null && m_MovieClip.parent == m_Stage) m_Stage.removeChild(m_MovieClip);
			m_MovieClip = value;
			if (m_MovieClip != null && m_Stage != null) m_Stage.addChild(m_MovieClip);
		}
	}

	/// <summary>Makes the stage and the clip of swf:symbolName (a blank one named after the game object if no symbol is set); running it again remakes them.</summary>
	public void Awake()
	{
		m_Stage = new Stage();
		m_MovieClip = null;
		movieClip = string.IsNullOrEmpty(symbolName) ? new MovieClip(gameObject.name) : new MovieClip(swf + ":" + symbolName);
	}

	/// <summary>Would draw the clip now; nothing is drawn.</summary>
	public void renderFrame()
	{
	}
}
