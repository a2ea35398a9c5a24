/// <summary>
/// Product identity shared by store, leaderboard and achievement ids.
/// </summary>
public class GameProductConstants
{
	/// <summary>
	/// Prefix of every leaderboard and achievement id built in GameConstants.
	/// </summary>
	public static string BUNDLE_ID = "com.example.congagame";
}
