/*
 * Drives a custom line renderer from a set of transforms, copying their local positions into its
 * vertices every frame and rebuilding the mesh. SetPositions must be called before Update can draw
 * anything. RecalculateUVs maps the texture rectangle of another renderer along the points.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
[RequireComponent(typeof(CustomLineRenderer))]
public class Barrier_tornPart : MonoBehaviour {
	private Transform[] positions;
	private CustomLineRenderer customLineRenderer;
	private int numPoints;
	
    public virtual void Start()
    {
		customLineRenderer = (CustomLineRenderer)GetComponent(typeof(CustomLineRenderer));
		customLineRenderer.useWorldSpace = false;
	}
	
	public virtual void Update()
	{
		int i;
		for(i=0; i<numPoints; i++)
		{
			customLineRenderer.SetPosition(i, positions[i].localPosition);
		}
		customLineRenderer.UpdateMesh();
	}
	
	public virtual void SetPositions(Transform[] p_)
	{
		// Start may not have run yet on a freshly added component, so the renderer reference is
		// fetched here.
		if(customLineRenderer == null) Start();
		positions = p_;
		numPoints = (positions.Length);
		customLineRenderer.SetVertexCount(numPoints);
	}
	
	public virtual void SetWidth(float[] w)
	{
		customLineRenderer.SetWidth(w);
	}
	
	/// <summary>
	/// Point i uses fraction 1 - i/numPointsF between the lower and upper corners; with numPointsF
	/// 4, point 0 sits on the upper edge and point 2 halfway. Odd slots take the left side, even
	/// slots the right.
	/// </summary>
	public virtual void RecalculateUVs(float numPointsF, CustomLineRenderer origCustomLineRenderer)
	{
		Vector2[] newUVs = new Vector2[numPoints*2];
		int i;
		for(i=0; i<numPoints; i++)
		{
		    newUVs[i*2+1] = Vector2.Lerp(
		                                 origCustomLineRenderer.uvCoords.GetLD(renderer.sharedMaterial.mainTexture), 
		                                 origCustomLineRenderer.uvCoords.GetLU(renderer.sharedMaterial.mainTexture), 
		                                 1-i/numPointsF);
		    newUVs[i*2] = Vector2.Lerp(
		                               origCustomLineRenderer.uvCoords.GetRD(renderer.sharedMaterial.mainTexture), 
		                               origCustomLineRenderer.uvCoords.GetRU(renderer.sharedMaterial.mainTexture),
		                               1-i/numPointsF);
		}
		customLineRenderer.GetMesh().uv = newUVs;
	}
}
