/*
 * Unity component that draws the given DebugConsole on each GUI pass at the chosen position.
 */
using UnityEngine;

public class DebugOnGUI : MonoBehaviour 
{
    public DebugConsole debugConsole = null;
    public DebugManager.TriggerLocation position = DebugManager.TriggerLocation.BottomLeft;

    void OnGUI()
    {
        debugConsole.OnGUI( position );
    }
}
