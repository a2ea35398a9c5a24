/*
 * A display container for one tile of the scrolling credits map: it wraps a tile clip, lays a grid
 * of ground tiles behind it, and places named civilians on the clip's numbered markers. While its
 * tileId matches the credits screen's activeTileId, each frame reads path_mc's "marker" child to
 * set the camera target and its "z_marker" child to set the zombie position. In the same frames it
 * removes civilians near the first zombie, leaving blood and fading their names. When path_mc
 * stops it asks the screen to advance the active tile, and onRefreshMapState refills names from
 * NameDatabase.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;
using System.Collections.Generic;
using UnityEngine;

public class CreditMapTile : DisplayObjectContainer
{
    public MovieClip tileMc;
    public MapTileIndex tileIndex = new MapTileIndex();
    public Rectangle rect = new Rectangle();
    public bool active;
    public bool debug;
    public MovieClip path_mc;
    public CreditsScreen credits;
    public int tileId;
    public DisplayObjectContainer bgTilesContainer;
    public List<MovieClip> civilians;
    /// <summary>
    /// Static, so it is shared by every tile: each refresh continues the name list from where the
    /// previous refresh stopped.
    /// </summary>
    private static int lastCreditsPos;
    public List<MovieClip> bloodEplosions;
    public MovieClip thanks_mc;
    public List<MovieClip> namesMcs;
    public List<DisplayObjectCullInfo> cullObjects;
    public CreditMapTile(string mc)
    {
        this.bgTilesContainer = new DisplayObjectContainer();
        this.civilians = new List<MovieClip>();
        this.bloodEplosions = new List<MovieClip>();
        this.namesMcs = new List<MovieClip>();
        this.cullObjects = new List<DisplayObjectCullInfo>();
        this.tileMc = new MovieClip(mc);
        this.tileMc.stop();
        this.sortY(this.tileMc);
        // Places the tile at its index multiplied by the tile size, then copies that offset into
        // the container's own x and y.
        this.rect = new Rectangle(this.tileIndex.tileX * MapTileIndex.tileSize.x, this.tileIndex.tileY * MapTileIndex.tileSize.x, MapTileIndex.tileSize.x, MapTileIndex.tileSize.y);
        this.x = this.rect.x;
        this.y = this.rect.y;
        // The ground container is added before tileMc so the ground grid draws underneath the tile
        // art.
        this.addChild(this.bgTilesContainer);
        this.createBgTiles();
        this.addChild(this.tileMc);
        this.path_mc = this.tileMc.getChildByName<MovieClip>("path_mc");
        this.path_mc.looping = false;
        // With looping off and a stop on the final frame, path_mc ends up not playing. updateFrame
        // reads that state to hand over to the next tile.
        this.path_mc.addFrameScript(this.path_mc.totalFrames, (CEvent e) =>
        {
            this.path_mc.stop();
        });
        this.path_mc.stop();
        this.thanks_mc = this.tileMc.getChildByName<MovieClip>("thanks_mc");
        if (this.thanks_mc != null)
        {
            this.thanks_mc.visible = false;
        }
        // Both markers are only position references, so they are kept hidden.
        MovieClip mc1 = this.path_mc.getChildByName<MovieClip>("marker");
        mc1.visible = false;
        MovieClip mc2 = this.path_mc.getChildByName<MovieClip>("z_marker");
        mc2.visible = false;
    }
    public bool isActive
    {
        get
        {
            return this.tileId == this.credits.activeTileId;
        }
    }
    public override void updateFrame(CEvent e)
    {
        base.updateFrame(e);
        MovieClip mc1 = this.path_mc.getChildByName<MovieClip>("marker");
        mc1.visible = false;
        // Converts the marker's origin to global space and back into this tile's local space.
        // Adding the tile's x and y then gives the camera target in the parent's space.
        UnityEngine.Vector2 pt = mc1.localToGlobal(new UnityEngine.Vector2(0, 0));
        UnityEngine.Vector2 pt2 = this.globalToLocal(pt);
        if (this.isActive)
        {
            // Holding S jumps the path forward 50 frames per update, skipping ahead through the
            // credits.
            if (UnityEngine.Input.GetKey(KeyCode.S))
            {
                this.path_mc.currentFrame += 50;
            }
            this.credits.targetCamPos = new UnityEngine.Vector2(this.x + pt2.x, this.y + pt2.y);
            MovieClip mc2 = this.path_mc.getChildByName<MovieClip>("z_marker");
            mc2.visible = false;
            pt = mc2.localToGlobal(new UnityEngine.Vector2(0, 0));
            // The zombie marker is converted straight into the parent's space, so no tile offset
            // is added here.
            pt2 = this.parent.globalToLocal(pt);
            this.credits.zombiePos = pt2;
        }
        if (this.isActive)
        {
            if (!this.path_mc.isPlaying)
            {
                // Advances the screen to the next tile id and passes this tile's id along.
                this.credits.setActiveTileId(this.credits.activeTileId + 1, this.tileId);
            }
            for (int i = 0; i < this.civilians.Count; i++)
            {
                MovieClip civ_mc = this.civilians[i];
                CreditsZombie zombie_mc = this.credits.zombies[0];
                // Civilians are tile-local, so the tile offset is added before comparing with the
                // zombie's coordinates. For example, a civilian at (100, 50) on a tile at (1024,
                // 0) becomes (1124, 50). Against a zombie at (1150, 100) the distance is about
                // 56.4, which is under 80, so that civilian is taken.
                UnityEngine.Vector2 cp = new UnityEngine.Vector2(civ_mc.x + this.x, civ_mc.y + this.y);
                UnityEngine.Vector2 zp = new UnityEngine.Vector2(zombie_mc.x, zombie_mc.y);
                float dis = (cp - zp).magnitude;
                if (dis < 80)
                {
                    this.removeChild(civ_mc);
                    this.civilians.Remove(civ_mc);
                    this.addBlood(civ_mc);
                    // userData holds the name label linked in addCivToMarker. The label fades to
                    // alpha 0 but stays in namesMcs until the next refresh removes it.
                    MovieClip nmc = civ_mc.userData as MovieClip;
                    if (nmc != null)
                    {
                        Tweener.addTween(nmc, Tweener.Hash("alpha", 0)).OnComplete(() =>
                        {
                        });
                    }
                    // Steps back one index because Remove shifted the remaining civilians down, so
                    // the next one is not skipped.
                    i--;
                }
            }
        }
        // Re-sorts tileMc's children every frame. Civilians, blood and names are children of this
        // container, not of tileMc.
        this.forceSortY();
    }
    public void forceSortY()
    {
        this.sortY(this.tileMc);
    }
    /// <summary>
    /// Returns true only when the active state changes. Entering view attaches the tile to
    /// screenContent. Leaving view detaches it and drops its civilians, while blood and name labels
    /// stay until the next refresh.
    /// </summary>
    public bool setActiveWithParent(bool inView, DisplayObjectContainer screenContent)
    {
        if (!inView)
        {
            if (this.active)
            {
                this.active = false;
                if (this.parent != null)
                {
                    this.parent.removeChild(this);
                }
                for (int i = 0; i < this.civilians.Count; i++)
                {
                    this.removeChild(this.civilians[i]);
                }
                this.civilians.Clear();
                return true;
            }
        }
        else
        {
            if (!this.active)
            {
                this.active = true;
                screenContent.addChild(this);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Detaches and drops tileMc. Once tileMc is null, later calls do nothing.
    /// </summary>
    public void destroy()
    {
        if (this.tileMc != null)
        {
            this.active = false;
            if (this.tileMc.parent != null)
            {
                this.tileMc.parent.removeChild(this.tileMc);
            }
            this.tileMc = null;
        }
    }
    public void createBgTiles()
    {
        // Clearing first keeps repeated calls from stacking ground tiles.
        this.bgTilesContainer.removeAllChildren();
        // Builds 6 columns by 8 rows of 1024-unit tiles, covering 6144 by 8192 from the tile's
        // origin.
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                MovieClip bgTile = new MovieClip("swf/ui/conga_map.swf:GroundTile1");
                this.bgTilesContainer.addChild(bgTile);
                bgTile.x = i * 1024;
                bgTile.y = j * 1024;
            }
        }
    }
    public void onRefreshMapState()
    {
        // Tile 0 is never repopulated.
        if (this.tileId == 0)
        {
            return;
        }
        int i;
        for (i = 0; i < this.bloodEplosions.Count; i++)
        {
            MovieClip blood = this.bloodEplosions[i];
            if (blood.parent != null)
            {
                this.removeChild(blood);
            }
        }
        this.bloodEplosions.Clear();
        for (i = 0; i < this.namesMcs.Count; i++)
        {
            MovieClip name_mc = this.namesMcs[i];
            if (name_mc.parent != null)
            {
                this.removeChild(name_mc);
            }
        }
        this.namesMcs.Clear();

        for (i = 0; i < this.civilians.Count; i++)
        {
            MovieClip civ_mc = this.civilians[i];
            if (civ_mc != null)
            {
                this.removeChild(civ_mc);
            }
        }
        this.civilians.Clear();
        // Tile 1 shows the thanks clip and moves it to the top of its parent's draw order. Every
        // other tile hides it.
        if (this.tileId == 1)
        {
            this.thanks_mc.visible = true;
            this.thanks_mc.parent.setChildIndex(this.thanks_mc, this.thanks_mc.parent.numChildren - 1);
        }
        else
        {
            this.thanks_mc.visible = false;
        }
        List<string> names = new List<string>();
        List<int> spriteIds = new List<int>();
        // Asks for up to 18 names. getNames returns the new cursor, which is stored back into the
        // shared static. The loop below also stops at 18, so markers m0 to m17 are used.
        int step = 18;
        CreditMapTile.lastCreditsPos = NameDatabase.instance.getNames(CreditMapTile.lastCreditsPos, step, names, spriteIds);
        // An empty batch means the names are exhausted, so the screen returns to the menu.
        if (names.Count == 0)
        {
            UnityEngine.Debug.Log("End of credits");
            this.credits.backToMenu();
            return;
        }
        for (i = 0; i < names.Count; i++)
        {
            if (i >= step)
            {
                break;
            }
            name = names[i];
            name = name.ToUpper();
            this.addCivToMarker(i, spriteIds[i], name);
        }
    }
    /// <summary>
    /// Snapshots the children, removes them all, orders them with DisplayObjectYSorter and re-adds
    /// them, so the last child added draws on top.
    /// </summary>
    public void sortY(DisplayObjectContainer container)
    {
        List<DisplayObject> arr = new List<DisplayObject>();
        for (int i = 0; i < container.numChildren; i++)
        {
            DisplayObject child = container.getChildAt(i);
            arr.Add(child);
        }
        container.removeAllChildren();
        arr.Sort(new DisplayObjectYSorter());
        for (int i = 0; i < arr.Count; i++)
        {
            container.addChild(arr[i]);
        }
    }
    /// <summary>
    /// Adds a non-looping splat at double scale where the civilian stood. It is tracked in
    /// bloodEplosions so that onRefreshMapState can remove it.
    /// </summary>
    public void addBlood(MovieClip atmc)
    {
        MovieClip blood = new MovieClip("swf/blood.swf:bloodSplat_N_Exp");
        blood.looping = false;
        blood.scaleY = blood.scaleX = 2;
        this.addChild(blood);
        blood.x = atmc.x;
        blood.y = atmc.y;
        this.bloodEplosions.Add(blood);
        GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_BRAIN_EXPLODE, 1f, null);
    }
    /// <summary>
    /// Looks up child "m" plus markerId in tileMc, and logs and returns if it is absent. A charId
    /// with no converter entry makes the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public void addCivToMarker(int markerId, int charId, string name = null)
    {
        MovieClip mc = this.tileMc.getChildByName<MovieClip>("m" + markerId);
        if (mc == null)
        {
            UnityEngine.Debug.Log("Marker not found: " + markerId);
            return;
        }
        mc.visible = false;
        Dictionary<int, string> converter = new Dictionary<int, string>();
        converter[GameConstants.CIV_CHARID_1] = "swf/civilians_1.swf:civi_1";
        converter[GameConstants.CIV_CHARID_2] = "swf/civilians_4.swf:civi_2";
        converter[GameConstants.CIV_CHARID_3] = "swf/civilians_4.swf:civi_3";
        converter[GameConstants.CIV_CHARID_4] = "swf/civilians_2.swf:civi_4";
        converter[GameConstants.CIV_CHARID_5] = "swf/civilians_2.swf:civi_5";
        converter[GameConstants.CIV_CHARID_6] = "swf/civilians_3.swf:civi_6";
        converter[GameConstants.CIV_CHARID_7] = "swf/civilians_3.swf:civi_7";
        converter[GameConstants.CIV_CHARID_8] = "swf/civilians_5.swf:farm_civi_1";
        converter[GameConstants.CIV_CHARID_9] = "swf/civilians_5.swf:farm_civi_2";
        converter[GameConstants.CIV_CHARID_10] = "swf/civilians_6.swf:farm_civi_3";
        converter[GameConstants.CIV_CHARID_11] = "swf/civilians_6.swf:farm_chicken";
        converter[GameConstants.CIV_CHARID_12] = "swf/military/soldiers_1fla.swf:Soldier_MachineGun";

        // Builds a 15 fps clip for the civilian, offsets it from the marker by fixed amounts and
        // holds it on frame 5. A double-size shadow is attached as a child.
        MovieClip civ_mc = new FrameRateDisplayObjectContainer(converter[charId], 15f);
        civ_mc.x = mc.x + -36.75f;
        civ_mc.y = mc.y + -59.85f;
        civ_mc.gotoAndStop(5);
        this.addChild(civ_mc);
        this.civilians.Add(civ_mc);
        MovieClip shadow_mc = new MovieClip("swf/game_shared1.swf:shadow");
        shadow_mc.x = 33;
        shadow_mc.y = 83;
        shadow_mc.scaleX = 2;
        shadow_mc.scaleY = 2;
        civ_mc.addChild(shadow_mc);
        // The label is placed at the civilian's position and linked through userData, so
        // updateFrame can fade it when the civilian is taken.
        if (!string.IsNullOrEmpty(name))
        {
            MovieClip namemc = new MovieClip(GameConstants.CREDITS_CREDITTHANKS_RIGHT);
            this.addChild(namemc);
            namemc.x = civ_mc.x;
            namemc.y = civ_mc.y;
            TextField tf = namemc.getChildByName<TextField>("txt");
            tf.text = name;
            this.namesMcs.Add(namemc);
            civ_mc.userData = namemc;
        }
    }
    public struct DisplayObjectCullInfo
    {
        public DisplayObject d;
        public Rect r;
    }
}
