// Stand-in for UnityEngine.Material (engine not available): keeps its shader and main texture; nothing is drawn.
namespace UnityEngine
{
	public class Material : Object
	{
		internal Shader m_shader;
		internal Texture m_mainTexture;

		public Shader shader
		{
			get { return m_shader; }
			set { m_shader = value; }
		}

		public Texture mainTexture
		{
			get { return m_mainTexture; }
			set { m_mainTexture = value; }
		}

		// The stand-in's materials have the two properties every basic shader has.
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_MainTex" || propertyName == "_Color";
		}
	}
}
