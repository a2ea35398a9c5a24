/*
 * Base framework event identified by a type string; the static names cover ready, configure and
 * level-change notifications.
 */
using UnityEngine;

namespace pumpkin.core.events
{
    public class CoreFrameworkEvent  {

        public string type;
        public static string READY = "READY";
        public static string CONFIGURE = "CONFIGURE";
        public static string LEVEL_CHANGED = "LEVEL_CHANGED";

        // constructors
        public CoreFrameworkEvent()
        {
            // The parameterless constructor leaves this placeholder type.
            type = "UNKOWN";
        }

        public CoreFrameworkEvent( string type )
        {
            this.type   = type;
        }
    }
}
