/*
 * Draws an edit-time preview of a tentacle as a two-point line from this object to the Tentacle's
 * end point. The line uses the Tentacle's start and end widths and this renderer's material. The
 * helper removes itself when play starts, and Update returns early while playing.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Tentacle))]
[AddComponentMenu("Hero/Tentacle edit helper")]
[ExecuteInEditMode]
public class Tentacle_editHelper : MonoBehaviour
{
	public Tentacle_editHelper ()
	{
	}

	public virtual void Start ()
	{
		if(Application.isPlaying)
			Destroy(this);
	}

	public virtual void Update ()
	{
		if(Application.isPlaying) return;

		var ts = GetComponent(typeof(Tentacle)) as Tentacle;
		var lr = GetComponent(typeof(LineRenderer)) as LineRenderer;	
		lr.sharedMaterial = renderer.sharedMaterial;
		lr.useWorldSpace = true;
		lr.SetVertexCount(2);
		lr.SetPosition(0, transform.position);
		lr.SetPosition(1, ts.endPoint.position);
		lr.SetWidth(ts.startWidth, ts.endWidth);
	}
}
