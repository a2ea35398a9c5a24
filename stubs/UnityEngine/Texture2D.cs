// Stand-in for UnityEngine.Texture2D (engine not available): a texture of a size and format; nothing is rendered, so ReadPixels reads nothing.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		internal TextureFormat m_format = TextureFormat.RGBA32;
		internal bool m_mipmap;

		// A blank placeholder (what Resources.Load gives for texture art that is not here).
		internal Texture2D() : this(0, 0, TextureFormat.RGBA32, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			m_format = format;
			m_mipmap = mipmap;
		}

		public TextureFormat format { get { return m_format; } }

		public int mipmapCount
		{
			get
			{
				if (!m_mipmap) return 1;
				int count = 1;
				for (int size = Mathf.Max(m_width, m_height); size > 1; size >>= 1) count++;
				return count;
			}
		}

		// Nothing to upload.
		public void Apply()
		{
		}

		// Nothing is rendered, so there are no screen pixels to copy.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}
	}
}
