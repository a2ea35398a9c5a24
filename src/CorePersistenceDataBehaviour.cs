using UnityEngine;

/// <summary>
/// Travels across loads; loadLevel sets isLevelChange and fireLevelChangeEvent clears it.
/// </summary>
public class CorePersistenceDataBehaviour : MonoBehaviour {

    public bool isLevelChange = false;      // TRUE if we have just loaded a new level ( destroy old scene elements )
    public int levelLoadCount = 0;              // the number of levels loaded
}
