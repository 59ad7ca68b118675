/*
 * Plain value type holding one sampled terrain point's 2D position, height and added flag.
 */
using UnityEngine;

public struct TerrainPathCell
{
	public float heightAtCell;
	public Vector2 position;
	public bool isAdded;
}
