using UnityEngine;


/// <summary>
/// Sets the ZIndex Order based on a vector Z position. Used for forcing order of objects Or calculating depth
/// </summary>
public class TopDownSortBehaivour : MonoBehaviour
{
    // Fields
    public Vector3 offset;
    public bool staticRemoveOnStart;

    private bool isPlaying;
    public float vecY;
    private Vector3 m_Vec;

    private float baseLayer;
    public float layerId = 1f;
    private Vector3 basePos = new Vector3();
    private float zScale = 0.1f;
    private float zLayerScale = 1f;

    public bool isDirty = true;
    public bool applyToObject = true;

    private float m_LastZ = -9999;

    private void Start()
    {
        if (gameObject.isStatic) {
            applyToObject = false;
        }
        isPlaying = true;
    }

    public void Update()
    {
        Vector3 position = transform.position;
        var nextZ = position.z;
        // Recomputes only when z changes or isDirty is set; a change to layerId takes effect only
        // after isDirty is set.
        if (nextZ != m_LastZ || isDirty)
        {
            if (isDirty) {
                baseLayer = layerId * zLayerScale;
                isDirty = false;
            }

            m_LastZ = nextZ;
            // Maps z to y depth: y = baseLayer - (z + offset.z - basePos.z) × zScale. With layerId
            // 1, z 10 and no offset, y = 1 - 10 × 0.1 = 0.
            vecY = baseLayer - (((basePos.z)) - (nextZ + offset.z)) * -zScale;

            m_Vec = position;
            m_Vec.y = vecY;
            if (applyToObject && m_Vec != position) {
                transform.position = m_Vec;
            }
        }
        // Runs after the first sort has been applied, so objects that need a single placement keep
        // it once the component is removed.
        if (isPlaying && staticRemoveOnStart) {
            Destroy(this);
        }
    }

    public float calcZ() {// For external use (if transform not applied)
        var nextZ = transform.position.z;
        return baseLayer - (((basePos.z)) - (nextZ + offset.z)) * -zScale;
    }

    public Vector3 caclForPosition(Vector3 posIn)
    {
        var nextZ = posIn.z;
        posIn.y = baseLayer - (((basePos.z)) - (nextZ + offset.z)) * -zScale;
        return posIn;
    }

    private void OnDrawGizmos()
    {
        var c = Color.red;
        var w = 1f;
        var halfW = w / 2;

        //top
        Gizmos.color = c;
        Gizmos.DrawLine(transform.position + new Vector3(-halfW, 0, offset.z), transform.position + new Vector3(halfW, 0, offset.z));//top
    }
}
