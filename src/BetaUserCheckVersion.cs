/*
 * Polls versionQueryUrl, whose body must be a bare integer build id, and compares it with this
 * build's id. When the two differ it raises onNewVersionEvent and, if enableGUI is set, has OnGUI
 * draw an update prompt. Start fills any unset fields from BuildInfoBehaviour's build info and
 * reads the ignored build id from PlayerPrefs before the first check, and resuming from pause
 * checks again. Each check reschedules itself with Invoke, using checkInterval after a valid reply
 * and errorReCheckInterval after a failed request or an unparsable reply. The prompt can open
 * ipaDownloadUrl, close, or store the latest id as ignored.
 */
using System;
using System.Collections;
using UnityEngine;

public class BetaUserCheckVersion : MonoBehaviour
{
	public delegate void VersionCallback(BetaUserCheckVersion obj);

	public string currentVersion;

	/// <summary>
	/// -1 marks the id as unset, so Start replaces it with the build info's buildId.
	/// </summary>
	public int currentBuildId = -1;

	public string latestVersion;

	public int latestBuildId;

	public string versionQueryUrl;

	public float checkInterval;

	public float errorReCheckInterval;

	public bool checkOnResume = true;

	public bool enableGUI = true;

	protected bool updateMessageShown;

	protected bool m_ShowUpdate;

	protected bool forceCheck;

	private VersionCallback m_Callbacks;

	public string ipaDownloadUrl = string.Empty;

	/// <summary>
	/// Build id the user chose to skip, kept in PlayerPrefs across runs; -1 means no id is ignored.
	/// </summary>
	protected int m_IgnoreBuildId = -1;

	public event VersionCallback onNewVersionEvent
	{
		add
		{
			m_Callbacks = (VersionCallback)Delegate.Combine(m_Callbacks, value);
		}
		remove
		{
			m_Callbacks = (VersionCallback)Delegate.Remove(m_Callbacks, value);
		}
	}

	private void Start()
	{
		if (string.IsNullOrEmpty(currentVersion))
		{
			currentVersion = string.Empty + BuildInfoBehaviour.buildInfo.version;
		}
		if (currentBuildId == -1)
		{
			currentBuildId = BuildInfoBehaviour.buildInfo.buildId;
		}
		if (string.IsNullOrEmpty(versionQueryUrl))
		{
			versionQueryUrl = BuildInfoBehaviour.buildInfo.getKeyValue("versionQueryUrl");
		}
		if (string.IsNullOrEmpty(ipaDownloadUrl))
		{
			ipaDownloadUrl = BuildInfoBehaviour.buildInfo.getKeyValue("ipaDownloadUrl");
		}
		// The key must match the one written by the "Ignore this version" button in OnGUI, or the
		// choice would not survive a restart.
		m_IgnoreBuildId = PlayerPrefs.GetInt("BetaUserCheckVersion.m_IgnoreBuildId", -1);
		checkVersion();
	}

	private void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			checkVersion();
		}
	}

	public void checkVersion()
	{
		// Stopping running coroutines first keeps a resume or a scheduled recheck from leaving two
		// requests in flight at once.
		StopAllCoroutines();
		updateMessageShown = false;
		StartCoroutine(_checkVersionImpl());
	}

	private IEnumerator _checkVersionImpl()
	{
		WWW www = new WWW(versionQueryUrl);
		yield return www;
		if (www.error != null)
		{
			if (errorReCheckInterval > 0f)
			{
				Invoke("checkVersion", errorReCheckInterval);
			}
		}
		else
		{
			string text = www.text;
			int result = 0;
			// Only a plain integer body such as "42" is accepted; text like "v42" or an HTML error
			// page takes the retry path.
			if (!int.TryParse(text, out result))
			{
				if (errorReCheckInterval > 0f)
				{
					Invoke("checkVersion", errorReCheckInterval++);
				}
			}
			else
			{
				latestBuildId = result;
				// Any difference counts as an update, so a lower id on the server also prompts.
				if (latestBuildId != currentBuildId)
				{
					showVersionUpdate();
				}
				if (checkInterval > 0f)
				{
					Invoke("checkVersion", checkInterval);
				}
			}
		}
	}

	public void showVersionUpdate()
	{
		// An ignored id suppresses only that one build: with 41 ignored, a latest id of 42 still
		// prompts.
		if (!updateMessageShown && (latestBuildId != m_IgnoreBuildId || m_IgnoreBuildId == -1))
		{
			if (enableGUI)
			{
				m_ShowUpdate = true;
			}
			if (m_Callbacks != null)
			{
				m_Callbacks(this);
			}
		}
	}

	private void OnGUI()
	{
		if (enableGUI && m_ShowUpdate)
		{
			GUI.Label(new Rect(10f, 10f, 150f, 60f), "A new version is available, click the button below to update");
			if (GUI.Button(new Rect(10f, 70f, 150f, 30f), "Install update"))
			{
				string url = ipaDownloadUrl;
				Application.OpenURL(url);
				m_ShowUpdate = false;
			}
			if (GUI.Button(new Rect(10f, 110f, 150f, 30f), "Close"))
			{
				m_ShowUpdate = false;
			}
			if (GUI.Button(new Rect(10f, 150f, 150f, 30f), "Ignore this version"))
			{
				m_IgnoreBuildId = latestBuildId;
				PlayerPrefs.SetInt("BetaUserCheckVersion.m_IgnoreBuildId", m_IgnoreBuildId);
				m_ShowUpdate = false;
			}
		}
	}
}
