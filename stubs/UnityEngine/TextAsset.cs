// Stand-in for UnityEngine.TextAsset (engine not available): a text or binary file loaded from Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			m_name = name;
			m_bytes = bytes ?? new byte[0];
		}

		// UTF-8, without a byte order mark.
		public string text
		{
			get
			{
				int start = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, start, m_bytes.Length - start);
			}
		}

		public byte[] bytes { get { return m_bytes; } }
	}
}
