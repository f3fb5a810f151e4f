/*
 * Makes a mesh's texture shimmer by moving each UV around a small circle about its original value
 * every frame. Init stores the original UVs and gives each one a random speed and a direction
 * sign. The sign alternates like a checkerboard when uvsToChange has one entry per UV, and is
 * random otherwise. Update runs only while the renderer is visible and can clamp to the original
 * UV bounds. InspectorValuesChanged resets UVs that were switched off.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/UV anim")]
public class UV_anim : MonoBehaviour
{
	[DoNotSerialize]
	public float animSpeed;
	[DoNotSerialize]
	public float animAmplitude;
	[DoNotSerialize]
	public int numPolysHorizontal;
	[DoNotSerialize]
	public int numPolysVertical;
	[DoNotSerialize]
	[HideInInspector]
	public bool[] uvsToChange;
	bool uvsToChangeSet;
	[DoNotSerialize]
	public bool ForcedBoundsCheck;
	float minUvX;
	float maxUvX;
	float minUvY;
	float maxUvY;
	Mesh mesh;
	Vector2[] defUvs;
	int numUvs;
	float[] timeMultipliers;
	bool initiated;

	public UV_anim ()
	{
		animSpeed = 1;
		animAmplitude = 0.004f;
		// Init treats this mask as set only when its length equals the mesh's UV count.
		uvsToChange = new bool[(numPolysHorizontal+1)*(numPolysVertical+1)];
		maxUvX = 1;
		maxUvY = 1;
	}

	public virtual void Start ()
	{
		var mf = GetComponent(typeof(MeshFilter)) as MeshFilter;
		// Without a mesh the component is disabled, so Update does not run before the destroy.
		if(mf == null) { enabled = false; Destroy(this); }
		else
		{
			mesh = mf.mesh;
			Init();
			// Starts disabled when not visible; OnBecameVisible turns Update back on.
			if(!renderer.isVisible) OnBecameInvisible();
		}
	}

	public virtual void Init ()
	{
		defUvs = mesh.uv;
		numUvs = defUvs.Length;
		timeMultipliers = new float[numUvs];
		uvsToChangeSet = uvsToChange.Length == numUvs;
		for(var i = 0; i < numUvs; i++)
		{
			// Each UV gets its own speed, 0.75 to 3 times animSpeed, so neighbouring points drift
			// out of step.
			timeMultipliers[i] = UnityEngine.Random.Range(0.75f, 3f);
			if(uvsToChangeSet)
				timeMultipliers[i] *= ((i/(numPolysHorizontal+1) + i%(numPolysHorizontal+1))%2) != 0 ? -1 : 1;
			else
				timeMultipliers[i] *= UnityEngine.Random.Range(0, 10000) <= 5000 ? -1 : 1;
		}
		if(ForcedBoundsCheck)
		{
			// The clamp bounds are the extremes of the unanimated UVs, taken once here.
			var l_uvs = mesh.uv;
			minUvX = l_uvs[0].x;
			maxUvX = l_uvs[0].x;
			minUvY = l_uvs[0].y;
			maxUvY = l_uvs[0].y;
			foreach(var l_uv in l_uvs)
			{
				minUvX = Mathf.Min(minUvX, l_uv.x);
				maxUvX = Mathf.Max(maxUvX, l_uv.x);
				minUvY = Mathf.Min(minUvY, l_uv.y);
				maxUvY = Mathf.Max(maxUvY, l_uv.y);
			}
		}
		initiated = true;
	}

	public virtual void OnBecameInvisible ()
	{
		enabled = false;
	}

	public virtual void OnBecameVisible ()
	{
		enabled = true;
	}

	public virtual void Update ()
	{
		int i;
		float time;

		var uvs = mesh.uv;
		numUvs = uvs.Length;
		time = 0;
		if(ForcedBoundsCheck)
		{
			for(i = 0; i < numUvs; i++)
			{
				if(uvsToChangeSet && !uvsToChange[i]) continue;
				// time is an angle in degrees: elapsed seconds times speed and multiplier,
				// converted from radians.
				if(timeMultipliers[i] >= 0)
					time = Time.time * animSpeed * timeMultipliers[i] * 180/Mathf.PI;
				else time = (360-Mathf.Abs((-Time.time * animSpeed * timeMultipliers[i] * 180/Mathf.PI)%360));
				uvs[i].x = Mathf.Clamp(defUvs[i].x + MyMath.SinDeg(time) * animAmplitude, minUvX, maxUvX);
				uvs[i].y = Mathf.Clamp(defUvs[i].y + MyMath.CosDeg(time) * animAmplitude, minUvY, maxUvY);
			}
		}
		else
		{
			for(i = 0; i < numUvs; i++)
			{
				if(uvsToChangeSet && !uvsToChange[i]) continue;
				if(timeMultipliers[i] >= 0)
					time = Time.time * animSpeed * timeMultipliers[i] * 180/Mathf.PI;
				else time = (360-Mathf.Abs((-Time.time * animSpeed * timeMultipliers[i] * 180/Mathf.PI)%360));
				uvs[i].x = defUvs[i].x + MyMath.SinDeg(time) * animAmplitude;
				uvs[i].y = defUvs[i].y + MyMath.CosDeg(time) * animAmplitude;
			}
		}
		// mesh.uv returns a copy, so the edited array has to be assigned back to take effect.
		mesh.uv = uvs;
	}

	public virtual void InspectorValuesChanged ()
	{
		if(!Application.isPlaying) return;
		// Restores switched-off UVs to their stored values; nothing changes unless the mask length
		// matches the UV count.
		if(mesh == null) mesh = (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
		var uvs = mesh.uv;
		numUvs = uvs.Length;
		uvsToChangeSet = uvsToChange.Length == numUvs;
		if(!uvsToChangeSet) return;
		for(var i = 0; i < numUvs; i++)
		if(!uvsToChange[i])
		{
			uvs[i].x = defUvs[i].x;
			uvs[i].y = defUvs[i].y;
		}
		mesh.uv = uvs;
	}
}
