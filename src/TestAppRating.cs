using UnityEngine;

/// <summary>
/// Debug GUI that shows "Not supported" when no rating provider is available.
/// </summary>
public class TestAppRating : MonoBehaviour
{
	private void OnGUI()
	{
		if (!PumpkinAppRating.isAppRatingSupported)
		{
			GUILayout.Label("Not supported");
		}
		else if (GUILayout.Button("rateApp"))
		{
		}
	}
}
