/*
 * Wobbles each mesh vertex in x and y on a small circle around its original position while the
 * renderer is visible. The sine and cosine tables are shared by all instances and built by the
 * first one to start. Each vertex gets a random speed multiplier between 0.75 and 3.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Vertex anim")]
public class Vertex_anim : MonoBehaviour
{
	[DoNotSerialize]
	public float animSpeed;
	[DoNotSerialize]
	public float animAmplitude;
	Mesh mesh;
	Vector3[] defVertices;
	int numVertices;
	float[] timeMultipliers;
	[NonSerialized]
	public static bool goniomLUTsetup;
	[NonSerialized]
	public static float[] sinLUT;
	[NonSerialized]
	public static float[] cosLUT;
	[NonSerialized]
	public static float goniomPrecision = 1.0f;
	[NonSerialized]
	public static float goniomInvPrecision = 1/goniomPrecision;
	/// <summary>
	/// With a precision of 1 degree, each table holds 360 entries.
	/// </summary>
	[NonSerialized]
	public static int goniomPeriod = (int)(360f*goniomInvPrecision);

	public Vertex_anim ()
	{
		animSpeed = 1;
		animAmplitude = 0.03f;
	}

	public virtual void Start ()
	{
		if(!goniomLUTsetup) SetupGoniomLUT();
		mesh = (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
		defVertices = mesh.vertices;
		numVertices = defVertices.Length;
		timeMultipliers = new float[numVertices];
		for(var i = 0; i < numVertices; i++) timeMultipliers[i] = UnityEngine.Random.Range(0.75f, 3f);
		// Runs one Update at once, so a visible mesh is offset from the first frame.
		Update();
	}

	public virtual void SetupGoniomLUT ()
	{
		sinLUT = new float[goniomPeriod];
		cosLUT = new float[goniomPeriod];
		for(var x = 0; x < goniomPeriod; x++)
		{
			sinLUT[x] = Mathf.Sin(x*Mathf.PI/180*goniomPrecision);
			cosLUT[x] = Mathf.Cos(x*Mathf.PI/180*goniomPrecision);
		}
		goniomLUTsetup = true;
	}

	public virtual void Update ()
	{
		int time;

		if(renderer.isVisible)
		{
			var vertices = mesh.vertices;
			for(var i = 0; i < numVertices; i++)
			{
				// The angle in degrees is reduced to a table index. At 2 seconds, with speed 1 and
				// multiplier 1.5, the angle is 171.9 degrees, which truncates to entry 171.
				time = (int)(Time.time*animSpeed*timeMultipliers[i]*180/Mathf.PI * goniomInvPrecision%goniomPeriod);
				vertices[i].x = defVertices[i].x + sinLUT[time] * animAmplitude;
				vertices[i].y = defVertices[i].y + cosLUT[time] * animAmplitude;
			}
			mesh.vertices = vertices;
		}
	}
}
