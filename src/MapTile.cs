using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;

/// <summary>
/// One town on the world map: the town's tile art placed at its grid position, with a marker per
/// level ("m" or "s" plus the town level index), a building per campaign level ("b" plus the index)
/// and gamble buildings (children named "gamble..."). The tile is only on the map while it is in
/// view; its markers show the player's progress each time it comes into view or the map is
/// refreshed.
/// </summary>
public class MapTile : DisplayObjectContainer
{
	public TownEntryVO townEntry;
	public MapScreen mapScreen;
	public MovieClip tileMc;
	public Rectangle rect;
	public bool active;

	private MovieClip m_FingerMc;
	private List<MovieClip> m_GambleButtons = new List<MovieClip>();
	private List<CullInfo> m_CullObjects = new List<CullInfo>();

	private struct CullInfo
	{
		public DisplayObject d;
		public Rect r;
	}

	public MapTile(TownEntryVO townEntry)
	{
		this.townEntry = townEntry;
		this.name = "town_" + townEntry.name;

		this.tileMc = new MovieClip(townEntry.mapTileSwf);
		this.tileMc.stop();
		this.addChild(this.tileMc);

		this.rect = new Rectangle(townEntry.tileX * MapTileIndex.tileSize.x, townEntry.tileY * MapTileIndex.tileSize.y, MapTileIndex.tileSize.x, MapTileIndex.tileSize.y);
		this.x = this.rect.x;
		this.y = this.rect.y;

		// Only what the art really holds is looked at here; markers and buildings are asked for by
		// name when the state is shown.
		for (int i = 0; i < this.tileMc.numChildren; i++)
		{
			DisplayObject child = this.tileMc.getChildAt(i);
			if (child is MapMarker)
			{
				continue;
			}
			string childName = child.name != null ? child.name : string.Empty;
			if (isWalkPathPoint(childName))
			{
				// Walk path points only mark positions for MapLevelUnlock.
				child.visible = false;
				continue;
			}
			if (childName.StartsWith("gamble") && child is MovieClip)
			{
				MovieClip btn = child as MovieClip;
				btn.addEventListener(MouseEvent.CLICK, onGambleClick);
				this.m_GambleButtons.Add(btn);
				continue;
			}
			CullInfo info = new CullInfo();
			info.d = child;
			info.r = child.getBounds(this.tileMc).rect;
			this.m_CullObjects.Add(info);
		}

		this.forceSortY();
	}

	/// <summary>
	/// Walk path points are named "m" + level index + "_" + point number, such as "m2_5".
	/// </summary>
	private static bool isWalkPathPoint(string childName)
	{
		if (!childName.StartsWith("m"))
		{
			return false;
		}
		string[] parts = childName.Substring(1).Split('_');
		int n;
		return parts.Length == 2 && int.TryParse(parts[0], out n) && int.TryParse(parts[1], out n);
	}

	private void onGambleClick(CEvent e)
	{
		if (this.mapScreen != null)
		{
			this.mapScreen.onGambleClick(e, this);
		}
	}

	/// <summary>
	/// Adds the tile to parent when it comes into view and takes it off when it leaves. A tile
	/// that comes into view shows the current progress.
	/// </summary>
	public void setActiveWithParent(bool active, DisplayObjectContainer parent)
	{
		if (!active)
		{
			if (this.active)
			{
				this.active = false;
				if (this.parent != null)
				{
					this.parent.removeChild(this);
				}
			}
		}
		else if (!this.active)
		{
			this.active = true;
			parent.addChild(this);
			this.onRefreshMapState();
		}
	}

	/// <summary>
	/// Hides the tile's scenery outside rect, given in the parent's space (the visible part of the
	/// tile). Markers are left alone, their visibility belongs to the map state.
	/// </summary>
	public void cullSprites(Rect rect)
	{
		if (!this.active || rect.width <= 0 || rect.height <= 0)
		{
			return;
		}
		Rect local = new Rect(rect.x - this.x - this.tileMc.x, rect.y - this.y - this.tileMc.y, rect.width, rect.height);
		for (int i = 0; i < this.m_CullObjects.Count; i++)
		{
			CullInfo info = this.m_CullObjects[i];
			Rect r = info.r;
			info.d.visible = r.xMax > local.xMin && r.xMin < local.xMax && r.yMax > local.yMin && r.yMin < local.yMax;
		}
	}

	public void destroy()
	{
		this.active = false;
		if (this.parent != null)
		{
			this.parent.removeChild(this);
		}
		if (this.tileMc != null)
		{
			if (this.tileMc.parent != null)
			{
				this.tileMc.parent.removeChild(this.tileMc);
			}
			this.tileMc = null;
		}
		this.m_CullObjects.Clear();
		this.m_GambleButtons.Clear();
		this.m_FingerMc = null;
	}

	/// <summary>
	/// Redraws the order of the tile's art by y, so things lower on the map are in front.
	/// </summary>
	public void forceSortY()
	{
		if (this.tileMc == null)
		{
			return;
		}
		List<DisplayObject> arr = new List<DisplayObject>();
		for (int i = 0; i < this.tileMc.numChildren; i++)
		{
			arr.Add(this.tileMc.getChildAt(i));
		}
		arr.Sort(new DisplayObjectYSorter());
		for (int i = 0; i < arr.Count; i++)
		{
			this.tileMc.setChildIndex(arr[i], i);
		}
	}

	/// <summary>
	/// Shows every level of the town as the player's progress has it: unlocked levels show their
	/// day number (a level not completed yet is the new one), locked levels of a discovered town
	/// show the padlock, and levels of a town not discovered yet show nothing. Completed campaign
	/// levels have their building destroyed. Gamble buildings show once the town is discovered.
	/// </summary>
	public void onRefreshMapState()
	{
		if (this.tileMc == null)
		{
			return;
		}
		bool townUnlocked = this.townEntry.isUnlocked;
		refreshLevels(this.townEntry.levels, townUnlocked);
		refreshLevels(this.townEntry.survivalLevels, townUnlocked);

		for (int i = 0; i < this.m_GambleButtons.Count; i++)
		{
			this.m_GambleButtons[i].visible = townUnlocked;
		}
	}

	private void refreshLevels(List<MapLevelInfoVO> levels, bool townUnlocked)
	{
		if (levels == null)
		{
			return;
		}
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;

		for (int i = 0; i < levels.Count; i++)
		{
			MapLevelInfoVO levelInfo = levels[i];
			LevelProgressVO progress = playerProgress.getLevelProgressForLevelId(levelInfo.uniqueLevelId, false);
			bool unlocked = progress != null && progress.isUnlocked;
			bool completed = unlocked && progress.completedCount > 0;

			MapMarker marker = this.tileMc.getChildByName<MapMarker>((levelInfo.isSurvival ? "s" : "m") + levelInfo.townLevelIndex);
			if (marker != null)
			{
				MovieClip padlock = marker.padlock;
				if (unlocked)
				{
					marker.gotoAndStop(completed ? MapScreen.MARKER_UNLOCKED : MapScreen.MARKER_UNLOCKED_NEW);
					marker.label = "" + levelInfo.dayNumber;
				}
				else if (townUnlocked)
				{
					marker.gotoAndStop(MapScreen.MARKER_LOCKED);
					marker.label = string.Empty;
				}
				else
				{
					marker.gotoAndStop(MapScreen.MARKER_UNDISCOVERTED);
					marker.label = string.Empty;
				}
				if (padlock != null)
				{
					padlock.visible = !unlocked && townUnlocked;
					padlock.alpha = 1;
				}
				marker.visible = true;
				marker.userData = levelInfo;
				marker.removeAllEventListeners(MouseEvent.CLICK);
				if (this.mapScreen != null)
				{
					marker.addEventListener(MouseEvent.CLICK, this.mapScreen.onMarkerClick);
				}
			}

			if (!levelInfo.isSurvival)
			{
				MovieClip buildingMc = this.tileMc.getChildByName<MovieClip>("b" + levelInfo.townLevelIndex);
				if (buildingMc != null)
				{
					MapTile.setBuildingState(buildingMc, levelInfo, completed ? MapScreen.BUILDING_DESTROYED : MapScreen.BUILDING_NORMAL);
				}
			}
		}
	}

	/// <summary>
	/// Puts the pointing hand over the marker of levelId when that level is in this town, and takes
	/// it away otherwise (null takes it away from every tile).
	/// </summary>
	public void setActiveFingerMcForLevelId(string levelId)
	{
		MapLevelInfoVO levelInfo = null;
		if (levelId != null && this.tileMc != null)
		{
			levelInfo = findLevel(this.townEntry.levels, levelId);
			if (levelInfo == null)
			{
				levelInfo = findLevel(this.townEntry.survivalLevels, levelId);
			}
		}

		if (levelInfo == null)
		{
			if (this.m_FingerMc != null && this.m_FingerMc.parent != null)
			{
				this.m_FingerMc.parent.removeChild(this.m_FingerMc);
			}
			this.m_FingerMc = null;
			return;
		}

		MapMarker marker = this.tileMc.getChildByName<MapMarker>((levelInfo.isSurvival ? "s" : "m") + levelInfo.townLevelIndex);
		if (marker == null)
		{
			return;
		}
		if (this.m_FingerMc == null)
		{
			this.m_FingerMc = new MovieClip(GameConstants.MAP_HAND_MARKER_MC);
			this.m_FingerMc.mouseEnabled = false;
		}
		this.m_FingerMc.x = marker.x;
		this.m_FingerMc.y = marker.y;
		// The hand goes on top so it is drawn over the marker.
		if (this.m_FingerMc.parent == this.tileMc)
		{
			this.tileMc.setChildIndex(this.m_FingerMc, this.tileMc.numChildren - 1);
		}
		else
		{
			this.tileMc.addChild(this.m_FingerMc);
		}
	}

	private static MapLevelInfoVO findLevel(List<MapLevelInfoVO> levels, string levelId)
	{
		if (levels == null)
		{
			return null;
		}
		for (int i = 0; i < levels.Count; i++)
		{
			if (levels[i].uniqueLevelId == levelId)
			{
				return levels[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Shows a level's building in one of MapScreen's building states, the frame label of that name.
	/// "destroyed_new" plays the destruction once and stops on its last frame.
	/// </summary>
	public static void setBuildingState(MovieClip buildingMc, MapLevelInfoVO levelInfo, string state)
	{
		buildingMc.userData = levelInfo;
		if (state == MapScreen.BUILDING_DESTROYED_NEW)
		{
			buildingMc.looping = false;
			buildingMc.gotoAndPlay(state);
		}
		else
		{
			buildingMc.gotoAndStop(state);
		}
	}
}
