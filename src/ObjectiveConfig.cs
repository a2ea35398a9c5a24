/*
 * Holds tuning values for an objective mission as public fields on a ValueObject: target and
 * random min/max totals, bark and game-object name lists, progress icon and description text, a
 * destroy-count setting, end-of-mission civilian clearing, and min/max ranges for bonus civilian
 * spawns.
 */
using pumpkin.core.net;

public class ObjectiveConfig : ValueObject
{
    public int objectiveTargetTotal = 0;
    public int objectiveRandomMinTotal = 10;
    public int objectiveRandomMaxTotal = 15;
    
    public string[] objectiveBarks;
    public string[] objectiveGameObjects;
    
    public string objectiveProgressIcon = string.Empty;
    public string objectiveProgressDesc = string.Empty;
    
    public int minDestroyObjectiveCnt = -1;
    public bool killAllCiviliansAtEnd = true;
    
    public int bonusSpawnCivMin = 2;
    public int bonusSpawnCivMax = 6;
    public int bonusSpawnCivTriggerMin = 2;    
    public int bonusSpawnCivTriggerMax = 3;
}
