/*
 * Describes one map town and its levels, and unlocks towns through their first level.
 * unlockNextTown finds this town in MapService.cachedTowns and unlocks the next one. isUnlocked
 * checks saved level progress in the shared player progress.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using pumpkin.core;
using pumpkin.core.net;
using pumpkin.analytics;


[Serializable]
public class TownEntryVO : ValueObject {

  public int townId = -1;
  public string name;
  public string displayName;
  public int population;
  public int tileX;
  public int tileY;

  public string mapTileSwf;

  //from levelInfos.json

  public List<MapLevelInfoVO> levels = new List<MapLevelInfoVO>();
  public List<MapLevelInfoVO> survivalLevels = new List<MapLevelInfoVO>();




  //from api
  public string[] levelUnlockSpeechBarks;



  public TownEntryVO() {

	}

	/// <summary>
	/// Only the first level is unlocked, then the unlock is tracked; it returns true even when the
	/// town has no levels.
	/// </summary>
	public Boolean unlockTown(Boolean queue=false){
    Debug.Log("unlockTown " + name);
		if(levels != null && levels.Count > 0){
			levels[0].unlockLevel(queue, true, true);
    }
    Analytics.track(GameConstants.TRACK_UNLOCK_TOWN, CoreApplication.Hash("t", name));
		return true;
	}

	/// <summary>
	/// Returns false when this town is not in the cached list, and true without unlocking anything
	/// when it is the last town. Otherwise it returns the next town's unlockTown result.
	/// </summary>
	public Boolean unlockNextTown(Boolean queue=false){
    Debug.Log("unlockNextTown " + name);
		int index = MapService.instance.cachedTowns.IndexOf(this);
		if(index == -1){
			Debug.LogWarning("unlockNextTown() doesnt exist in map service");
			return false;
		}
		index++;
		if(index >= MapService.instance.cachedTowns.Count) {
			Debug.LogWarning("All towns unlocked");
			return true;
		}
		TownEntryVO townEntryVO = MapService.instance.cachedTowns[index];
		return townEntryVO.unlockTown(queue);
	}

	/// <summary>
	/// True when any level of the town has saved progress flagged available.
	/// </summary>
	public bool isUnlocked {
		get {
			for(int i = 0; i < levels.Count; i++){
				MapLevelInfoVO levelInfoVO = levels[i];
				LevelProgressVO levelProgress = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(levelInfoVO.uniqueLevelId, false);
				if(levelProgress != null && levelProgress.available == true)
					return true;
			}
			return false;
		}
	}

}
