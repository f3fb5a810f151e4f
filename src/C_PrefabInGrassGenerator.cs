/*
 * Describes one weighted prefab entry; a disabled entry reports a weight of zero instead of its
 * prefabWeight.
 */
using System;
using UnityEngine;

[Serializable]
public class C_PrefabInGrassGenerator
{
	public GameObject prefab;

	public bool enabled = true;

	public int prefabWeight = 1;

	public float scaleFreedom = 0.5f;

	public virtual int GetPrefabWeight()
	{
		return (!enabled) ? 0 : prefabWeight;
	}
}
