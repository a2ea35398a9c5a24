using UnityEngine;

/// <summary>
/// Marks the object of a level scene that holds the level's data; GameDirector finds it at Start.
/// </summary>
public class LevelDataBehaviour : MonoBehaviour
{
}
