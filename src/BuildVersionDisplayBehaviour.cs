/*
 * Builds a one-line label from the build info once in Start and draws it at the top-left corner in
 * every OnGUI call.
 */
using UnityEngine;

public class BuildVersionDisplayBehaviour : MonoBehaviour
{
	public bool showBuildName;

	public bool showVersion = true;

	public bool showBuildId = true;

	public GUIStyle textStyle;

	private string m_BuildStr;

	private void Start()
	{
		if (textStyle == null)
		{
			textStyle = new GUIStyle();
		}
		m_BuildStr = string.Empty;
		// With name "beta", version "1.2" and id 7, all flags give "beta v1.2 b7", and the default
		// flags give "v1.2 b7".
		RuntimeBuildInfo buildInfo = BuildInfoBehaviour.getBuildInfo();
		if (showBuildName)
		{
			// A space is added only when text already precedes this part, so the label never
			// starts with a space.
			if (m_BuildStr.Length > 0)
			{
				m_BuildStr += " ";
			}
			m_BuildStr += buildInfo.buildName;
		}
		if (showVersion)
		{
			if (m_BuildStr.Length > 0)
			{
				m_BuildStr += " ";
			}
			m_BuildStr = m_BuildStr + "v" + buildInfo.version;
		}
		if (showBuildId)
		{
			if (m_BuildStr.Length > 0)
			{
				m_BuildStr += " ";
			}
			m_BuildStr = m_BuildStr + "b" + buildInfo.buildId;
		}
	}

	private void OnGUI()
	{
		GUI.Label(new Rect(0f, 0f, 1000f, 1000f), m_BuildStr, textStyle);
	}
}
