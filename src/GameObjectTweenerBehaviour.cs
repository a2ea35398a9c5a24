using UnityEngine;

/// <summary>
/// Moves its game object from where it stands to a target position over a time, easing out,
/// then calls onComplete and removes itself. While it is on an object that object is on the
/// move, and others leave it alone (CheckoutBehaviour does not push it away).
/// </summary>
public class GameObjectTweenerBehaviour : PausableMonoBehaviour
{
	public Vector3 targetPosition;
	public float time = 0.5f;
	public System.Action onComplete;

	protected Vector3 m_StartPosition;
	protected float m_Elapsed;

	/// <summary>
	/// Starts the move on obj (replacing a move already running there) and returns it.
	/// </summary>
	public static GameObjectTweenerBehaviour moveTo(GameObject obj, Vector3 targetPosition, float time, System.Action onComplete = null)
	{
		GameObjectTweenerBehaviour tween = obj.GetComponent<GameObjectTweenerBehaviour>();
		if (!tween)
		{
			tween = obj.AddComponent<GameObjectTweenerBehaviour>();
		}
		tween.m_StartPosition = obj.transform.position;
		tween.m_Elapsed = 0f;
		tween.targetPosition = targetPosition;
		tween.time = time;
		tween.onComplete = onComplete;
		return tween;
	}

	void Update()
	{
		m_Elapsed += Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(m_Elapsed / time) : 1f;
		// Quadratic ease out: fast off the start, settling on the target.
		float eased = 1f - (1f - t) * (1f - t);
		transform.position = Vector3.Lerp(m_StartPosition, targetPosition, eased);

		if (t >= 1f)
		{
			System.Action callback = onComplete;
			onComplete = null;
			if (callback != null)
			{
				callback();
			}
			// A callback that started a new move (moveTo) keeps the component for it.
			if (m_Elapsed >= time)
			{
				Destroy(this);
			}
		}
	}
}
