/*
 * In the editor, scales the waypoint to its distToMoveOn so its size shows the move-on radius; in
 * play mode it is disabled and Update returns early.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Waypoint))]
[AddComponentMenu("Hero/Waypoint edit helper")]
[ExecuteInEditMode]
public class Waypoint_editHelper : MonoBehaviour
{
	public Waypoint_editHelper ()
	{
	}

	public virtual void Start ()
	{
		if(Application.isPlaying)
			enabled = false;
	}

	public virtual void Update ()
	{
		if(Application.isPlaying) return;
		transform.localScale = Vector3.one * (GetComponent(typeof(Waypoint)) as Waypoint).distToMoveOn;
	}
}
