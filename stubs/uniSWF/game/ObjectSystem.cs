// Stand-in for pumpkin.game.ObjectSystem (UI library not available): the library's object system; only its instance is used.
namespace pumpkin.game
{
	public class ObjectSystem
	{
		static ObjectSystem s_instance;

		public ObjectSystem()
		{
			s_instance = this;
		}

		public static ObjectSystem instance
		{
			get { return s_instance; }
		}
	}
}
