/*
 * Data holder for a pawn's prefab name, health values and flags.
 */
using UnityEngine;
 


public class PawnBehaviour : MonoBehaviour
{

	public bool isUserPlaced = false;

	public string prefabName;
    
	public float health = 100;
   
	public float maxHealth = 100;

	public bool likesBrains = false;
 
}
