using UnityEngine;

/// <summary>
/// A tile's place on the map grid. Every tile is the same size, so tile (x, y) starts at
/// x * tileSize.x, y * tileSize.y in map units.
/// </summary>
public class MapTileIndex
{
	/// <summary>
	/// One tile is six 1024 unit ground squares wide and eight tall.
	/// </summary>
	public static Vector2 tileSize = new Vector2(6 * 1024, 8 * 1024);

	public int tileX;
	public int tileY;

	public MapTileIndex()
	{
	}
}
