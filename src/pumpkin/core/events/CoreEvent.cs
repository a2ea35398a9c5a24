namespace pumpkin.core.events
{
	/// <summary>
	/// Base event of the framework's own dispatchers (loaders, service calls and managers).
	/// </summary>
	public class CoreEvent
	{
		public const string COMPLETE = "COMPLETE";

		public string type;

		public CoreEvent(string type)
		{
			this.type = type;
		}
	}
}
