/*
 * Defines the event the manifest downloader raises. It carries the component so listeners can read
 * its manifest state.
 */
using pumpkin.core.events;

namespace pumpkin.core.events
{
	public class ManifestComponentEvent : CoreFrameworkEvent
	{
		public static string INIT_START = "MANIFEST_START";
		public static string INIT_NEW = "MANIFEST_NEW";
		public static string INIT_PROGRESS = "MANIFEST_PROGRESS";
		public static string INIT_COMPLETE = "MANIFEST_COMPLETE";

		public ManifestDownloaderComponent manifestComponent;

		public ManifestComponentEvent( string type, ManifestDownloaderComponent manifestComponent ) : base( type )
		{
			this.manifestComponent = manifestComponent;
		}
	}
}
