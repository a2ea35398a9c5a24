using System.Collections;

using UnityEngine;

/// <summary>
/// Plays one sound: a child of the SoundManager named after its sound uri, holding the audio
/// source that sound plays on.
/// </summary>
public class SoundBehaivour : MonoBehaviour
{
	public string soundUri;

	public AudioSource source;

	protected float m_FadeTo;

	protected float m_FadeTime;

	void Awake()
	{
		ensureSource();
	}

	void ensureSource()
	{
		if (source)
		{
			return;
		}
		source = gameObject.GetComponent<AudioSource>();
		if (!source)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
	}

	public void play(AudioClip clip, float vol, bool loop = false)
	{
		ensureSource();
		StopCoroutine("FadeVolume");
		source.clip = clip;
		source.volume = vol;
		source.loop = loop;
		source.Play();
	}

	public void stop()
	{
		ensureSource();
		source.Stop();
	}

	/// <summary>
	/// Moves the volume to vol over time seconds; at once when time is 0 or less.
	/// </summary>
	public void volume(float vol, float time)
	{
		ensureSource();
		StopCoroutine("FadeVolume");
		if (time <= 0)
		{
			source.volume = vol;
			return;
		}
		m_FadeTo = vol;
		m_FadeTime = time;
		StartCoroutine("FadeVolume");
	}

	// started by name so StopCoroutine("FadeVolume") can stop it
	IEnumerator FadeVolume()
	{
		float startVol = source.volume;
		float t = 0;
		while (t < m_FadeTime)
		{
			t += Time.deltaTime;
			source.volume = Mathf.Lerp(startVol, m_FadeTo, t / m_FadeTime);
			yield return null;
		}
		source.volume = m_FadeTo;
	}
}
