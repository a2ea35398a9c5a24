using UnityEngine;

/// <summary>
/// Debug GUI with buttons that show or hide the banner and move it to three layouts.
/// PumpkinBanner.instance must exist for any button to work, and the layout buttons also need a
/// provider, since they use bannerProviderImpl directly.
/// </summary>
public class TestBanner : MonoBehaviour
{
	private void OnGUI()
	{
		if (GUILayout.Button("Show"))
		{
			PumpkinBanner.instance.bannerVisible = true;
		}
		if (GUILayout.Button("Hide"))
		{
			PumpkinBanner.instance.bannerVisible = false;
		}
		if (GUILayout.Button("CenterLeft"))
		{
			PumpkinBanner.instance.bannerProviderImpl.layout = pumpkinBanner.BannerLayout.CenterLeft;
		}
		if (GUILayout.Button("TopRight"))
		{
			PumpkinBanner.instance.bannerProviderImpl.layout = pumpkinBanner.BannerLayout.TopRight;
		}
		if (GUILayout.Button("BottomCenter"))
		{
			PumpkinBanner.instance.bannerProviderImpl.layout = pumpkinBanner.BannerLayout.BottomCenter;
		}
	}
}
