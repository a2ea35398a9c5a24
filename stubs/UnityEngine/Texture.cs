// Stand-in for UnityEngine.Texture (engine not available): keeps its size and sampling settings; holds no pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;
		internal int m_anisoLevel = 1;
		internal FilterMode m_filterMode = FilterMode.Bilinear;
		internal float m_mipMapBias;
		internal TextureWrapMode m_wrapMode = TextureWrapMode.Repeat;

		public int width
		{
			get { return m_width; }
			set { m_width = value; }
		}

		public int height
		{
			get { return m_height; }
			set { m_height = value; }
		}

		public int anisoLevel
		{
			get { return m_anisoLevel; }
			set { m_anisoLevel = value; }
		}

		public FilterMode filterMode
		{
			get { return m_filterMode; }
			set { m_filterMode = value; }
		}

		public float mipMapBias
		{
			get { return m_mipMapBias; }
			set { m_mipMapBias = value; }
		}

		public TextureWrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; }
		}

		// The size of one texel in UV units.
		public Vector2 texelSize
		{
			get { return new Vector2(m_width == 0 ? 0f : 1f / m_width, m_height == 0 ? 0f : 1f / m_height); }
		}
	}
}
