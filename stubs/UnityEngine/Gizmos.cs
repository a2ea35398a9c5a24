// Stand-in for UnityEngine.Gizmos (engine not available): editor scene drawing; nothing is drawn.
namespace UnityEngine
{
	public class Gizmos
	{
		static Color s_color = Color.white;

		public static Color color
		{
			get { return s_color; }
			set { s_color = value; }
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
