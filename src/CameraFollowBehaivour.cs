using UnityEngine;

/// <summary>
/// Top-down level camera. It keeps its own height and follows the target object (or a custom
/// position) over the ground, eases its orthographic size to a target size, glides to points of
/// interest and shakes. In cut scene mode it is left where the cut scene puts it.
/// </summary>
public class CameraFollowBehaivour : MonoBehaviour
{
	private static CameraFollowBehaivour _instance;

	public static CameraFollowBehaivour instance
	{
		get
		{
			if (!_instance)
			{
				_instance = (CameraFollowBehaivour)FindObjectOfType(typeof(CameraFollowBehaivour));
			}
			return _instance;
		}
	}

	public GameObject targetObject;

	/// <summary>
	/// Followed instead of the target object while useCustomTargetPositionOnly is set.
	/// </summary>
	public Vector3 customTargetPosition;
	public bool useCustomTargetPositionOnly = false;

	/// <summary>
	/// While set, a cut scene drives the camera and the follow is off.
	/// </summary>
	public bool cutSceneMode = false;

	/// <summary>
	/// Orthographic size the camera returns to; set from the screen orientation by the HUD.
	/// </summary>
	public float defaultOrtho = 7.5f;

	/// <summary>
	/// Fraction of the way to the target covered per second times deltaTime; 5 closes most of the
	/// gap in about half a second.
	/// </summary>
	public float followSpeed = 5f;
	public float orthoSpeed = 2f;

	protected float m_TargetOrtho;

	protected bool m_PosLerpActive = false;
	protected Vector3 m_PosLerpFrom;
	protected Vector3 m_PosLerpTo;
	protected float m_PosLerpTime;
	protected float m_PosLerpElapsed;
	protected GameObject m_PosLerpTarget;

	protected float m_ShakeIntensity = 0f;
	protected float m_ShakeDecay = 0f;
	protected Vector3 m_ShakeOffset = Vector3.zero;

	void Awake()
	{
		_instance = this;
		if (camera)
		{
			defaultOrtho = camera.orthographicSize;
		}
		m_TargetOrtho = defaultOrtho;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	void LateUpdate()
	{
		// The shake of the last frame is taken off first, so follow and glide work on the steady
		// position.
		Vector3 pos = transform.position - m_ShakeOffset;
		float dt = Time.deltaTime;

		if (m_PosLerpActive)
		{
			m_PosLerpElapsed += dt;
			float t = m_PosLerpTime > 0f ? Mathf.Clamp01(m_PosLerpElapsed / m_PosLerpTime) : 1f;
			// Eased in and out: slow at both ends.
			pos = Vector3.Lerp(m_PosLerpFrom, m_PosLerpTo, t * t * (3f - 2f * t));
			if (t >= 1f)
			{
				// The glide ends on its target, which the camera follows from then on.
				m_PosLerpActive = false;
				if (m_PosLerpTarget)
				{
					targetObject = m_PosLerpTarget;
				}
			}
		}
		else if (!cutSceneMode)
		{
			Vector3 goal;
			if (getFollowPosition(out goal))
			{
				pos = Vector3.Lerp(pos, goal, Mathf.Clamp01(followSpeed * dt));
			}
		}

		m_ShakeOffset = Vector3.zero;
		if (m_ShakeIntensity > 0f)
		{
			m_ShakeOffset = Random.insideUnitSphere * m_ShakeIntensity;
			// Shaking stays in the ground plane so the height, and with it the view, is unchanged.
			m_ShakeOffset.y = 0f;
			m_ShakeIntensity -= m_ShakeDecay;
		}
		transform.position = pos + m_ShakeOffset;

		if (camera && camera.orthographicSize != m_TargetOrtho)
		{
			float size = Mathf.Lerp(camera.orthographicSize, m_TargetOrtho, Mathf.Clamp01(orthoSpeed * dt));
			if (Mathf.Abs(size - m_TargetOrtho) < 0.001f)
			{
				size = m_TargetOrtho;
			}
			camera.orthographicSize = size;
		}
	}

	/// <summary>
	/// The point to follow at the camera's own height; false when there is nothing to follow.
	/// </summary>
	protected bool getFollowPosition(out Vector3 goal)
	{
		goal = transform.position - m_ShakeOffset;
		if (useCustomTargetPositionOnly)
		{
			goal.x = customTargetPosition.x;
			goal.z = customTargetPosition.z;
			return true;
		}
		if (targetObject)
		{
			Vector3 p = targetObject.transform.position;
			goal.x = p.x;
			goal.z = p.z;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Glides to pos over time seconds, at the camera's own height, then follows target (if given).
	/// </summary>
	public void SetCameraPosLerp(Vector3 pos, float time, GameObject target)
	{
		m_PosLerpFrom = transform.position - m_ShakeOffset;
		m_PosLerpTo = new Vector3(pos.x, m_PosLerpFrom.y, pos.z);
		m_PosLerpTime = time;
		m_PosLerpElapsed = 0f;
		m_PosLerpTarget = target;
		m_PosLerpActive = true;
	}

	/// <summary>
	/// Jumps to the object at once and follows it.
	/// </summary>
	public void lookAtObject(GameObject obj)
	{
		m_PosLerpActive = false;
		targetObject = obj;
		if (obj)
		{
			Vector3 pos = transform.position - m_ShakeOffset;
			pos.x = obj.transform.position.x;
			pos.z = obj.transform.position.z;
			transform.position = pos + m_ShakeOffset;
		}
	}

	/// <summary>
	/// Sets the size to return to and goes to it at once.
	/// </summary>
	public void setDefaultOrhto(float size)
	{
		defaultOrtho = size;
		m_TargetOrtho = size;
		if (camera)
		{
			camera.orthographicSize = size;
		}
	}

	/// <summary>
	/// Eases the size to the given one, e.g. a zoom in for bullet time.
	/// </summary>
	public void setTargetOrtho(float size)
	{
		m_TargetOrtho = size;
	}

	/// <summary>
	/// Eases the size back to the default one.
	/// </summary>
	public void restoreOrhto()
	{
		m_TargetOrtho = defaultOrtho;
	}

	/// <summary>
	/// Shakes by up to intensity world units, falling by decay each frame; 0.25 and 0.005 shake for
	/// 50 frames.
	/// </summary>
	public void shake(float intensity, float decay)
	{
		// A weaker shake does not cut a stronger one short.
		if (intensity < m_ShakeIntensity)
		{
			return;
		}
		m_ShakeIntensity = intensity;
		m_ShakeDecay = decay > 0f ? decay : intensity;
	}
}
