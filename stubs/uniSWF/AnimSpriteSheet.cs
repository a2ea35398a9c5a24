// Stand-in for the UI library's sprite-sheet animator (UI library not available): frames and animations taken from clips; plays by frame index, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;

public class AnimSpriteSheet
{
	public Dictionary<string, int> animNameMap = new Dictionary<string, int>();
	public List<AnimSpriteSheetAnim> anims = new List<AnimSpriteSheetAnim>();
	/// <summary>One entry per sheet frame (a placeholder naming the clip and frame it came from).</summary>
	public List<object> frames = new List<object>();
	public Material lastMaterial;
	/// <summary>Per animation id, the last index of its frames.</summary>
	public Dictionary<int, int> maxIndexMap = new Dictionary<int, int>();
	public Mesh mesh;

	int m_AnimId = -1;
	int m_Index;
	bool m_Playing = true;

	public AnimSpriteSheet()
	{
	}

	public AnimSpriteSheetAnim activeAnim
	{
		get { return m_AnimId >= 0 && m_AnimId < anims.Count ? anims[m_AnimId] : null; }
	}

	/// <summary>1-based position in the active animation.</summary>
	public int currentFrame
	{
		get { return m_Index + 1; }
		set { m_Index = value - 1; }
	}

	/// <summary>0-based position in the active animation.</summary>
	public int currentFrameId
	{
		get { return m_Index; }
		set { m_Index = value; }
	}

	/// <summary>Adds an animation with no frames; returns its id.</summary>
	public int addAnim(string name)
	{
		AnimSpriteSheetAnim anim = new AnimSpriteSheetAnim();
		anims.Add(anim);
		int id = anims.Count - 1;
		animNameMap[name] = id;
		maxIndexMap[id] = -1;
		return id;
	}

	/// <summary>Adds the clip's frames startFrame..endFrame (-1: its last) to the sheet as a new animation; returns its id.</summary>
	public int addAnimFrameFromMovieClipRange(string name, Stage stage, MovieClip mc, int startFrame, int endFrame)
	{
		if (endFrame < 0) endFrame = mc.totalFrames;
		List<int> ids = new List<int>();
		for (int f = startFrame; f <= endFrame; f++) {
			ids.Add(frames.Count);
			frames.Add(name + ":" + f);
		}
		int id = addAnim(name);
		anims[id].frameIDs = ids.ToArray();
		maxIndexMap[id] = ids.Count - 1;
		return id;
	}

	/// <summary>If playing, moves to the next frame of the active animation, back to its first after the last.</summary>
	public void frameUpdate()
	{
		AnimSpriteSheetAnim anim = activeAnim;
		if (!m_Playing || anim == null || anim.frameIDs.Length == 0) return;
		m_Index = (m_Index + 1) % anim.frameIDs.Length;
	}

	public void generateMesh()
	{
		if (mesh == null) mesh = new Mesh();
	}

	public void initialize()
	{
		if (mesh == null) mesh = new Mesh();
	}

	public void play()
	{
		m_Playing = true;
	}

	/// <summary>Plays the animation from its first frame; returns its id.</summary>
	public int playAnim(int id)
	{
		m_AnimId = id;
		m_Index = 0;
		m_Playing = true;
		return id;
	}

	/// <summary>Would draw the current frame; nothing is drawn.</summary>
	public void renderFrame()
	{
	}

	/// <summary>Shows the frame at that position of the active animation.</summary>
	public void setFrame(int frame)
	{
		m_Index = frame;
	}

	public void stop()
	{
		m_Playing = false;
	}
}
