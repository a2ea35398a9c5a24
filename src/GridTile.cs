using UnityEngine;

[System.Serializable]
public class GridTile {
	public float x;
	public float z;
	public int width;
	public int height;
	
	//game object populating this tile in the scene
	//this is really so we can change the h value when switching levels
	//so things don't get buried
	public GameObject go; 
	
	//holds values for tile pathfinding
	public TileInfo tileInfo;
	
	/// <summary>
	/// Width and height are not set here and stay 0.
	/// </summary>
	public GridTile( float posX, float posZ, GameObject g, TileInfo t ){
		x = posX;
		z = posZ;
		go = g;
		tileInfo = t;
	}
}
