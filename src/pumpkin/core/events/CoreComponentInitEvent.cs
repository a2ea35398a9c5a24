/*
 * Framework event carrying the component whose initialisation it reports; CoreApplication raises
 * INIT_COMPLETE around each component start, and setInitProgressEvent raises INIT_PROGRESS.
 */
using UnityEngine;

namespace pumpkin.core.events
{
    public class CoreComponentInitEvent : CoreFrameworkEvent
    {
        public static string INIT_START = "INIT_START";
        public static string INIT_PROGRESS = "INIT_PROGRESS";
        public static string INIT_COMPLETE = "INIT_COMPLETE";

        public ICoreComponent component;


        public CoreComponentInitEvent(string type, ICoreComponent component) : base(type)
        {
            this.component = component;
        }
    }
}
