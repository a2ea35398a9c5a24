/*
 * Disables the component on pause and restores its earlier enabled state on resume; repeated pause
 * or resume calls are ignored.
 */
using UnityEngine;

public class PausableMonoBehaviour : MonoBehaviour
{
	protected bool m_Paused = false;
	protected bool m_EnabledOnGamePaused = true;
	
	public void OnPauseGame()
	{
		if ( m_Paused ) return;		
		m_Paused = true;
		m_EnabledOnGamePaused = enabled;
		enabled = false;
	}
	
	public void OnResumeGame()
	{
		if ( !m_Paused ) return;		
		m_Paused = false;
		enabled = m_EnabledOnGamePaused;
	}
}
