/*
 * Hooks into CoreApplication at Awake: a configure callback builds the analytics push URL and the
 * manifest check URL from the build's baseServerUrl, and a level-change callback resets game
 * speed.
 */
using UnityEngine;

using pumpkin.events;
using pumpkin.core.events;
using pumpkin.ui;
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.utils;

public class CongaCoreAppConfigurator : MonoBehaviour
{
	private void Awake ()
	{
		CoreApplication.instance.registerOnConfigure (delegate (CoreFrameworkEvent e)
		{
            var urlBase = BuildInfoBehaviour.buildInfo.getKeyValue("baseServerUrl");
            // When no base URL is set, neither the analytics section nor the manifest section is
            // configured here.
            if (!string.IsNullOrEmpty(urlBase))
            {
                CoreApplication.instance.configure(CoreApplication.Hash("pushUrl", urlBase + GameConstants.URL_ENDPOINT_API_TRACK), "analytics");
                CoreApplication.instance.configure(CoreApplication.Hash("manifestCheckUrl", urlBase + GameConstants.URL_ENDPOINT_API_MANIFESTSUMMARY), "manifest");
            }
		});


		CoreApplication.instance.registerLevelChange (delegate (CoreFrameworkEvent a) {
			// Unity's timeScale is global, so any other scale set before the change would
			// otherwise carry into the new level.
			Time.timeScale = 1;
		});
	}
}
