/*
 * Runs a tank boss that drives between two marker children, takes damage when the snake head rams
 * it, drops mines, and finally explodes into a boss character. Update lerps the tank along the
 * path, and nextWaypoint flips direction and the active run-over trigger. Collisions deal tiered
 * damage with a one-second cooldown until doTankDestroy starts the SmokeDeath sequence. That
 * sequence stops the tank, hides it and tweens the graphics away. OnTankDeathRestorePlayerInput
 * then drops the boss prefab through the same OnDropMilPrefab routine the mines use. Shake writes
 * a jitter offset, and Update adds it to the graphics' saved local position each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.tweener;

public class TankBossBehaviour : PausableMonoBehaviour
{
    // Fields
    private MovieClipBehaviour mcb;
    private MovieClip head;
    private MovieClip tank;
    private MovieClip tracks;
    private MovieClip fire;
    public Vector3[] path;

    public float speed = 0.1f;
    /// <summary>
    /// Direction flag: false drives from marker0 to marker1, true the reverse.
    /// </summary>
    public bool nodeId;
    /// <summary>
    /// Progress along the current leg, from 0 to 1.
    /// </summary>
    public float time;
    private Vector3 m_GfxPos;
    private TopDownSortBehaivour m_GfxSort;
    private Vector3 m_ShakeOffset;
    /// <summary>
    /// Damage needed to destroy the tank; damage counts up toward it.
    /// </summary>
    public float totalDamage = 1000;
    public float damage;
    public bool enableNextMarker;
    public bool moving;
    /// <summary>
    /// Time.time of the last accepted hit, checked for the one-second cooldown.
    /// </summary>
    public float lastDamageTime;
    /// <summary>
    /// isDestorying is set when destruction starts; tankDestroyed is set once the smoke sequence
    /// reaches the gibs.
    /// </summary>
    public bool isDestorying;
    public bool tankDestroyed;
    public ObjectiveDestructableBehaviour nakedGuy;
    public bool looping = true;
    public bool tankMoveEnabled = true;
    private Vector3 lastPos;
    private int spawnPickupRoutineCnt;
    /// <summary>
    /// Landing spots of drops still falling; the free-position search avoids them so mines do not
    /// stack.
    /// </summary>
    protected List<Vector3> m_SpawningMines = new List<Vector3>();

    // Methods
    private void Awake()
    {
        // Expects a MovieClipBehaviour child whose clip holds head, tank and fire, with tracks and
        // clip inside tank.
        mcb = GetComponentInChildren<MovieClipBehaviour>();
        // grab refs to the movieclips
        head = mcb.movieClip.getChildByName<MovieClip>("head");
        head.gotoAndStop(1);
        tank = mcb.movieClip.getChildByName<MovieClip>("tank");
        tank.stop();
        tracks = tank.getChildByName<MovieClip>("tracks");
        MovieClip clipRegion = tank.getChildByName<MovieClip>("clip");
        clipRegion.visible = false;
        // Tracks are drawn inside this fixed rectangle; the clip child only marks the region and
        // is hidden.
        tracks.clipRect = new Rect(0, -500, 384.95f, 500);
        // determine the left and right positions
        path = new Vector3[]{transform.FindChild("marker0").transform.position,
            transform.FindChild("marker1").transform.position};
        fire = mcb.movieClip.getChildByName<MovieClip>("fire");
        fire.visible = false;

        // Saved so Update can reapply it plus the shake offset every frame.
        m_GfxPos = mcb.transform.localPosition;
        var gfxGo = mcb.gameObject;
        m_GfxSort = gfxGo.GetComponent<TopDownSortBehaivour>();
    }

    /// <summary>
    /// Flips direction only once the previous leg has finished, so a call mid-leg keeps both
    /// direction and progress. Enables the run-over trigger for the new direction and disables the
    /// other.
    /// </summary>
    public void nextWaypoint()
    {
        if (!moving) {
            nodeId = !nodeId;
            time = 0.0f;
        }
        moving = true;

        if (nodeId) {
            transform.FindChild("runoverTrigger0").collider.enabled = true;
            transform.FindChild("runoverTrigger1").collider.enabled = false;
        } else {
            transform.FindChild("runoverTrigger0").collider.enabled = false;
            transform.FindChild("runoverTrigger1").collider.enabled = true;
        }
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        // Speed 0.1 makes one leg take 10 seconds.
        time += dt * speed;
        if (time > 1f) {
            time = 1f;
            moving = false;   
            // With looping, nextWaypoint sets moving back to true in the same frame, so the tank
            // turns around without a stop.
            if (looping) {
                nextWaypoint();
            }
        }
        else {
            moving = true;
        }
        if (moving) {
            // Tracks run forward when heading to marker0 and backwards when heading to marker1.
            if (nodeId) {
                tracks.play();
            }
            else {
                tracks.playBackwards();
            }
        }
        else {
            tracks.stop();
        }

        Vector3 a;
        Vector3 b;
        // Direction picks the leg's start and end; y is zeroed to keep the tank on the ground
        // plane.
        if (!nodeId) {
            a = path[0];
            b = path[1];
        }
        else {
            a = path[1];
            b = path[0];
        }
        a.y = 0f;
        b.y = 0f;
        if (!tankDestroyed && tankMoveEnabled) {
            transform.position = Vector3.Lerp(a, b, time);
        }
        // Sets the graphics' local position to the saved offset plus the shake offset each frame
        // until the tank is destroyed, so the head-drop tween can move it afterwards.
        if (!tankDestroyed) {
            mcb.transform.localPosition = m_GfxPos + m_ShakeOffset;
        }

        // Keyboard shortcuts: B fires, K sets full damage and destroys the tank.
        if (Input.GetKeyDown(KeyCode.B)) {
            FireTank();
        } else
            if (Input.GetKeyDown(KeyCode.K)) {
                damage = totalDamage;
                doTankDestroy();
            }
        lastPos = transform.position;
    }

    private void OnProxyTriggerEnter(Collider collider)
    {
        // Only a moving, driving tank runs over drones.
        if (!moving || !tankMoveEnabled)
        {
            return;
        }
        if (collider.gameObject.tag == "zombieDrone")
        {
            var drone = collider.gameObject.GetComponent<ZombieDroneBehaviour>();
            // Only body segments, not the head, trigger the run-over kill, which goes through the
            // current head.
            if ((bool)drone && !drone.isHead)
            {
                ZombieFollow.instance.destroyReverse = true;
                SnakeController.instance.currentHead.killWithCOllider(collider);
            }

        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "zombieDrone") {
            ZombieDroneBehaviour drone = collision.gameObject.GetComponent<ZombieDroneBehaviour>();
            // Only the head deals damage, and not when it is the last zombie.
            if (!drone.isHead || GameDirector.instance.zombies.Count <= 1)
            {
                return;
            }
            if (tankDestroyed || isDestorying)
            {
                return;
            }
            if (damage >= totalDamage)
            {
                return;
            }
            if (Time.time - lastDamageTime < 1f)
            {
                return;
            }
            lastDamageTime = Time.time;
            StartCoroutine(Shake());
            VeryBasicLevelBuilderBehaviour.instance.addSmokePop(drone.transform.position, 0.1f, true);
            GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_SMOKE_POP);

            int hitDamage = 1;
            // Damage scales with adjustedZombieCount: over 20 gives 16, over 10 gives 9, over 2
            // gives 4, otherwise 1. The perk multiplies by 8, so 15 zombies with the perk deal 72
            // of the default 1000.
            if (GameDirector.instance.adjustedZombieCount > 20)
            {
                hitDamage = 16;
            }
            else if (GameDirector.instance.adjustedZombieCount > 10)
            {
                hitDamage = 9;
            }
            else if (GameDirector.instance.adjustedZombieCount > 2)
            {
                hitDamage = 4;
            }
            if (SnakeController.instance.perkShashThroughDestrucables)
            {
                hitDamage *= 8;
            }
            HUD.instance.addGenericConfirmText("DAMAGE +" + hitDamage, Color.red, 1f, HUD.ConfirmPriority.Normal);
            GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_EXPLODE_1);
            damage += hitDamage;

            // Clamped so damage never exceeds totalDamage.
            if (damage >= totalDamage)
            {
                damage = totalDamage;
                if (!tankDestroyed)
                {
                    doTankDestroy();
                }
            }
        } else if (collision.gameObject.tag == "civilian") {
            CivilianNPC civilian = collision.gameObject.GetComponent<CivilianNPC>();
            civilian.OnSpecialKill();
        } else if ((bool)collision.gameObject.GetComponent<MineBehaivour>()) {
            MineBehaivour mine = collision.gameObject.GetComponent<MineBehaivour>();
            mine.enableDamage = false;
            mine.DoExplode();
        }
        else if (collision.gameObject.tag == "Destructable")
        {
            var destructable = collision.gameObject.GetComponent<HayBailBehaviour>();
            if ((bool)destructable)
            {
                destructable.isDestructable = true;
                destructable.destroy();
            }
        }
    }

    IEnumerator Shake()
    {
        // Intensity falls by 0.005 per frame from 0.25, so the shake fades over about 50 frames.
        var shakeDecay = 0.005f;
        var shakeIntensity = 0.25f;
        while (shakeIntensity > 0)
        {
            yield return null;
            Vector3 newPos = Random.insideUnitSphere * (shakeIntensity);
            m_ShakeOffset = newPos;
            // Vertical offset zeroed so only x and z jitter.
            m_ShakeOffset.y = 0f;
            shakeIntensity -= shakeDecay;
        }
        m_ShakeOffset = Vector3.zero;
    }

    /// <summary>
    /// Fires amt times, each after one frame, any pause and delay seconds.
    /// </summary>
    public IEnumerator FireTankLoop(int amt, float delay = 1f){
        for (var i = 0; i < amt; i++){
            yield return null;
            if (PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            yield return new WaitForSeconds(delay);
            FireTank();
        }
    }

    public void doTankDestroy()
    {
        // This guard means the K key and repeated hits start the sequence at most once.
        if (tankDestroyed || isDestorying)
        {
            return;
        }
        GameSoundManager.instance.playSfx("audio/sfx/SteveExplode", 1f);
        isDestorying = true;
        // Colliders and triggers are turned off at once, so no hits or run-overs happen during the
        // smoke.
        base.collider.enabled = false;
        transform.FindChild("runoverTrigger0").collider.enabled = false;
        transform.FindChild("runoverTrigger1").collider.enabled = false;
        StartCoroutine(SmokeDeath(true));
    }

    /// <summary>
    /// Two bursts of 15 smoke puffs 0.05 s apart, with a 1.5 s gap; movement stops after the first
    /// burst.
    /// </summary>
    private IEnumerator SmokeDeath(bool destroyOnComplete = false){
        var destroySmokeAmount = 15;
        GameObject SmokeFX;
        while (destroySmokeAmount > 0){
            SmokeFX = ExplosionBehaivour.create(GameConstants.FX_SMOKE_POP_PREFAB);
            SmokeFX.transform.position = transform.position + Random.insideUnitSphere*1.5f;
            destroySmokeAmount--;
            GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_SMOKE_POP);
            yield return new WaitForSeconds(0.05f);
        }
        tankMoveEnabled = false;
        yield return new WaitForSeconds(1.5f);
        destroySmokeAmount = 15;
        while (destroySmokeAmount > 0){
            SmokeFX = ExplosionBehaivour.create(GameConstants.FX_SMOKE_POP_PREFAB);
            SmokeFX.transform.position = transform.position + Random.insideUnitSphere*1.5f;
            destroySmokeAmount--;
            GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_PROGRESS_SMOKE_POP);
            yield return new WaitForSeconds(0.05f);
        }
        GibType gibType = GibType.shapnel;
        int gibAmount = 100;
        GibExplodeBehaviour.BlastGibs(transform.position, gibType, gibAmount, true);
        // From here Update neither moves the tank nor resets the graphics position, which lets the
        // tween below move it.
        tankDestroyed = true;
        if (destroyOnComplete)
        {
            base.collider.enabled = false;
            transform.FindChild("runoverTrigger0").collider.enabled = false;
            transform.FindChild("runoverTrigger1").collider.enabled = false;
            tank.visible = false;
            fire.visible = false;
            GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_EXPLODE_1);
            panic();
            // Target is 15 units along z from the graphics' world position, reached over 3 s with
            // a bouncing ease.
            Vector3 headTargetPos = mcb.transform.position + new Vector3(0, 0, 15f);
            var headDropTween = Tweener.addTween(mcb.gameObject, Tweener.Hash(new object[]{
                "time", 3,
                "position", headTargetPos,
                "transition", Tweener.TransitionType.easeOutBounce
            })).OnComplete(() => {
                GameSoundManager.instance.playSfx(SfxConstants.SFX_MINE_LAND);
                mcb.renderer.enabled = false;
                StartCoroutine(OnTankDeathRestorePlayerInput());
            });
        }
        yield return new WaitForSeconds(1.5f);
    }


    public IEnumerator OnTankDeathRestorePlayerInput(){
        // Drops the boss prefab at the tank's position with a 2 s shadow, keeps its shadow and
        // records it in lastSpawnPrefab. It then waits 4 s more before granting 2 s of immunity.
        yield return StartCoroutine(OnDropMilPrefab("prefabs/military/NakeBoss_1", transform.position, 2, true, true));
        yield return new WaitForSeconds(2.5f);
        yield return new WaitForSeconds(1.5f);
        SnakeController.instance.setNoDeathForSeconds(2);//spawn immunity
        // lastSpawnPrefab is set only when the drop routine finishes, and the first yield waits
        // for that.
        nakedGuy = lastSpawnPrefab.GetComponent<ObjectiveDestructableBehaviour>();
        if(!nakedGuy)
        {
            // Falls back to any ObjectiveDestructableBehaviour in the scene; the shadow is linked
            // only when the spawned prefab had one.
            Debug.LogError("OOps failed to find: ObjectiveDestructableBehaviour, finding one in scene now...");
            nakedGuy = (ObjectiveDestructableBehaviour)FindObjectOfType(typeof(ObjectiveDestructableBehaviour));
        } else
        {
            nakedGuy.linkedShadow = GameObject.Find("NakeBoss_1_shadow(Clone)");
        }
    }

    public void FireTank()
    {
        if (tankDestroyed)
        {
            return;
        }
        fire.visible = true;
        fire.gotoAndPlay(1);
        // Unity's integer Random.Range excludes its upper bound, so this always drops one mine.
        StartCoroutine(DoDropMines(Random.Range(1, 2)));
    }

    public IEnumerator DoDropMines(int amt){
        var i = 0;
        while (i < amt){
            var spawnPos = Vector3.zero;
            // Skips a mine when no free spot 0.7 apart is found; one second passes between
            // attempts either way.
            if (VeryBasicLevelBuilderBehaviour.instance.getRandomFreePlacePos(ref spawnPos, 0.7f, m_SpawningMines)) {
                dropMilitaryPrefab("prefabs/military/Mine", spawnPos, 5, false);
            }
            yield return new WaitForSeconds(1);
            i++;
        }
    }
    protected void dropMilitaryPrefab(string prefabName, Vector3 spawnPos, float time=(float) 5, bool parentShadow = false){
        StartCoroutine(OnDropMilPrefab(prefabName, spawnPos, time, parentShadow));
    }
    public GameObject lastSpawnPrefab;
    private IEnumerator OnDropMilPrefab(string prefabName, Vector3 spawnPos, float time, bool parentShadow = false, bool setLastSpawn = false)
    {
        GameSoundManager.instance.playSfxRandom(SfxConstants.SFX_MINE_DROP_LIST);
        var finalDropPos = spawnPos;
        finalDropPos.y = 0;
        // Reserves the landing spot for the whole drop; it is released near the end.
        m_SpawningMines.Add(finalDropPos);

        var shadowObj = PrefabPoolBehaivour.instance.instancePrefab(prefabName + "_shadow");
        // The shadow grows from zero to full scale over time seconds before the object appears.
        shadowObj.transform.localScale = Vector3.zero;
        TweenerObj t = Tweener.addTween(shadowObj, Tweener.Hash(new object[]{"scale", Vector3.one, "time", time}));

        shadowObj.transform.position = spawnPos;
        yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));

        var mineObj = PrefabPoolBehaivour.instance.instancePrefab(prefabName);
        var mine = mineObj.GetComponent<MineBehaivour>();
        if ((bool)mine) {
            // While falling, the mine uses layer 2 with colliders off, so it hits nothing until
            // setLanded.
            mine.layerId = 2;
            mine.setCollidersEnabled(false);
        }
        // Starts 25 units along z from the landing point and falls there over 2 s.
        mineObj.transform.position = finalDropPos + new Vector3(0,0,25f);

        t = Tweener.addTween(mineObj, Tweener.Hash(new object[]{
            "position", finalDropPos,
            "time", 2f,
            "transition", Tweener.TransitionType.easeOutQuad
        }));

        yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
        GameSoundManager.instance.playSfx(SfxConstants.SFX_MINE_LAND);
        if ((bool)mine) {
            mine.setLanded();
            mine.layerId = 1;
        }
        if ((bool)mine) {
			mine.onDropKillOverlappingCivs();
        }

        // A kept shadow is parented to the dropped object with local y zeroed; otherwise the
        // shadow is destroyed.
        if (parentShadow) {
            shadowObj.transform.parent = mineObj.transform;
            shadowObj.transform.localPosition = new Vector3(shadowObj.transform.localPosition.x, 0, shadowObj.transform.localPosition.z);
        }
        else {
            Destroy(shadowObj);
        }
        m_SpawningMines.Remove(finalDropPos);
        if (setLastSpawn) {
            lastSpawnPrefab = mineObj;
        }

        yield break;
    }


    public void panic(){
        // Shows the head's second frame.
        head.gotoAndStop(2);
    }
}
