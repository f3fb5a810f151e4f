/*
 * Draws one custom line through the assigned segment transforms, refreshing the mesh every frame;
 * positions are passed as local coordinates with world space turned off.
 */
using System;
using UnityEngine;

	
[Serializable]
[RequireComponent(typeof(CustomLineRenderer))]
public class SnakeRenderer : MonoBehaviour
{
	[DoNotSerialize]
	public Transform[] segments;
	[DoNotSerialize]
	public float[] widths = new float[] { 1, 0 };
	
	CustomLineRenderer lineRenderer;
	
	public virtual void Start ()
	{
		lineRenderer = (CustomLineRenderer) GetComponent(typeof(CustomLineRenderer));
		lineRenderer.SetVertexCount(segments.Length);
		lineRenderer.SetWidth(widths);
		lineRenderer.useWorldSpace = false;
		// Filling the vertices here gives the mesh geometry before the first frame.
		Update();
		lineRenderer.UpdateMesh();
	}

	public virtual void Update ()
	{
		for (int i = 0; i < segments.Length; ++i)
			lineRenderer.SetPosition(i, segments[i].localPosition);
		lineRenderer.UpdateMesh();
	}
}
