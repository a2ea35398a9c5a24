/*
 * Loads a level by storing the given options on the application instance, then handing the level
 * name to Unity's loader.
 */
using pumpkin.core.net;
using pumpkin.core.events;
using UnityEngine;

namespace pumpkin.core.app
{
    public class DefaultLevelLoader : ILevelLoader
    {

        public void OnLoadLevel( string levelName, ValueObject options = null)
        {
            // Set before the load so the options are already in place when the new level runs.
            CoreApplication.instance.currentLevelOptions = options;
            Application.LoadLevel(levelName);
  
           
            return;
        }

    }
}
