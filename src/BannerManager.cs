/*
 * Loads the banner list in Awake from the cached manifest file and shows at most one banner per
 * showBannersIfAny call. Entries are evaluated in list order against a small props dictionary
 * built from the loaded scene and player progress. The first entry that passes gets its present
 * count bumped before display, so it is not picked again. Showing replaces any current
 * BannerScreen, either at once for internal resources or after the SWF bytes arrive from the
 * manifest downloader.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using pumpkin.display;
using pumpkin.swf;
using pumpkin.core;
using pumpkin.core.utils;
using pumpkin.core.net;
using pumpkin.core.resources;


public class BannerManager : MonoBehaviour {
  public static BannerManager instance;

  public Boolean canShowBanners = false;
  public List<BannerEntryVO> bannerList = new List<BannerEntryVO>();
  public BannerScreen currentBanner = null;

  private MovieClip mc;

  public void Awake() {
    // Set first so other components can reach this manager through instance; a null list falls
    // back to an empty one so later loops never see null.
    BannerManager.instance = this;

    bannerList = ManifestJsonDataCache.getManifestResourceList<BannerEntryVO>("dynamicData/banners.json");
    if (bannerList == null)
      bannerList = new List<BannerEntryVO>();

    Debug.Log("BannerManager " + bannerList.Count);
  }


  //method
  public void showBannersIfAny() {

    PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
    Dictionary<string, object> evalProps = buildBannerEvalProps(playerProgress);
    
    for (int bannerI=0;bannerI<bannerList.Count;bannerI++) {
      BannerEntryVO banner=bannerList[bannerI];
      if (banner.eval(evalProps,playerProgress,true)) {
        banner.incPresentCount();
        Debug.Log("Present banner " + banner.id);
        showBanner(banner);
        break;
      } else {
        Debug.Log("Ignore banner " + banner.id);
      }
    }
    
  }
  
  private Dictionary<string, object> buildBannerEvalProps(PlayerProgressVO playerProgress) {
    
    // These keys are what BannerConditionVO.p can name; totalPlayerTime here is seconds since app
    // start from getCurrentSessionTime, not the saved lifetime total.
    Dictionary<string,object> props=new Dictionary<string, object>() {
      {"unitylevel",Application.loadedLevelName},
      {"lastPlayedLevel",playerProgress.lastPlayedLevel},
      {"totalPlayerTime",playerProgress.getCurrentSessionTime()}
    };
    
    return props;
  }
  
  public void showBanner(BannerEntryVO bannerTrigger) {
    
    // Only one banner screen is kept, so any current one is closed and destroyed first.
    removeBanner();
    
    SwfURI byteResUri = new SwfURI(bannerTrigger.swfBannerUri);
    if (bannerTrigger.internalResource) {
      currentBanner = gameObject.AddComponent<BannerScreen>();
      currentBanner.bannerTrigger = bannerTrigger;
      CongaUIController.instance.addModalScreen(currentBanner, false);
      return;
    }
    
    
    // The callback runs once the SWF is local. It removes any banner again, since another may have
    // been shown meanwhile, then loads the bytes, releases them from the resource provider and
    // registers them with the root SWF loader before creating the screen. A false return means the
    // load did not start and no screen is created.
    bool loadAsync = ManifestDownloaderComponent.instance.loadLargeResourceAsync(byteResUri.swf, delegate(ManifestLocalResourceInfo res) {
      removeBanner();
      
      byte[] byteRes=(byte[])CoreResources.Load(byteResUri.swf,typeof(byte[]));
      ManifestDownloaderComponent.instance.resourceProvider.unloadResource(byteResUri.swf, byteRes);
      BuiltinResourceLoader byteLoader = MovieClipPlayer.rootResourceLoader as BuiltinResourceLoader;
      byteLoader.loadSWF(byteResUri.swf, byteRes);
      
      currentBanner = gameObject.AddComponent<BannerScreen>();
      currentBanner.bannerTrigger = bannerTrigger;
      CongaUIController.instance.addModalScreen(currentBanner, false);
      
    });
    
    if (!loadAsync) {
      Debug.LogError("showBanner() failed, byteResUri='" + byteResUri + "'");
    }
    
  }
  
  private void removeBanner() {
    // Unity's bool conversion is false for a null or destroyed component, so this check works even
    // though currentBanner is not set to null after Destroy.
    if (currentBanner) {
      CongaUIController.instance.closeModalScreen(currentBanner);
      Destroy(currentBanner);
    }
  }
  
}
