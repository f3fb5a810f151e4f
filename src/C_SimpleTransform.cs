/*
 * Plain serializable position, Euler rotation and scale, used both as door poses and as relative
 * pose changes.
 */
using System;
using UnityEngine;
[Serializable]
public class C_SimpleTransform : object
{
	[DoNotSerialize]
	public Vector3 position = new Vector3(-2, 0, 0);
	[DoNotSerialize]
	public Vector3 rotation = new Vector3(0, -15, 0);
	[DoNotSerialize]
	public Vector3 scale = new Vector3(0.5f, 1, 1);
}
