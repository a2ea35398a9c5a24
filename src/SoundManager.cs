using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plays sound effects and music by sound uri. Clips load from Resources under resourcePath and
/// are cached. Each sound plays on a child object named after its uri (a SoundBehaivour); music
/// plays on its own looping source.
/// </summary>
public class SoundManager : MonoBehaviour
{
	protected static SoundManager g_SoundManager = null;

	public string resourcePath = "sounds/";

	public AudioSource music;

	protected SoundBehaivour m_Music;

	protected bool m_EnableMusic = true;

	protected bool m_EnableSfx = true;

	protected Dictionary<string, AudioClip> m_ClipCache = new Dictionary<string, AudioClip>();

	protected Dictionary<string, SoundBehaivour> m_Sounds = new Dictionary<string, SoundBehaivour>();

	public static SoundManager instance
	{
		get {
			// A destroyed manager counts as missing, and is looked up again.
			if (!g_SoundManager)
				g_SoundManager = (SoundManager)FindObjectOfType(typeof(SoundManager));

			return g_SoundManager;
		}
	}

	/// <summary>
	/// Music keeps playing muted while disabled, so it comes back in place.
	/// </summary>
	public bool enableMusic
	{
		get { return m_EnableMusic; }
		set {
			m_EnableMusic = value;
			if (music)
			{
				music.mute = !value;
			}
		}
	}

	/// <summary>
	/// Disabling stops the effects playing now; no new ones start until enabled.
	/// </summary>
	public bool enableSfx
	{
		get { return m_EnableSfx; }
		set {
			m_EnableSfx = value;
			if (!value)
			{
				foreach (SoundBehaivour snd in m_Sounds.Values)
				{
					if (snd)
					{
						snd.stop();
					}
				}
			}
		}
	}

	public void loadAudioClip(string uri)
	{
		getAudioClip(uri);
	}

	protected AudioClip getAudioClip(string uri)
	{
		AudioClip clip;
		if (m_ClipCache.TryGetValue(uri, out clip) && clip)
		{
			return clip;
		}
		clip = (AudioClip)Resources.Load(resourcePath + uri, typeof(AudioClip));
		if (!clip)
		{
			Debug.LogWarning("SoundManager: no audio clip for " + uri);
			return null;
		}
		m_ClipCache[uri] = clip;
		return clip;
	}

	/// <summary>
	/// The child object that plays soundUri, created on first use.
	/// </summary>
	protected SoundBehaivour getSoundBehaviour(string soundUri)
	{
		SoundBehaivour snd;
		if (m_Sounds.TryGetValue(soundUri, out snd) && snd)
		{
			return snd;
		}
		GameObject go = new GameObject();
		go.name = soundUri;
		go.transform.parent = transform;
		snd = go.AddComponent<SoundBehaivour>();
		snd.soundUri = soundUri;
		m_Sounds[soundUri] = snd;
		return snd;
	}

	public void PlaySfxStr(string uri, float vol = 1)
	{
		if (!m_EnableSfx || string.IsNullOrEmpty(uri))
		{
			return;
		}
		AudioClip clip = getAudioClip(uri);
		if (!clip)
		{
			return;
		}
		getSoundBehaviour(uri).play(clip, vol);
	}

	public void PlaySfxAudioClip(AudioClip clip, float vol = 1)
	{
		if (!m_EnableSfx || !clip)
		{
			return;
		}
		getSoundBehaviour(clip.name).play(clip, vol);
	}

	/// <summary>
	/// Starts the music uri, looping; if it is already the music playing only its volume changes.
	/// </summary>
	public void PlayMusicStr(string uri, float vol = 1)
	{
		if (string.IsNullOrEmpty(uri))
		{
			return;
		}
		AudioClip clip = getAudioClip(uri);
		if (!clip)
		{
			return;
		}

		if (!m_Music)
		{
			GameObject go = new GameObject();
			go.name = "music";
			go.transform.parent = transform;
			m_Music = go.AddComponent<SoundBehaivour>();
		}

		if (music && m_Music.soundUri == uri && music.isPlaying)
		{
			m_Music.volume(vol, 0);
			return;
		}

		m_Music.soundUri = uri;
		m_Music.play(clip, vol, true);
		music = m_Music.source;
		music.mute = !m_EnableMusic;
	}

	/// <summary>
	/// Forgets the loaded clips; they load again on next use.
	/// </summary>
	public void clearCache()
	{
		m_ClipCache.Clear();
	}
}
