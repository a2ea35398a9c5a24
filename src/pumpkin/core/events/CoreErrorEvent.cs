/*
 * Generic named error event holding an error message string, assigned after construction.
 */
using pumpkin.core.net;
using UnityEngine;

namespace pumpkin.core.events
{
    public class CoreErrorEvent : CoreEvent
    {

        public string error;
        public static string ERROR = "ERROR";


        public CoreErrorEvent(string name)
            : base(name)
        {


        }
    }
}
