/*
 * Holds a knockback prefab with its radius and strength settings.
 */
using UnityEngine;

[System.Serializable]
public class C_Knockback {
	[DoNotSerialize]
	public GameObject prefab;
	[DoNotSerialize]
	public float radius = 25;
	[DoNotSerialize]
	public float strength = 40;
}
