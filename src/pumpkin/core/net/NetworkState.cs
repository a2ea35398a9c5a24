namespace pumpkin.core.net
{
	/// <summary>
	/// Connection state of a ServiceManager as seen by the app.
	/// </summary>
	public enum NetworkState
	{
		UnkownUserStateId,
		Offline,
		WaitRetry,
		Online
	}
}
