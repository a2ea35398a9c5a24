/*
 * Wraps the base SoundManager with per-sound volume settings and play-time tracking. Settings are
 * keyed by sound URI in globalSoundSettings. They are loaded from the soundSettings.json resource
 * in Start and saved back to a file by saveSoundSettings. playSfx and playMusic scale the caller's
 * volume by the stored setting. lastPlayTime records when each effect was last played or
 * preloaded, which drives both the preloadOnly gate and the minimum-interval check in
 * playSfxMinTime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using pumpkin.core.net;

using UnityEngine;

public class GameSoundManager : SoundManager
{
	// Global instance
	protected static GameSoundManager g_GameSoundManager = null;

	public bool preloadOnly = false;

	public bool autoLoadSettings = true;

	// global sound settings - should only be applied on initial load
	public Dictionary<string, SoundSettingInfo> globalSoundSettings = new Dictionary<string, SoundSettingInfo>();

	public Dictionary<string, Dictionary<string, SoundSettingInfo>> contextSoundSettings = new Dictionary<string, Dictionary<string, SoundSettingInfo>>();

	public Dictionary<string, float> lastPlayTime = new Dictionary<string, float>();

	public static GameSoundManager instance 
	{
		get {
			// Unity's object test also treats a destroyed instance as missing, so a fresh lookup
			// follows.
			if (!g_GameSoundManager)
				g_GameSoundManager = (GameSoundManager)FindObjectOfType(typeof(GameSoundManager));
			
			return g_GameSoundManager;
		}
	}

	public void Start()
	{
		if (autoLoadSettings)
		{
			string json = null;
			// Resources.Load takes the name without its extension, so this finds
			// soundSettings.json.bytes as a TextAsset, the file saveSoundSettings writes in the
			// editor.
			TextAsset asset = (TextAsset)Resources.Load("soundSettings.json", typeof(TextAsset));
			if (asset)
			{
				json = asset.text;
			}
			GameSoundSettingsVO settings = ValueObject.fromJson<GameSoundSettingsVO>(json, null);
			// Existing settings are replaced only when parsing yields a non-null dictionary.
			if (settings != null && settings.globalSoundSettings != null)
			{
				globalSoundSettings = settings.globalSoundSettings;
			}
			SfxConstants.remapSounds();
		}
	}

	public void saveSoundSettings()
	{
		GameSoundSettingsVO settings = new GameSoundSettingsVO();
		settings.globalSoundSettings = globalSoundSettings;
		string json = settings.toJson();

		string path = getSoundSettingsJsonFilename();
		if (!String.IsNullOrEmpty(path))
		{
			Debug.Log("GameSoundManager() Saving editor sound settings: " + path);
			File.WriteAllText(path, json);
		}
	}

	public string getSoundSettingsJsonFilename()
	{
		if (Application.isEditor)
		{
			return Application.dataPath + "/Resources/soundSettings.json.bytes";
		}
		else if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			// On a macOS player dataPath is the bundle's Contents folder, so this path lands
			// beside the .app.
			return Application.dataPath + "/../../soundSettings.json.bytes";
		}
		return null;
	}

	public SoundSettingInfo getSoundSettingInfo(string sndUri, string context = null, bool autoCreate = false)
	{
		if (context == null)
		{
			// Any global lookup of an unknown URI creates and stores a default entry with volume
			// 1, so the saved settings include every sound played. A non-null context always gives
			// null.
			if (!globalSoundSettings.ContainsKey(sndUri))
			{
				SoundSettingInfo info = new SoundSettingInfo();
				info.sfxUri = sndUri;
				globalSoundSettings[sndUri] = info;
				return info;
			}
			else
			{
				return globalSoundSettings[sndUri];
			}
		}
		return null;
	}

	public void setSoundSettingInfo(string sndUri, SoundSettingInfo info, string context = null)
	{
		if (context == null)
		{
			globalSoundSettings[sndUri] = info;
		}

	}

	public void playSfxRandom(string[] sndUriList, float vol = 1, string context = null)
	{
		if (sndUriList == null || sndUriList.Length == 0)
		{
			return;
		}

		// Random.Range with integer bounds excludes the upper one, so the index runs from 0 to
		// Length-1.
		playSfx(sndUriList[UnityEngine.Random.Range(0, sndUriList.Length)], vol, context);
	}

	public void playSfx(string sndUri, float vol = 1, string context = null)
	{
		if (sndUri == null)
		{
			return;
		}

		// In preloadOnly mode, only sounds already in lastPlayTime, through preloadSfx or an
		// earlier play, are played.
		if (preloadOnly && !lastPlayTime.ContainsKey(sndUri))
		{
			return;
		}
		
		SoundSettingInfo info = getSoundSettingInfo(sndUri, context);
		if (info != null)
		{
			// Example: a stored volume of 0.5 and vol 0.8 play at 0.4.
			PlaySfxStr(sndUri, info.volume * vol);
		}
		else
		{
			PlaySfxStr(sndUri, vol);
		}

		lastPlayTime[sndUri] = Time.time;
	}

	public void playSfxMinTime(string sndUri, float minTime = 0.3f)
	{
		float toInterval = timeSinceLastPlaySfx(sndUri);
		// -1 means never played, which always passes. With minTime 0.3, a sound last played 0.1 s
		// ago is skipped.
		if (toInterval != -1 && toInterval < minTime)
		{
			// Do not play
			return;
		}
		playSfx(sndUri);
	}

	/**
	 * Used for managing e.g. UI sound effect smashing
	 */
	public float timeSinceLastPlaySfx(string sndUri)
	{
		if (!lastPlayTime.ContainsKey(sndUri))
		{
			return -1;
		}
		return Time.time - lastPlayTime[sndUri];
	}

	public void playMusic(string sndUri, float vol = 1, string context = null)
	{
		if (sndUri == null)
		{
			return;
		}
		SoundSettingInfo info = getSoundSettingInfo(sndUri, context);
		if (info != null)
		{
			PlayMusicStr(sndUri, info.volume * vol);
		}
		else
		{
			PlayMusicStr(sndUri, vol);
		}
	}

	/**
	 * Update all playing instaces of this audio clip
	 */
	public void updatePlaying(string sndUri, string context = null)
	{
		SoundSettingInfo info = getSoundSettingInfo(sndUri, context);
		if (info != null)
		{
			SoundBehaivour[] behaviours = (SoundBehaivour[])FindObjectsOfType(typeof(SoundBehaivour));
			for (int i = 0; i < behaviours.Length; i++)
			{
				if (behaviours[i].soundUri == sndUri)
				{
					Debug.Log("Update vol " + sndUri);
					// Each matching behaviour gets the stored volume alone, not multiplied by the
					// volume it was started with.
					behaviours[i].volume(info.volume, 0);
				}
			}
		}
	}

	public void preloadSfx(string sndUri)
	{
		// Backdating by 1000 seconds lets the sound pass the preloadOnly gate while keeping
		// playSfxMinTime from treating it as just played.
		lastPlayTime[sndUri] = Time.time - 1000;
		loadAudioClip(sndUri);
	}

	public class SoundSettingInfo : ValueObject
	{
		public string sfxUri;

		public string context;

		public float volume = 1;
	}

	public class GameSoundSettingsVO : ValueObject
	{
		public string sectionName;
		public System.Collections.Generic.Dictionary<string, SoundSettingInfo> globalSoundSettings = new Dictionary<string, SoundSettingInfo>();

		public System.Collections.Generic.List<GameSoundSettingsVO> sections = new List<GameSoundSettingsVO>();
	}
}
