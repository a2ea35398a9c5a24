/*
 * Destructible obstacle struck by zombie drones. While GameDirector has fewer additionalZombies
 * than requireZombies, a hit only gives feedback: a message to XAnim, a sound, a non-destroying
 * shake and possibly a deflection of the player's next move. Otherwise destroy marks the bale
 * active and runs Shake(true). After the wobble, Shake(true) hides the bale, may spawn pickups,
 * dispatches a DestroyObjectEvent, spawns gibs and smoke puffs, and destroys the object. isActive
 * keeps a bale from being destroyed twice.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class HayBailBehaviour : MonoBehaviour {
    GameObject gfx;
    bool isActive;
    public bool isDestructable = true;
    public string destructableName = "hay";
    /// <summary>
    /// Percent chance of dropping pickups, divided by the luck perk in the roll inside Shake.
    /// </summary>
    public int destroyPickupChance = 50; // out of 100%
    public int destroyPickupRandMin = 1;
    public int destroyPickupRandMax = 3;
    public int requireZombies;
    public bool deflectPlayer = true;
    /// <summary>
    /// Timestamps for the one-second feedback cooldown and the two-second deflection cooldown.
    /// </summary>
    float m_LastHitTime;
    float m_LastDeflectTime;

    // Use this for initialization
    void Start() {
        gfx = this.transform.FindChild("gfx").gameObject;
    }


    void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.tag == "zombieDrone" && this.isActive == false) {
            //If we need zombies to bring this down..
            if (this.requireZombies > 0 && GameDirector.instance.additionalZombies < this.requireZombies) {

                // Feedback is throttled to once per second. Further hits within that second do
                // nothing and still do not destroy the bale.
                if (Time.time - this.m_LastHitTime > 1f) {
                    this.m_LastHitTime = Time.time;
                    GameObject.Find("XAnim").SendMessage("ShowNoTweenIn");
                    GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NOT_READY_1);
                    StartCoroutine(this.Shake(false));

                    // Only alter the player's movements if this ia a front or side hit
                    int contactLen = collision.contacts.Length;
                    if (this.deflectPlayer && contactLen > 0) {

                        // If both vectors are unit length, the dot lies in -1..1 and dirAngle in
                        // -2..0. The test then passes only when the dot exceeds 0.9, meaning the
                        // move vector points nearly along the first contact normal.
                        float dirAngle = -Vector3.Dot(SnakeController.instance.m_PlayerMoveVec, collision.contacts[0].normal) - 1;
                        float eps = 0.1f;
                        if (2f - Mathf.Abs(dirAngle) < eps) {
                            Vector3 normalSum = Vector3.zero;
                            for (int c = 0; c < collision.contacts.Length; c++) {
                                normalSum += collision.contacts[c].normal;
                            }
                            // Averages the contact normals into one direction for doDeflectPlayer.
                            normalSum.x = normalSum.x / contactLen;
                            normalSum.y = normalSum.y / contactLen;
                            normalSum.z = normalSum.z / contactLen;
                            this.doDeflectPlayer(normalSum);
                        }
                    }
                }
                return;
            }
            // If we don' need zombies or we have enough to coninue.
            if (SnakeController.instance.perkShashThroughDestrucables) {
                // With the perk, the collider is switched off at once, so the player passes
                // through while the bale shakes.
                collider.enabled = false;
            }
            
            this.destroy();
        }

    }

    void doDeflectPlayer(Vector3 nornal) {
        if (!GameConfigVO.instance.enabledDeflectPlayer) {
            return;
        }
        if (Time.time - this.m_LastDeflectTime < 2) {
            return;
        }

        this.m_LastDeflectTime = Time.time;

        // An x component in the normal sends the next move along z; otherwise a z component sends
        // it along x, with the sign a coin flip. A normal with neither component above 0.01
        // deflects nothing, although the cooldown timestamp is already set.
        if (Mathf.Abs(nornal.x) > 0.01) {
            Vector3 forcedDirection = new Vector3(0, 0, Random.Range(0,100) < 50 ? 1 : -1);
            SnakeController.instance.setNextMoveDeflection(forcedDirection, 1);
        }
        else if( Mathf.Abs(nornal.z) > 0.01) {
            Vector3 forcedDirection = new Vector3(Random.Range(0,100) < 50 ? 1 : -1, 0, 0);
            SnakeController.instance.setNextMoveDeflection(forcedDirection, 1);
        }
    }
    public void destroy() {
        // Set before the shake starts, so later collisions are ignored.
        this.isActive = true;
        StartCoroutine(this.Shake(true));
        GameSoundManager.instance.playSfx(SfxConstants.SFX_OBSTACLE_HAY_DESTORY);
    }

    IEnumerator Shake(bool canDestroy) {
        float shakeDecay = 1;
        float shakeIntensity = 0.2f;
        Vector3 orginalPosition = transform.position;
        TopDownSortBehaivour topdownSort = this.GetComponentInChildren<TopDownSortBehaivour>();
        if (topdownSort) {
            topdownSort.enabled = false;
        }
        WaitForEndOfFrame frameYield = new WaitForEndOfFrame();

        while (shakeIntensity > 0) {
            Vector3 newPos = orginalPosition + Random.insideUnitSphere * shakeIntensity;
            newPos.y = orginalPosition.y;
            transform.position = newPos;
            // Decay is per second, so an intensity of 0.2 decaying at 1 per second lasts about 0.2
            // s.
            shakeIntensity -= (shakeDecay * Time.deltaTime);
            yield return frameYield;
        }

        if (this.isDestructable) {
            if (canDestroy == true) {
                this.collider.enabled = false;
                gfx.renderer.enabled = false;

                // Range(0,100) yields 0–99. With chance 50 and a luck multiplier of 1, rolls 50–99
                // pass. With a multiplier of 2 the threshold becomes 25, so rolls 25–99 pass.
                int chanceMath = Random.Range(0, 100);
                if ( chanceMath >= (this.destroyPickupChance  / SnakeController.instance.perkPickupLuckMultiplier)) {
                    // Range on ints excludes the maximum, so the defaults 1 and 3 give 1 or 2,
                    // which is then multiplied by the amount perk.
                    int pickupsToSpawn = Random.Range(this.destroyPickupRandMin, this.destroyPickupRandMax) * SnakeController.instance.perkPickupAmtMultiplier;
                    
                    for (int sp = 0; sp < pickupsToSpawn; sp++) {
                        PickupBehaviour.spawnRandomPickup(this.gameObject, this.destructableName, true);
                    }
                }

                if (SnakeController.instance) {
                    DestroyObjectEvent updateEvent = new DestroyObjectEvent();
                    updateEvent.destoryedObjectType = this.destructableName;
                    SnakeController.instance.eventDispatcher.dispatchEvent(updateEvent);
                }

                if (this.destructableName == "wood" || this.destructableName == "coffin") {
                    GibExplodeBehaviour.BlastGibs(this.transform.position, GibExplodeBehaviour.WOOD, 15);
                }
                if (this.destructableName == "box") {
                    GibExplodeBehaviour.BlastGibs(this.transform.position, GibExplodeBehaviour.BOX, 5);
                }

                // Four smoke puffs spawn 0.05 s apart, scattered within 0.8 units, and the Destroy
                // call waits until all of them have spawned.
                float smokeAmount = 4;
                Vector3 offsetPosition = this.transform.position;
                while (smokeAmount > 0) {
                    var SmokeFX = ExplosionBehaivour.create(GameConstants.FX_SMOKE_POP_PREFAB);
                    SmokeFX.transform.position = offsetPosition + Random.insideUnitSphere * 0.8f;
                    smokeAmount--;
                    yield return new WaitForSeconds(0.05f);
                }

                Destroy(this.gameObject);
            }
        }
        if (topdownSort) {
            topdownSort.enabled = true;
        }
       
    }
}
