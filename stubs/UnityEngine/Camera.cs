// Stand-in for UnityEngine.Camera (engine not available): nothing is drawn; viewport/world projection for orthographic and perspective cameras on the Screen size.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal bool m_orthographic;
		internal float m_orthographicSize = 5f;
		internal float m_fieldOfView = 60f;
		internal Rect m_rect = new Rect(0f, 0f, 1f, 1f);
		// Set by the aspect setter until ResetAspect; otherwise the aspect follows pixelRect.
		internal float m_aspect;
		internal bool m_aspectSet;

		// The enabled camera of an active object tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if ((object)first == null) first = c;
				}
				return first;
			}
		}

		// Half the height of the view, in world units (orthographic cameras).
		public float orthographicSize
		{
			get { return m_orthographicSize; }
			set { m_orthographicSize = value; }
		}

		// The part of the screen the camera draws to, in 0..1 screen units.
		public Rect rect
		{
			get { return m_rect; }
			set { m_rect = value; }
		}

		// The part of the screen the camera draws to, in pixels.
		public Rect pixelRect
		{
			get { return new Rect(m_rect.x * Screen.width, m_rect.y * Screen.height, m_rect.width * Screen.width, m_rect.height * Screen.height); }
			set
			{
				float w = Screen.width, h = Screen.height;
				m_rect = new Rect(w == 0f ? 0f : value.x / w, h == 0f ? 0f : value.y / h, w == 0f ? 0f : value.width / w, h == 0f ? 0f : value.height / h);
			}
		}

		// Width divided by height.
		public float aspect
		{
			get
			{
				if (m_aspectSet) return m_aspect;
				Rect p = pixelRect;
				return p.height == 0f ? 1f : p.width / p.height;
			}
			set
			{
				m_aspect = value;
				m_aspectSet = true;
			}
		}

		public void ResetAspect()
		{
			m_aspectSet = false;
		}

		// Viewport: (0,0) bottom left to (1,1) top right of the camera's rect; z is the distance in
		// front of the camera (along its forward axis).
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float halfHeight = viewHalfHeight(local.z);
			float halfWidth = halfHeight * aspect;
			return new Vector3(local.x / (2f * halfWidth) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			float halfHeight = viewHalfHeight(position.z);
			float halfWidth = halfHeight * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return t.position + t.rotation * local;
		}

		// Half the height of the view at a distance in front of the camera, in world units.
		float viewHalfHeight(float distance)
		{
			if (m_orthographic) return m_orthographicSize;
			return distance * (float)System.Math.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
		}
	}
}
