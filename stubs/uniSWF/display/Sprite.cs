// Stand-in for pumpkin.display.Sprite (UI library not available): a container that can draw; its drawing gives it its size.
namespace pumpkin.display
{
	public class Sprite : DisplayObjectContainer
	{
		public Sprite()
		{
		}

		public Graphics graphics
		{
			get {
				if (m_Graphics == null) m_Graphics = new Graphics();
				return m_Graphics;
			}
		}
	}
}
