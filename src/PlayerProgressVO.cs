/*
 * Holds the player's saved state: currencies, XP level and star progress, per-level progress,
 * owned items, and active missions. Owned items are keyed by item id and carry their loadout slot
 * and body-part assignments. The whole object is stored as one serialized value in PlayerPrefs;
 * loadFrompPrefs falls back to resetDefault when nothing is saved, and validate repairs the data
 * by clamping values and dropping bad missions and items. Several helpers read
 * GameConfigComponent.instance.playerProgress and MapService rather than this instance, so they
 * assume this object is the current progress.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using pumpkin.core;
using pumpkin.core.net;
using pumpkin.analytics;


public class PlayerProgressVO : ValueObject {

  //constants
  public const int PART_BODY = 1;
  public const int PART_HEAD = 2;

  //members
  public int coins = 0;
  public int premium = 0;
  public int xpLevel = 1;
  public int xpStarProgress = 0;
  /// <summary>
  /// Holds progress for any level touched, including entries auto-created by
  /// getLevelProgressForLevelId; setLevelProgressForLevelId keeps one entry per levelId.
  /// </summary>
  public List<LevelProgressVO> completedLevels = new List<LevelProgressVO>();
  /// <summary>
  /// Keyed by item id; each entry also records its loadout slot (slotId, -1 when unassigned) and
  /// the body part it skins (bodyPartId, -1 when unassigned).
  /// </summary>
  public Dictionary<string, StoreItemPurchasStateVO> purchasedItems = new Dictionary<string, StoreItemPurchasStateVO>();
  public int loadoutSlotsAvailable = GameConstants.DEFAULT_LOADOUT_SLOTS;
  public string lastCompletedLevel = null;
  public string lastPlayedLevel = null;
  public int lastReportCoins = 0;
  /// <summary>
  /// Seconds of play accumulated across saves; lastSaveTime is the Time.time mark of the last save
  /// or load in this run.
  /// </summary>
  public float totalPlayerTime = 0;
  public float lastSaveTime = 0;
  public List<MissionStateVO> globalActiveMissions = new List<MissionStateVO>();
  public float gambleWinAmt = 0;
  public float lastGambleWin = 0;
  public List<string> queuedLevelUnlocks = new List<string>();
  public int premiumPurchaseCnt = 0;
  public bool shownTieredOfDynaimcLevelEndStoreHint = false;
  public int lastCheckXpLevelUnlockLevelId = -1;

  /* Acheivement tracking */
  public int ACH_hitWallCnt = 0;
  public int ACH_destroyHayCnt = 0;
  public int ACH_destroyHedgeCnt = 0;
  public int ACH_disableMineCnt = 0;
  public int ACH_hitSelfCnt = 0;
  public int ACH_MineDeathCnt = 0;
  public int ACH_MineDisarmCnt = 0;



  //methods
  public override Boolean validate() {

    if(xpLevel <= 0)
      xpLevel = 1;


    //cleanup globalActiveMissions
    if (globalActiveMissions == null)
      globalActiveMissions = new List<MissionStateVO>();
    // Caps the list at 8 by dropping the oldest entries from the front.
    while (globalActiveMissions.Count > 8) {
      globalActiveMissions.RemoveAt(0);
      Debug.LogError("globalActiveMissions[] Max count " + globalActiveMissions.Count + " reached, removing");
    }
    {
      // missionRem counts removals so logs show the original index: with [a, null, null, d], the
      // second null sits at i = 1 after the first removal and is reported as 1 + 1 = 2. i--
      // re-reads the slot that RemoveAt shifted down.
      var missionRem = 0;
      for (var i=0; i<globalActiveMissions.Count; i++) {
        var mission = globalActiveMissions[i];
        if(mission == null){
          Debug.LogError("PlayerProgressVO globalActiveMissions[" + (i + missionRem) + "] == null");
          globalActiveMissions.RemoveAt(i);
          i--;
          missionRem++;
          continue;
        }
        if (mission.getMissionEntry() == null) {
            Debug.LogError("PlayerProgressVO globalActiveMissions[" + (i + missionRem) + "].getMissionEntry() == null");
            globalActiveMissions.RemoveAt(i);
            i--;
            missionRem++;
            continue;
        }
      }
   }


    if (purchasedItems == null)
      purchasedItems = new Dictionary<string, StoreItemPurchasStateVO>();

    // A Dictionary cannot change while its keys are enumerated, so each pass removes one invalid
    // entry, breaks, and restarts until a full pass removes nothing.
    bool remDirt = true;
    while (remDirt) {
      remDirt = false;
      foreach (string itemId in purchasedItems.Keys) {
        StoreItemPurchasStateVO item = purchasedItems[itemId];
        if (string.IsNullOrEmpty(item.itemId)) {
          Debug.LogWarning("Removing invalid item " + itemId);
          purchasedItems.Remove(itemId);
          remDirt = true;
          break;
        }
      }
    }

    return base.validate();
  }


  public void setLevelProgressForLevelId(LevelProgressVO progress) {

    for(int i = 0; i < completedLevels.Count; i++){
      if(completedLevels[i].levelId == progress.levelId){
        completedLevels[i] = progress;
        return;
      }
    }

    completedLevels.Add(progress);
  }


  /// <summary>
  /// Linear search by levelId; with autoCreate, a new entry with empty LastLevelStats is stored and
  /// returned, otherwise a miss returns null.
  /// </summary>
  public LevelProgressVO getLevelProgressForLevelId(string levelId, Boolean autoCreate = false) {

    for (int i = 0; i < completedLevels.Count; i++) {
      if (completedLevels[i].levelId == levelId) {
        return completedLevels[i];
      }
    }
    if(autoCreate){
      LevelProgressVO vo = new LevelProgressVO();
      vo.levelId = levelId;
      vo.LastLevelStats = new LevelStatsVO();
      setLevelProgressForLevelId(vo);
      return vo;
    }

    return null;
  }


  /// <summary>
  /// Returns the unlocked progress whose level has the highest dayNumber, keeping the earlier one
  /// on ties, or null when none is unlocked.
  /// </summary>
  public LevelProgressVO getMaxUnlockedLevelProgress() {
    int maxDay = -1;
    List<MapLevelInfoVO> levelInfoList = MapService.instance.getAllLevels(false);
    LevelProgressVO maxProg = null;
    for (int i = 0; i < levelInfoList.Count; i++) {
      MapLevelInfoVO levelInfoVO = levelInfoList[i];
      LevelProgressVO levelProgress = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(levelInfoVO.uniqueLevelId);
      if (levelProgress != null && levelProgress.isUnlocked && levelInfoVO.dayNumber > maxDay) {
        maxDay = levelInfoVO.dayNumber;
        maxProg = levelProgress;
      }
    }
    return maxProg;
  }

    
  /// <summary>
  /// The default slot item must be added through offsetPurchaseItem before setLoadoutSlot, which
  /// refuses ids missing from purchasedItems. The first MapService level is then created, made
  /// available and recorded as both last played and last completed.
  /// </summary>
  public void resetDefault() {

    xpStarProgress = 0;
    xpLevel = 1;
    coins = GameConstants.DEFAULT_COINS;
    purchasedItems.Clear();
    completedLevels.Clear();

    loadoutSlotsAvailable = GameConstants.DEFAULT_LOADOUT_SLOTS;

    queuedLevelUnlocks = new List<string>();

    lastCompletedLevel = null;
    lastPlayedLevel = null;

    globalActiveMissions = new List<MissionStateVO>();

    setSkinItem(PART_BODY, GameConstants.PLAYERDEFAULT_BODY_ITEM);
    setSkinItem(PART_HEAD, GameConstants.PLAYERDEFAULT_HEAD_ITEM);

    offsetPurchaseItem(GameConstants.PLAYERDEFAULT_SLOT_ITEM_1, 1);

    setLoadoutSlot(0, GameConstants.PLAYERDEFAULT_SLOT_ITEM_1);

    MapLevelInfoVO startLevel = MapService.instance.getAllLevels(false)[0];
    LevelProgressVO startLevelProgress = getLevelProgressForLevelId(startLevel.uniqueLevelId, true);
    startLevelProgress.available = true;
    lastPlayedLevel = startLevel.uniqueLevelId;
    lastCompletedLevel = startLevel.uniqueLevelId;
  }

  /// <summary>
  /// Clamps at zero: 5 coins with inc -8 leaves 0.
  /// </summary>
  public int offsetCoins(int inc) {
    coins += inc;
    if (coins < 0)
      coins = 0;
    return coins;
  }

  /// <summary>
  /// The slot is cleared from every item before the new id is checked, so an empty or unowned
  /// itemId still empties the slot and returns false. slotId holds one value, so assigning an item
  /// moves it off any earlier slot. Slots at or above loadoutSlotsAvailable are rejected without
  /// change.
  /// </summary>
  public Boolean setLoadoutSlot(int slot, string itemId) {
  
    ensureLoadoutSlots();
    if (slot >= loadoutSlotsAvailable)
      return false;

    //remove old entry
    foreach(string stateItemId in purchasedItems.Keys) {
      StoreItemPurchasStateVO item = purchasedItems[stateItemId];
      if (item.slotId == slot){
        item.slotId = -1;
      }
    }

    //set new entry
    if (string.IsNullOrEmpty(itemId))
      return false;
    if (!purchasedItems.ContainsKey(itemId))
      return false;

    purchasedItems[itemId].slotId = slot;


    return true;
  }

  public StoreItemPurchasStateVO getLoadoutSlot(int slotId) {

    foreach(string itemId in purchasedItems.Keys) {
      StoreItemPurchasStateVO item = purchasedItems[itemId];
      if (item.slotId == slotId) {
        return item;
      }
    }
    return null;
  }


  /// <summary>
  /// True only for an item with a non-negative slot and a count above zero.
  /// </summary>
  public Boolean hasItemLoadout(String itemId) {
    foreach (string stateItemId in purchasedItems.Keys) {
      StoreItemPurchasStateVO item = purchasedItems[stateItemId];
      if (item.itemId == itemId && item.slotId >= 0 && item.count > 0) {
        return true;
      }
    }
    return false;
  }


  /// <summary>
  /// Matches the stored itemId rather than the key, and skips entries whose count is zero.
  /// </summary>
  public Boolean hasItem(String itemId) {
    foreach (string stateItemId in purchasedItems.Keys) {
      StoreItemPurchasStateVO item = purchasedItems[stateItemId];
      if (item.itemId == itemId && item.count > 0) {
        return true;
      }
    }
    return false;
  }

  public StoreItemEntryVO getSkinItem(int partId) {
    foreach (string stateItemId in purchasedItems.Keys) {
      StoreItemPurchasStateVO item = purchasedItems[stateItemId];
      if(item.bodyPartId == partId){
        return StoreService.instance.getItem(item.itemId);
      }
    }
    return null;
  }
  /// <summary>
  /// Clears the part from all items first, then marks every entry whose itemId matches. It returns
  /// true even when no entry matched, and an empty id only clears the part.
  /// </summary>
  public Boolean setSkinItem(int partId, string itemId) {

    foreach (string stateItemId in purchasedItems.Keys) {
      StoreItemPurchasStateVO item = purchasedItems[stateItemId];
      if (item.bodyPartId == partId) {
        item.bodyPartId = -1;
      }
    }

    if(string.IsNullOrEmpty(itemId))
      return false;

    foreach (string stateItemId in purchasedItems.Keys) {
      StoreItemPurchasStateVO item = purchasedItems[stateItemId];
      if(item.itemId == itemId)
        item.bodyPartId = partId;
    }
    return true;
  }

  public void ensureLoadoutSlots() {
    // Valid range is 1 to 16; any value outside resets to the default.
    if(loadoutSlotsAvailable <= 0 || loadoutSlotsAvailable > 16)
      loadoutSlotsAvailable = GameConstants.DEFAULT_LOADOUT_SLOTS;
  }
    
  /// <summary>
  /// Creates the entry on first use and clamps count at zero; an entry left at 0 stays in the
  /// dictionary, and hasItem treats it as not owned.
  /// </summary>
  public void offsetPurchaseItem(String itemId, int offset) {


    if(!purchasedItems.ContainsKey(itemId)) purchasedItems[itemId] = new StoreItemPurchasStateVO(itemId);
    StoreItemPurchasStateVO item = purchasedItems[itemId];
    item.count += offset;
    if(item.count < 0)
      item.count = 0;
    purchasedItems[itemId] = item;
  }

  public int getPurchaseItemCount(String itemId) {

    if(itemId == null) return 0;

    if (!purchasedItems.ContainsKey(itemId))
      return 0;

    return purchasedItems[itemId].count;
  }

  public LevelUpVO getPlayerLevel(){
    return LevelUpService.instance.getByLevelId(xpLevel);
  }

  /// <summary>
  /// At the GameConstants.MAX_ACTIVE_MISSIONS cap, a new state is refused unless force is set,
  /// which drops the oldest entry at index 0 first.
  /// </summary>
  public Boolean addGlobalMissionState(MissionStateVO state, bool force=false){
    if(state == null)
      return false;

    if(globalActiveMissions == null)
      globalActiveMissions = new List<MissionStateVO>();
    if (globalActiveMissions.Count >= GameConstants.MAX_ACTIVE_MISSIONS) {
      if (force) {
        globalActiveMissions.RemoveAt(0);
      } else {
        return false;
      }
    }

    globalActiveMissions.Add(state);

    return true;
  }

	/// <summary>
	/// Auto-creates progress for the level, so an unseen id gains an entry; level missions come
	/// first, then the shared global list.
	/// </summary>
	public List<MissionStateVO> getAllActiveMissionsForLevel(String levelId){

		LevelProgressVO levelProgress = getLevelProgressForLevelId(levelId, true);
		List<MissionStateVO> res = new List<MissionStateVO>();


		for (int i = 0; i < levelProgress.activeMissions.Count; i++)
			res.Add(levelProgress.activeMissions[i]);

		List<MissionStateVO> gl = GameConfigComponent.instance.playerProgress.globalActiveMissions;
		for (int i = 0; i < gl.Count; i++){
			MissionStateVO mission = gl[i];
			res.Add(mission);
		}

		return res;
	}

  /// <summary>
  /// Adds stars but caps them at the current level's xpRequired and never levels up: with 10
  /// required, 8 progress and amt 5 the result is 10.
  /// </summary>
  public void incLevelProgress(int amt){
    Debug.Log("incLevelProgress( amt=" + amt + " ) [current]xpLevel=" + xpLevel);

    xpStarProgress += amt;
    int levelStarReq = getPlayerLevel().xpRequired;
    if(xpStarProgress > levelStarReq)
      xpStarProgress = levelStarReq;
  }
    
  /// <summary>
  /// Refuses when LevelUpService has no entry for the next level; otherwise increments xpLevel,
  /// resets star progress to 0 and tracks the event.
  /// </summary>
  public Boolean incPlayerLevel(){
    Debug.Log("incPlayerLevel() [current]xpLevel=" + xpLevel);
    if(LevelUpService.instance.getByLevelId(xpLevel+1) == null) {
      Debug.LogWarning("Max level reached: " + (xpLevel + 1));
      return false;
    }
    xpLevel++;
    xpStarProgress = 0;

    Analytics.track(GameConstants.TRACK_LEVEL_UP, CoreApplication.Hash("l", xpLevel));
    return true;
  }


  public void queueLevelUnlock(string levelId){
    if(queuedLevelUnlocks == null)
      queuedLevelUnlocks = new List<string>();
    if(queuedLevelUnlocks.Contains(levelId))
      return;
    queuedLevelUnlocks.Add(levelId);
  }
    

  //save
  public void saveToPrefs() {
    // Time.time counts seconds since this run started, so only the span since the last save or
    // load is added before the mark moves to now.
    float deltaTime = Time.time - lastSaveTime;
    totalPlayerTime += deltaTime;
    lastSaveTime = Time.time;
    ValueObjectUtils.setPlayerPrefs("PlayerProgressVO_local", this);
  }

  public static PlayerProgressVO loadFrompPrefs() {
    PlayerProgressVO vo = ValueObjectUtils.getPlayerPrefs<PlayerProgressVO>("PlayerProgressVO_local", null);

    if(vo == null) {
      vo = new PlayerProgressVO();
      vo.resetDefault();
    }
    // A saved mark comes from an earlier run's clock, so it is reset to the current Time.time
    // before any time is counted.
    vo.lastSaveTime = Time.time;

    return vo;
  }

  /// <summary>
  /// Saved total plus the unsaved span since the last mark, without changing state.
  /// </summary>
  public float getTotalSessionTime(){
    float deltaTime = Time.time - lastSaveTime;
    return totalPlayerTime + deltaTime;
  }
  public float getCurrentSessionTime(){
    float deltaTime = Time.time - GameConfigComponent.instance.appStartTime;
    return deltaTime;
  }

}
