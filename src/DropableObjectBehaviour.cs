/*
 * Component that only stores a targetSpawnPos vector, with no behaviour.
 */
using UnityEngine;

public class DropableObjectBehaviour : MonoBehaviour
{
    
    
    public Vector3 targetSpawnPos;
    
    public DropableObjectBehaviour()
    {
    }
}
