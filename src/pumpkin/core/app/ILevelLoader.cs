using pumpkin.core.net;

namespace pumpkin.core.app
{
	/// <summary>
	/// Loads a level for CoreApplication.loadLevel; options travel with the load.
	/// </summary>
	public interface ILevelLoader
	{
		void OnLoadLevel(string levelName, ValueObject options = null);
	}
}
