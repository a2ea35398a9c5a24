/*
 * Plain data record of one hit: amounts, target health, causing objects, normal, position.
 */
using UnityEngine;

public class DamageInfo
{
    public float amount;
    public float damageAmount;
    public float targetHealth;
    public GameObject causeObject = null;
    public GameObject causeOwnerObject = null;
    public Vector3 hitNormal = Vector3.zero;
    public Vector3 position = Vector3.zero;

}
