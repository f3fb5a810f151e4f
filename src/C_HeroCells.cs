/*
 * Serializable data giving one prefab per cell colour, each with its own array of positions for
 * that colour.
 */
using UnityEngine;

[System.Serializable]
public class C_HeroCells {
	public GameObject whiteCellPrefab;
	public GameObject blackCellPrefab;
	public GameObject redCellPrefab;
	public GameObject greenCellPrefab;
	public GameObject blueCellPrefab;

	public Vector3[] whiteCells;
	public Vector3[] blackCells;
	public Vector3[] redCells;
	public Vector3[] greenCells;
	public Vector3[] blueCells;
}
