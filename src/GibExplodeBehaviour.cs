/*
 * Static spawner that scatters pooled debris prefabs around a point. One BlastGibs overload takes
 * a prefab path directly, and the other maps a GibType to one of the path constants. Each piece
 * comes from PrefabPoolBehaivour, capped by GameConfigVO.maxGibs, or by 512 when the cap is not
 * enforced.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.tweener;


public class GibExplodeBehaviour : MonoBehaviour {
    public const string HUMAN = "prefabs/gibs/gibletHuman";
    public const string ZOMBIE = "prefabs/gibs/gibletZombie";
    public const string CHICKEN = "prefabs/gibs/gibletChicken";
    public const string SHRAPNEL = "prefabs/gibs/debrisShrapnel";
    public const string WOOD = "prefabs/gibs/debrisWood"; 
    public const string BOX = "prefabs/gibs/debrisBox";
    public const int DEFAULT_GIB_AMNT = 5;

    

    public static float explodePower = 0.05f;
    public static float explodeRadius = 2f;
    /// <summary>
    /// Places every piece one unit below the blast point.
    /// </summary>
    private static Vector3 offSet = new Vector3(0, -1, 0);

    // Use this for initialization
    void Start() {
        
    }

    public static void BlastGibs( Vector3 pos, string type, int amount = DEFAULT_GIB_AMNT, bool enforceMax = true) {
        int maxGibs;
        if (enforceMax) {
            maxGibs = GameConfigVO.instance.maxGibs;
            if (maxGibs <= 0) { // 0 allows setting off and on the gibs without plays having to restart the current game obj.
                return;
            }
        }
        else {
            maxGibs = 512;
        }

        for (int g = 0; g < amount; g++) {
            // The cap is passed as both the active and the allocated limit. Once the pool yields
            // nothing, the remaining pieces are skipped.
            GameObject gib = PrefabPoolBehaivour.instance.instancePrefab(type, maxGibs, maxGibs);
            if ( ! gib) { 
                return;
            }

            // Scatter is horizontal only: y is zeroed, so pieces land within 0.8 units of the
            // point at the same height.
            Vector3 randomOffset = Random.insideUnitSphere * 0.8f;
            randomOffset.y = 0f;
            gib.transform.position = pos + offSet + randomOffset;
            gib.collider.enabled = GameConfigVO.instance.enableGibPhysics;
        }
	}

    /// <summary>
    /// Only human, zombie and shapnel are mapped; any other GibType spawns nothing.
    /// </summary>
    public static void BlastGibs(Vector3 pos, GibType type, int amount = DEFAULT_GIB_AMNT, bool enforceMax = true) {
        if (type == GibType.human) {
            BlastGibs(pos, GibExplodeBehaviour.HUMAN, amount, enforceMax);
        }
        else if (type == GibType.zombie) {
            BlastGibs(pos, GibExplodeBehaviour.ZOMBIE, amount, enforceMax);
        }
        else if (type == GibType.shapnel) {
            BlastGibs(pos, GibExplodeBehaviour.SHRAPNEL, amount, enforceMax);
        }
    }
}
