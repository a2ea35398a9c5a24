/*
 * Turns queued level unlocks into map-screen animations, one queue entry at a time.
 * processNextUnlock removes the head of the player's unlock queue and skips entries that are
 * already unlocked or not yet allowed by XP level. For a valid entry it starts one of three
 * coroutines on the map screen: a town intro for a town's first story level, a walk from the last
 * played level, or a single-marker reveal. Each sequence disables map input, plays tweened marker,
 * building, zombie and popup animations, restores the map state and then calls processNextUnlock
 * again, so the queue drains in order. autoAddXpLevelUnlockedMaps fills that queue when the
 * player's XP level changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;
using pumpkin.ui;
using UnityEngine;
using EaseType = pumpkin.tweener.Tweener.TransitionType;

/// <summary>
/// Holds the map screen it animates and that screen's content clip, and runs every unlock sequence
/// as a coroutine on that screen.
/// </summary>
public class MapLevelUnlock
{

    /// <summary>
    /// Supplies the coroutine host, camera control, letterbox, stage and the level-id to map-tile
    /// lookups used by every sequence.
    /// </summary>
    public MapScreen mapScreen;
    /// <summary>
    /// Overlay markers, smoke and blood clips are added here, so their positions are tile positions
    /// plus tile offsets in this clip's space.
    /// </summary>
    public MovieClip screenContent;

    /// <summary>
    /// screenContent is read once here, so a later change to mapScreen.screenContent is not seen by
    /// this instance.
    /// </summary>
    public MapLevelUnlock (MapScreen mapScreen) {
        this.mapScreen = mapScreen;
        this.screenContent = this.mapScreen.screenContent;
    }

    /// <summary>
    /// Returns true only when this call itself started a coroutine. It returns false on an empty or
    /// null queue, an unknown id, or a skipped entry, even if the recursive call for the next entry
    /// started one.
    /// </summary>
    public bool processNextUnlock (bool enableWalkAnim = true)
    {
        List<string> queuedLevelUnlocks = GameConfigComponent.instance.playerProgress.queuedLevelUnlocks;
        if(queuedLevelUnlocks==null || queuedLevelUnlocks.Count<=0) {
            return false;
        }

        // The head is removed before it is checked, so an id that findLevelById does not know is
        // dropped for good and this call ends without trying the next entry.
        string levelId = queuedLevelUnlocks[0];
        queuedLevelUnlocks.RemoveAt(0);

        MapLevelInfoVO levelInfo = MapService.instance.findLevelById(levelId);
        if(levelInfo==null){
            return false;
        }
        LevelProgressVO lpvo = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(levelId, true);
        Debug.Log("processNextUnlock( "+enableWalkAnim+" ) levelId="+levelId+", isUnlocked="+lpvo.isUnlocked+", isAvilableForPlayerXPLevel="+lpvo.isAvilableForPlayerXPLevel);
        // A skipped entry recurses with the walk turned off, so the next entry can get at most a
        // single-marker reveal in this chain.
        if(lpvo.isUnlocked) {
            Debug.Log("Ignoring already unlocked level");
            processNextUnlock(false);
            return false;
        }

        if(!lpvo.isAvilableForPlayerXPLevel) {
            Debug.Log("Ignoring locked level");
            processNextUnlock(false);
            return false;
        }

        // Check if this is the lastest uncompleted level
        // Is so then play a walk path
        if(enableWalkAnim) {
            // A walk is chosen only when the previous level in the town exists, is unlocked and is
            // the recorded last played level. For example, with town index 3 queued and index 2
            // last played, OnLevelUnlock walks from marker m2 to m3.
            MapLevelInfoVO prevLevelInfo = levelInfo.getPrevTownLevel();
            if(prevLevelInfo!=null){
                LevelProgressVO prevLevelProgress = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(prevLevelInfo.uniqueLevelId, true);
                if(prevLevelProgress.isUnlocked) {
                    if(prevLevelInfo.uniqueLevelId==GameConfigComponent.instance.playerProgress.lastPlayedLevel) {
                        mapScreen.StartCoroutine(OnLevelUnlock(prevLevelInfo, levelInfo));
                        return true;
                    }
                }else{
                    // When the previous level is locked, or is not the last played one, control
                    // falls through to the single-marker reveal below.
                    Debug.Log("prevLevelProgress.isUnlocked==false");
                }
            }else{
                // Check if this is a fresh game 
                // Dirty, but this transition provides a clear indication that a new game has started.
                if(levelInfo.townLevelIndex==0 && !levelInfo.isSurvival){
                     // With no previous town level, index 0 and not survival, the level is the
                     // town's first story level. It is made last played and unlocked, and the map
                     // is refreshed before the town intro starts, so OnTownUnlock shows only the
                     // town popup and never the level popup.
                     GameConfigComponent.instance.playerProgress.lastPlayedLevel = levelInfo.uniqueLevelId;
                    levelInfo.unlockLevel(false, true);
                    mapScreen.refreshMap();
                    mapScreen.StartCoroutine(OnTownUnlock(prevLevelInfo, levelInfo));
                    return true;
                }
            }
        }


        // fromLevelInfo is null, so the transition only fades the padlock and drops the brain on
        // this marker, and the camera is aimed at the level afterwards.
        Debug.Log("Single level unlock: "+levelId);
        mapScreen.StartCoroutine(OnLevelUnlock(null,levelInfo));
        return true;
    }

    /// <summary>
    /// Queues every completed-list entry that has never been played, is available, has a positive
    /// required XP level, has not shown an unlock yet and is now allowed by the player's XP level.
    /// </summary>
    public void autoAddXpLevelUnlockedMaps() {
        // Only spam the queue one time per player XP change
        if(GameConfigComponent.instance.playerProgress.lastCheckXpLevelUnlockLevelId==GameConfigComponent.instance.playerProgress.xpLevel) {
                return;
        }

        // The XP level is recorded before the loop, so each XP level value is scanned once even
        // when no level qualifies.
        GameConfigComponent.instance.playerProgress.lastCheckXpLevelUnlockLevelId = GameConfigComponent.instance.playerProgress.xpLevel;

        List<LevelProgressVO> compLevels = GameConfigComponent.instance.playerProgress.completedLevels;
        for(int i=0; i<compLevels.Count; i++){
            LevelProgressVO lpvo = compLevels[i];
            if(lpvo.playCount>0){
                continue;
            }
            if(lpvo.available==false){
                continue;
            }

            // Check xp locked
            if(lpvo.mapLevelInfo.requiredXpLevel<=0){
                // A level with no XP requirement is not XP-gated, so there is no XP unlock to show
                // for it.
                continue;
            }
            if(lpvo.shownLevelUnlock) {
                continue;
            }

            // shownLevelUnlock is set as the level is queued, so a later XP change never queues
            // the same level again, even if processNextUnlock later skips it.
            if(lpvo.isAvilableForPlayerXPLevel) {
                lpvo.shownLevelUnlock = true;
                Debug.Log("Queue xp level unlocked "+lpvo.levelId);
                GameConfigComponent.instance.playerProgress.queueLevelUnlock(lpvo.levelId);
            }
        }

    }

    /// <summary>
    /// Runs in this order: block input, play the transition unless skipLevelToLevel is set, show
    /// the level popup until Continue is pressed, restore the map, record lastPlayedLevel, unlock
    /// the level, then chain the next queued unlock. No caller in this class passes
    /// skipLevelToLevel.
    /// </summary>
    IEnumerator OnLevelUnlock(MapLevelInfoVO fromLevelInfo, MapLevelInfoVO toLevelInfo, bool skipLevelToLevel=false) {
        mapScreen.interactionManager.enabled = false;

        if(!skipLevelToLevel){
            yield return mapScreen.StartCoroutine(OnLevelToLevelTransition(fromLevelInfo, toLevelInfo));
        }

        // The single-marker transition never moves the camera, so with no source level the camera
        // is pointed at the target only after the marker animation.
        if(fromLevelInfo==null){
            // First level in town, look at level after transition complete
            mapScreen.setLookAtLevel(toLevelInfo.uniqueLevelId, true);
        }

        // Set for the popup's duration and cleared below together with m_Tweening, after the
        // letterbox has been removed.
        mapScreen.m_Narritive = true;
        yield return mapScreen.StartCoroutine(OnShowLevelUnlocked(toLevelInfo));
        mapScreen.setLetterBox(false);
        mapScreen.m_Tweening=false;
        mapScreen.m_Narritive=false;
        mapScreen.interactionManager.enabled = true;

        // Start background scrolling
        mapScreen.startScroller();
        
        // A story level always becomes lastPlayedLevel. A survival level does so only when none is
        // recorded yet, so unlocking a survival level leaves the walk origin used by
        // processNextUnlock on the previous story level.
        if(!toLevelInfo.isSurvival || String.IsNullOrEmpty(GameConfigComponent.instance.playerProgress.lastPlayedLevel)) {
            GameConfigComponent.instance.playerProgress.lastPlayedLevel = toLevelInfo.uniqueLevelId;
        }

        // Both outcomes refresh the max-level pointer and continue the queue, so a failed unlock
        // does not stall the entries behind it.
        if(!toLevelInfo.unlockLevel(false,  true)) {
            Debug.Log("Failed to unlock level");
            mapScreen.showMaxLevelPointer();
            processNextUnlock(false);
            yield break;
        }

        // Pulse the brain
        mapScreen.showMaxLevelPointer();
        // Check if there is another unlock
        processNextUnlock(false);
    }

    /// <summary>
    /// With no source level, this fades the padlock and drops the brain on the target marker. With
    /// a source level, it frames the source, resets both markers and buildings, destroys the
    /// building if there is one, flies a copy of the source marker up, bursts blood, walks eight
    /// zombies to the target while the camera pans there, then repeats the padlock and brain drop
    /// on the target. A missing marker ends it early with yield break.
    /// </summary>
    IEnumerator OnLevelToLevelTransition(MapLevelInfoVO fromLevelInfo, MapLevelInfoVO toLevelInfo) {

        yield return new WaitForEndOfFrame();

        // Both branches end the coroutine, because a null target leaves nothing to animate whether
        // or not a source is given.
        if(toLevelInfo==null && fromLevelInfo==null){
            yield break;
        }else if(toLevelInfo==null){
            yield break;
        }

        string toLevelId = toLevelInfo.uniqueLevelId;
        MapTile toMapTile = mapScreen.getMapTileForLevelId(toLevelId);
        MapMarker toMarker;
        MovieClip padlock;
        MovieClip brain;
        float brainPosY;
        bool brainTweenDone;

         // Handle first map for town unlock walk
        if(toLevelInfo!=null && fromLevelInfo==null){
            toMapTile = mapScreen.getMapTileForLevelId(toLevelId);
            // Marker names are a prefix plus the town level index. For example, survival index 2
            // is "s2" and story index 0 is "m0"; the walk branch below only builds "m" names.
            toMarker = toMapTile.tileMc.getChildByName<MapMarker>((toLevelInfo.isSurvival ? "s":"m")+toLevelInfo.townLevelIndex);
            if(toMarker==null){
                yield break;
            }

            // First level unlocked in town tile

            // Padlock fade out
            padlock = toMarker.padlock;
            if(padlock!=null){
                TweenerObj tween = Tweener.addTween(padlock, Tweener.Hash("alpha",0));
                yield return mapScreen.StartCoroutine(TweenerUtils.waitTweenComplete(tween));
            }
            
            // Marker/brain drop
            toMarker.gotoAndStop("unlocked_new");
            toMarker.padlock.visible = false;
            brain = toMarker.getChildByName<MovieClip>("brain");
            toMarker.stopAll();

            // The rest y is stored before the brain is moved 1500 units up, and the bounce tween
            // brings it back over 1.75 s. The tween signals completion only through OnComplete, so
            // the loop polls a flag each frame.
            brainPosY = brain.y;
            brain.y = -1500;
            brainTweenDone = false;
            GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_DROP_BRAIN);
            Tweener.addTween(brain, Tweener.Hash("y", brainPosY, "time", 1.75f, "transition", EaseType.EaseOutBounce) ).OnComplete(delegate() {
                brainTweenDone = true;
            });
            while(!brainTweenDone) {
                yield return new WaitForEndOfFrame();
            }
            // The label fade-in and brain.play are started but not awaited, so the coroutine ends
            // while they still run.
            toMarker.label = ""+(toLevelInfo.dayNumber);
            toMarker.txt.alpha = 0;
            Tweener.addTween(toMarker.txt, Tweener.Hash("alpha", 1, "time",1));
            
            brain.play();

            yield break;
        }

        // Shared by the smoke, zombie-spawn and zombie-update loops below.
        int i;
        string fromLevelId = fromLevelInfo.uniqueLevelId;
        // Store the "destroyed" marker state
        MapTile fromMapTile = mapScreen.getMapTileForLevelId(fromLevelId);
        // Move the camera over from map
        mapScreen.setLetterBox(true);
        mapScreen.setLookAtLevel(fromLevelId, false);
        // The source marker is always looked up with the "m" prefix, so this branch only covers
        // story markers.
        MapMarker fromMarker = fromMapTile.tileMc.getChildByName<MapMarker>("m"+fromLevelInfo.townLevelIndex);
        if(fromMarker==null){
            yield break;
        }

        // Force as unlocked
        fromMarker.gotoAndStop("unlocked_new");
        // The real source marker is shown on its unlocked_new frame so it sits under the overlay
        // copy created next.
        fromMarker.visible = true;
        fromMarker.padlock.visible = false;

        // Duplicate Marker
        MapMarker fromMarkerOverlay = fromMarker.newInstance() as MapMarker;
        fromMarkerOverlay.x = fromMapTile.x + fromMarker.x;
        fromMarkerOverlay.y = fromMapTile.y + fromMarker.y;
        fromMarkerOverlay.gotoAndStop("unlocked");
        fromMarkerOverlay.visible = false;
        screenContent.addChild(fromMarkerOverlay);
        fromMarkerOverlay.removeAllEventListeners(MouseEvent.CLICK);
        fromMarkerOverlay.addEventListener(MouseEvent.CLICK, mapScreen.onMarkerClick);
        fromMarkerOverlay.userData = fromLevelInfo;


        // Check for a building
        MovieClip buildingMc = fromMapTile.tileMc.getChildByName<MovieClip>("b"+fromLevelInfo.townLevelIndex);
        // Building clips are named "b" plus the town index. The building is first set to normal
        // and is swapped to destroyed_new only after the smoke below.
        if(buildingMc!=null){
            MapTile.setBuildingState(buildingMc, fromLevelInfo, "normal");
        }

        fromMarker.label = ""+fromLevelInfo.dayNumber;
        fromMarker.padlock.visible = false;
        
        // Marker/brain drop
        toMarker = toMapTile.tileMc.getChildByName<MapMarker>("m"+(fromLevelInfo.townLevelIndex+1));
        // The target is looked up as source index + 1 in the target level's tile. It is reset to
        // locked with a visible padlock and no label, so the unlock at the end plays from a locked
        // state.
        if(toMarker==null){
            yield break;
        }
        toMarker.gotoAndStop("locked");
        toMarker.label = String.Empty;
        toMarker.padlock.visible = true;

        // Setup next building level
        MovieClip nextBuildingMc = fromMapTile.tileMc.getChildByName<MovieClip>("b"+(fromLevelInfo.townLevelIndex+1));
        // The next building is looked up in the source tile and takes the target level's info.
        if(nextBuildingMc!=null){
            MapTile.setBuildingState(nextBuildingMc, toLevelInfo, "normal");
        }

        // The building sequence is a 1 s pause, four smoke pops 0.4 s apart (1.6 s), a white
        // flash, the swap to destroyed_new and another 1 s pause, about 3.6 s in all.
        if(buildingMc!=null){

            // Wait a second and show smoke anims
            yield return new WaitForSeconds(1f);

            // Spawn some smoke fx
            Rect buildingBounds = buildingMc.getBounds(fromMapTile).rect;
            // The bounds are in tile space, so each random point inside the building is shifted by
            // the tile position into screenContent space.
            for(i=0; i<4; i++){
                MovieClip smoke = new MovieClip(GameConstants.FX_SMOKE_POP_MC);
                smoke.looping = false;
                smoke.x = fromMapTile.x + UnityEngine.Random.Range(buildingBounds.xMin, buildingBounds.xMax);
                smoke.y = fromMapTile.y + UnityEngine.Random.Range(buildingBounds.yMin, buildingBounds.yMax);
                smoke.scaleX = smoke.scaleY = 1f;
                screenContent.addChild(smoke);
                GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_SMOKE_POP);
                yield return new WaitForSeconds(0.4f);
            }

            // Add fullscreen flash
            Sprite flashFade = new Sprite();
            // The rectangle is ten times the screen size from the origin and is placed on the
            // overlay camera's stage, then its alpha is tweened from 1 to 0.
            flashFade.graphics.drawSolidRectangle(Color.white,0,0,Screen.width*10, Screen.height*10);
             MovieClipOverlayCameraBehaviour.instance.stage.addChild(flashFade);
            flashFade.visible = true;
            flashFade.alpha = 1;
            Tweener.addTween(flashFade, Tweener.Hash("alpha", 0));
            // Swap the building
            MapTile.setBuildingState(buildingMc, fromLevelInfo, "destroyed_new");

            GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_BUILDING_EXPLODE);

            // Wait a bit
            yield return new WaitForSeconds(1f);
        }

        // Set marker to unlocked and fly it up from the little grave
        fromMarker.stopAll();
        // The target y is in screenContent space to match the overlay, which is the real marker's
        // y plus the tile's y.
        float marketPosY = fromMapTile.y + fromMarker.y;
        fromMarkerOverlay.visible = true;
        fromMarkerOverlay.gotoAndStop("unlocked");
        // Starts the overlay at y = 500 and tweens it to the source marker's y in 0.75 seconds.
        // That y is offset by the tile to match screenContent, where the overlay lives.
        fromMarkerOverlay.y = 500;
        fromMarkerOverlay.padlock.visible = false;
        fromMarkerOverlay.label = ""+fromLevelInfo.dayNumber;
        bool marketTweenDone = false;
        Tweener.addTween(fromMarkerOverlay, Tweener.Hash("y", marketPosY, "time",0.75f,"transition", EaseType.EaseOutQuad)).OnComplete(delegate() {
            marketTweenDone = true;
        });
        GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_DROP_GRAVE);
        while(!marketTweenDone) {
            yield return new WaitForEndOfFrame();
        }

        // Blood splass at pos
        MovieClip bloodExpl = new MovieClip("swf/blood.swf:bloodSplat_N_Exp");
        bloodExpl.looping = false;
        bloodExpl.scaleX = bloodExpl.scaleY = 2;
        screenContent.addChild(bloodExpl);
        bloodExpl.x = fromMapTile.x + fromMarker.x;
        bloodExpl.y = fromMapTile.y + fromMarker.y;
        fromMarker.visible = false;
        GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_BRAIN_EXPLODE);
        while(true){
            yield return new WaitForEndOfFrame();
            if(bloodExpl.currentFrame==3){
                fromMarker.visible = false;
            }
            if(bloodExpl.currentFrame>=bloodExpl.totalFrames){
                Tweener.addTween(bloodExpl, Tweener.Hash("alpha", 0)).OnComplete(delegate(){
                  screenContent.removeChild(bloodExpl);
                });
                break;
            }
        }

        // Spawn zombies
        GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_ZOMBIE_SPAWN);
        // The path is empty when the two levels are on different tiles; buildZombieWalkPath logs
        // an error in that case.
        List<Vector2> zomiePath = buildZombieWalkPath(fromLevelInfo, toLevelInfo);

        // Spawn in some zombies
        List<MapZombiePathWalkerAnim> walkZombies = new List<MapZombiePathWalkerAnim>();
        // Eight hidden zombies start at the source marker in tile space and share one path list.
        // Their start delays are 0, 0.35 and so on up to 2.45 s.
        for(i=0; i<8; i++){
            MovieClip zomb = new MovieClip("swf/Zombies.swf:zombie1_mapWalk");
            zomb.gotoAndStop(3);
            zomb.scaleX = zomb.scaleY = 1f;
            zomb.x = fromMarker.x;
            zomb.y = fromMarker.y;
            zomb.visible = false;
            fromMapTile.tileMc.addChild(zomb);
            MapZombiePathWalkerAnim walkZomb = new MapZombiePathWalkerAnim();
            walkZomb.zomb = zomb;
            walkZomb.screenContent = screenContent;
            walkZomb.points = zomiePath;
            walkZombies.Add(walkZomb);
            walkZomb.start(i*0.35f);
        }

        bool moveTweenDone = false;
        // The camera pan to the target marker starts now and runs while the zombies walk.
        mapScreen.setLookAtPosCenter(new Vector2(toMapTile.x + toMarker.x, toMapTile.y + toMarker.y), true).OnComplete(delegate() {
            moveTweenDone = true;
        });

        // The walkers only move when update is called here. The loop exits only after every walker
        // reports isDone, and both tiles are Y-sorted each frame while they move.
        while(true){
            yield return new WaitForEndOfFrame();
            bool allZombiesDone = true;
            for(i=0; i<walkZombies.Count; i++){
                walkZombies[i].update();
                if(!walkZombies[i].isDone){
                    allZombiesDone = false;
                }
            }
            fromMapTile.forceSortY();
            toMapTile.forceSortY();
            if(allZombiesDone){
                break;
            }
        }

        // The camera pan can end before or after the walk, so this loop waits for whichever is
        // still running.
        while(!moveTweenDone) {
            yield return new WaitForEndOfFrame();
        }

        // Padlock fade out
        padlock = toMarker.padlock;
        // Same padlock fade and brain drop as the no-source branch, now on the target marker after
        // the walk.
        if(padlock!=null){
            TweenerObj tween = Tweener.addTween(padlock, Tweener.Hash("alpha",0));
            yield return mapScreen.StartCoroutine(TweenerUtils.waitTweenComplete(tween));
        }
        
        // Marker/brain drop
        toMarker.gotoAndStop("unlocked_new");
        toMarker.padlock.visible = false;
        brain = toMarker.getChildByName<MovieClip>("brain");
        toMarker.stopAll();
        brainPosY = brain.y;
        brain.y = -1500;
        brainTweenDone = false;
        GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_DROP_BRAIN);
        Tweener.addTween(brain, Tweener.Hash("y", brainPosY, "time", 1.75f, "transition", EaseType.EaseOutBounce) ).OnComplete(delegate() {
            brainTweenDone = true;
        });
        while(!brainTweenDone) {
            yield return new WaitForEndOfFrame();
        }
        toMarker.label = ""+(toLevelInfo.dayNumber);
        toMarker.txt.alpha = 0;
        Tweener.addTween(toMarker.txt, Tweener.Hash("alpha", 1, "time",1));
        
        brain.play();

        yield break;
    }

    /// <summary>
    /// Collects child clips named "m&lt;from index&gt;_&lt;n&gt;" for n from 0 to 31, stopping at
    /// the first missing one. Each clip is hidden and converted to screenContent space, and the
    /// target marker is appended last. For example, from index 2 with m2_0 to m2_2 present gives
    /// four points. A null level, or levels on two tiles, gives an empty list.
    /// </summary>
    public List<Vector2> buildZombieWalkPath(MapLevelInfoVO fromLevelInfo, MapLevelInfoVO toLevelInfo) {

        List<Vector2> path = new List<Vector2>();

        if(fromLevelInfo==null || toLevelInfo==null) {
            return path;
        }

        MapTile fromMap = mapScreen.getMapTileForLevelId(fromLevelInfo.uniqueLevelId);
        MapTile toMap = mapScreen.getMapTileForLevelId(toLevelInfo.uniqueLevelId);

        if(fromMap==toMap){
            // Step through the local path points
            for (int i = 0; i < 32; i++){
                string clipName = "m"+fromLevelInfo.townLevelIndex+"_"+i;
                MovieClip clip = fromMap.tileMc.getChildByName<MovieClip>(clipName);
                if(clip==null){
                    break;
                }
                // Hide path clips
                clip.visible = false;
                Vector2 pos = new Vector2(fromMap.tileMc.x + clip.x, fromMap.tileMc.y + clip.y);
                path.Add(pos);
            }
            // Add marker as last bit
            MapMarker toMarker = toMap.tileMc.getChildByName<MapMarker>("m"+toLevelInfo.townLevelIndex);
            // Both levels are on the same tile here, so the source tile's offset also places the
            // target marker.
            path.Add(new Vector2(fromMap.tileMc.x + toMarker.x, fromMap.tileMc.y + toMarker.y));
        }else{
            Debug.LogError("Town walk not supported ");
        }

        return path;
    }

    /// <summary>
    /// Builds the level popup on the stage and drops the titles in. Story levels wait for the
    /// day-number fade, then the Continue button slides in. The coroutine waits for a click, then
    /// starts a fade-out that removes the popup; it ends without waiting for that fade.
    /// </summary>
    IEnumerator OnShowLevelUnlocked(MapLevelInfoVO unlockedLevel) {
        
        // Play level unlocked mc
        GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVEL_UNLOCKED1);

        MovieClip confirmMsg = new MovieClip(unlockedLevel.isSurvival ? GameConstants.LEVELSURVIVAL_UNLOCKED_MC : GameConstants.LEVEL_UNLOCKED_MC);
        mapScreen.stage.addChild(confirmMsg);
        MovieClip confirm_inner = confirmMsg.getChildByName<MovieClip>("inner");
        MovieClip daynum_container = confirm_inner.getChildByName<MovieClip>("daynum_container");
        MovieClip continue_btn = confirm_inner.getChildByName<MovieClip>("continue_btn");
        continue_btn.alpha = 0;
        continue_btn.visible = false;


        // Title
        MovieClip level_title_mc = confirm_inner.getChildByName<MovieClip>("level_title_mc");
        Tweener.removeTweens(level_title_mc);
        // The tween's target y is captured before the title is moved off-screen, so the title
        // falls from -(Screen.height + 250) back to its authored y; with a 1080 px screen it
        // starts at -1330. The delays are 0.15 s for the skirmish title, 0.35 s here, 0.85 s for
        // the unlocked title and 2.95 s for the glow.
        Tweener.addTween(level_title_mc, Tweener.Hash("y", level_title_mc.y,"alpha",1, "time",2.1f, "transition", EaseType.EaseInOutQuad, "delay",0.35f));
        level_title_mc.alpha = 0;
        level_title_mc.y = -(Screen.height+250);

        MovieClip skirmish_level_title_mc = confirm_inner.getChildByName<MovieClip>("skirmish_level_title_mc");
        // The skirmish title is optional in the popup clip, unlike the other titles.
        if (skirmish_level_title_mc!=null) 
        {
            Tweener.removeTweens(skirmish_level_title_mc);
            Tweener.addTween(skirmish_level_title_mc, Tweener.Hash("y", skirmish_level_title_mc.y,"alpha",1, "time",2.1f, "transition", EaseType.EaseInOutQuad, "delay",0.15f));
            skirmish_level_title_mc.alpha = 0;
            skirmish_level_title_mc.y = -(Screen.height+250);
        }

        // Title
        MovieClip unlocked_title_mc = confirm_inner.getChildByName<MovieClip>("unlocked_title_mc");
        Tweener.removeTweens(unlocked_title_mc);
        Tweener.addTween(unlocked_title_mc, Tweener.Hash("y", unlocked_title_mc.y,"alpha",1, "time",2.1f, "transition", EaseType.EaseInOutQuad, "delay",0.85f));
        unlocked_title_mc.alpha = 0;
        unlocked_title_mc.y = -(Screen.height+250);

        // Unlocked glow
        MovieClip unlocked_title_glow_mc = confirm_inner.getChildByName<MovieClip>("unlocked_title_glow_mc");
        unlocked_title_glow_mc.alpha = 0;
        Tweener.addTween(unlocked_title_glow_mc, Tweener.Hash("alpha",1, "delay", 2.95f, "time", 3.1f, "transition", EaseType.EaseInOutQuad));
        
        
        // Show level/town name
        TextField levelname_txt = confirm_inner.getChildByName<TextField>("levelname_txt");
        levelname_txt.text = unlockedLevel.displayName;
        levelname_txt.alpha = 0;
        Tweener.addTween(levelname_txt, Tweener.Hash("alpha", 1,"delay", 0.1f, "time", 1.1f, "transition", EaseType.EaseOutQuad));
        ButtonUtils.autoFitTextField(levelname_txt);

        TextField daynum_txt = daynum_container.getChildByName<TextField>("daynum_txt");
        Rect daynum_containerBounds = daynum_container.getBounds(daynum_container.parent).rect;
        // The last level hides only the day text; for a story level its container still fades in
        // and is awaited.
        daynum_txt.visible = !unlockedLevel.isLastLevel;
        
        // Show the current day number
        if(unlockedLevel.isSurvival) {
            daynum_container.visible = false;
        }else{
            daynum_txt.text = "DAY "+unlockedLevel.dayNumber;
            daynum_container.alpha = 0;
            TweenerObj tween = Tweener.addTween(daynum_container, Tweener.Hash("alpha", 1,"delay", 0.1f, "time", 2.1f, "transition", EaseType.EaseOutQuad));
            yield return mapScreen.StartCoroutine(TweenerUtils.waitTweenComplete(tween));
        }
        
        // Wait a bit then show a continue button
        continue_btn.visible = true;
        continue_btn.alpha = 0;
        // As with the titles, the tween's x target is read from getSrcX before the button is moved
        // past the right edge, so it slides back in from there.
        Tweener.addTween(continue_btn, Tweener.Hash("alpha", 1, "x", MovieClipLayoutUtils.getSrcX(continue_btn), "time", 0.74f, "transition", EaseType.EaseInOutQuad));
        continue_btn.x = Screen.width + 250;
        bool continueClicked = false;
        continue_btn.createButtonWithLabel("CONTINUE", delegate(CEvent e) {
            continueClicked = true;
        });

        while(!continueClicked) {
            yield return new WaitForEndOfFrame();
        }
        GameSoundManager.instance.playSfx(SfxConstants.SFX_GENERAL_BTN_CONTINUE_CLICK1);
        Tweener.addTween(confirmMsg, Tweener.Hash("alpha", 0)).OnComplete(delegate() {
            mapScreen.stage.removeChild(confirmMsg);
        });

        yield break;
    }

    // Town Unlock
    IEnumerator OnTownUnlock(MapLevelInfoVO fromLevelInfo, MapLevelInfoVO toLevelInfo, bool skipLevelToLevel=false) {
        // Plays the intro for a town's first level, which processNextUnlock has already unlocked;
        // fromLevelInfo is null there and skipLevelToLevel is not read. If getTownByName finds no
        // town, the popup is skipped, but input, letterbox and flags are still restored and the
        // queue continues.
        Debug.Log("OnTownUnlock "+toLevelInfo.uniqueLevelId);
        mapScreen.interactionManager.enabled = false;
        
        // Move the camera over from map and add a letterbox
        mapScreen.setLetterBox(true);
        mapScreen.setLookAtLevel(toLevelInfo.uniqueLevelId, false);

        TownEntryVO town = MapService.instance.getTownByName(toLevelInfo.parentTown.name);

        // Then re-enable and spawn marker/town sign
        if(town!=null){
            mapScreen.m_Narritive = true;
            yield return mapScreen.StartCoroutine(OnShowTownUnlocked(town));
        }
        mapScreen.setLetterBox(false);
        mapScreen.m_Tweening=false;
        mapScreen.m_Narritive=false;
        mapScreen.interactionManager.enabled = true;

        // Start background scrolling
        mapScreen.startScroller();

        mapScreen.showMaxLevelPointer();
        processNextUnlock(false);
    }

    /// <summary>
    /// Works like the level popup but adds a falling town sign and shows the town's population. It
    /// waits for a Continue click, then starts the popup's fade-out.
    /// </summary>
    IEnumerator OnShowTownUnlocked(TownEntryVO townEntry) {
        // Play town unlocked mc

        GameSoundManager.instance.playSfx(SfxConstants.SFX_TOWN_UNLOCKED1);

        MovieClip confirmMsg = new MovieClip(GameConstants.TOWN_UNLOCKED_MC);
        mapScreen.stage.addChild(confirmMsg);
        MovieClip confirm_inner = confirmMsg.getChildByName<MovieClip>("inner");
        MovieClip continue_btn = confirm_inner.getChildByName<MovieClip>("continue_btn");
        MovieClip town_sign = confirm_inner.getChildByName<MovieClip>("town_sign");
        continue_btn.alpha = 0;
        continue_btn.visible = false;

        MovieClip level_title_mc = confirm_inner.getChildByName<MovieClip>("level_title_mc");
        Tweener.removeTweens(level_title_mc);
        Tweener.addTween(level_title_mc, Tweener.Hash("y", level_title_mc.y,"alpha",1, "time",2.1f, "transition", EaseType.EaseInOutQuad, "delay",0.35f));
        level_title_mc.alpha = 0;
        level_title_mc.y = -(Screen.height+250);

        // Title
        MovieClip unlocked_title_mc = confirm_inner.getChildByName<MovieClip>("unlocked_title_mc");
        Tweener.removeTweens(unlocked_title_mc);
        Tweener.addTween(unlocked_title_mc, Tweener.Hash("y", unlocked_title_mc.y,"alpha",1, "time",2.1f, "transition", EaseType.EaseInOutQuad, "delay",0.85f));
        unlocked_title_mc.alpha = 0;
        unlocked_title_mc.y = -(Screen.height+250);

        // Unlocked glow
        MovieClip unlocked_title_glow_mc = confirm_inner.getChildByName<MovieClip>("unlocked_title_glow_mc");
        unlocked_title_glow_mc.alpha = 0;
        Tweener.addTween(unlocked_title_glow_mc, Tweener.Hash("alpha", 1, "delay", 2.95f, "time", 3.1f, "transition", EaseType.EaseInOutQuad));
        
        // Show level/town name
        MovieClip levelname_container = confirm_inner.getChildByName<MovieClip>("levelname_container");
        TextField levelname_txt = levelname_container.getChildByName<TextField>("levelname_txt");
        levelname_txt.text = townEntry.displayName;
        levelname_txt.alpha = 0;
        // This tween is the one awaited below, so the wait is the name fade of 1.2 s (0.1 s delay
        // plus 1.1 s), not the longer title and sign drops.
        TweenerObj t = Tweener.addTween(levelname_txt, Tweener.Hash("alpha", 1,"delay", 0.1f, "time", 1.1f, "transition", EaseType.EaseOutQuad));
        ButtonUtils.autoFitTextField(levelname_txt);

        // Pop the town sign
        if(town_sign!=null){
            Tweener.removeTweens(town_sign);
            Tweener.addTween(town_sign, Tweener.Hash("y", town_sign.y,"alpha",1, "time",2.1f, "transition", EaseType.EaseInOutQuad, "delay",0.35f));
            town_sign.alpha = 0f;
            town_sign.y = -(Screen.height+250);
        }
        
        // The titles and sign are still falling when the population is written, because only the
        // name fade is awaited.
        yield return mapScreen.StartCoroutine(TweenerUtils.waitTweenComplete(t));


        // Show the new random town population
        if(town_sign!=null){
            MovieClip num_cointainer = town_sign.getChildByName<MovieClip>("num_cointainer");
            TextField population_txt = num_cointainer.getChildByName<TextField>("txt");
            population_txt.text = "0";
            MovieClip population_txt_clip = num_cointainer.getChildByName<MovieClip>("clip");

            // The "0" written above is replaced at once by the formatted population, which is then
            // scaled to fit the sibling "clip".
            population_txt.text = mapScreen.formatSignNumber(townEntry.population);
            mapScreen.autoScaleToClip(population_txt, population_txt_clip);
        }

        continue_btn.visible = true;
        continue_btn.alpha = 0;
        // Unlike the level popup, the button waits 0.5 s before sliding in from past the right
        // edge.
        Tweener.addTween(continue_btn, Tweener.Hash("alpha", 1, "x", MovieClipLayoutUtils.getSrcX(continue_btn), "time", 0.74f, "delay", 0.5f , "transition", EaseType.EaseInOutQuad));
        continue_btn.x = Screen.width + 250;
        bool continueClicked = false;
        continue_btn.createButtonWithLabel("CONTINUE", delegate(CEvent e) {
            continueClicked = true;
        });

        while(!continueClicked) {
            yield return new WaitForEndOfFrame();
        }

        GameSoundManager.instance.playSfx(SfxConstants.SFX_GENERAL_BTN_CONTINUE_CLICK1);

        Tweener.addTween(confirmMsg, Tweener.Hash("alpha", 0)).OnComplete(delegate() {
            mapScreen.stage.removeChild(confirmMsg);
        });

    }

   
}
