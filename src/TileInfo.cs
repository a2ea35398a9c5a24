/*
 * Holds one tile's data as a ValueObject: its scene objects, prefab, building and feature names,
 * column, row, id and flags.
 */
using UnityEngine;
using pumpkin.core.net;

public class TileInfo : ValueObject
{
    public GameObject go,featureGO,tileMarker;
    public string prefabStr;
    public int tileColumn, tileRow, tileId, cnt;
    public string strBuilding;
    public bool congaInfested;
    public string featureName;
    public bool hasBuilding;
    public bool hasGroundDecoration;
}
