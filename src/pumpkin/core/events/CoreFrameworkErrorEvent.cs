/*
 * Fatal error event that fireOnFatalErrorEvent fills with reason, detail, causing component and
 * extra report data before dispatching it to handlers.
 */
namespace pumpkin.core.events
{
    public class CoreFrameworkErrorEvent : CoreFrameworkEvent
    {

        public CoreFrameworkErrorEvent(string type) : base(type) { }

        public static string FATALERROR = "FATALERROR";


        // public props
        public string errorReason;
        public string errorDetail;
        public ICoreComponent causeComponent;
        public object errorReportData;
    }
}
