using System;
using UnityEngine;

/// <summary>
/// Draws a line as a mesh strip: two vertices a point, set apart across the line by the width
/// there, with UVs from uvCoords running from the first point (top) to the last (bottom), set
/// when the point count changes, so UVs a caller sets stay while it does not. Widths
/// are spread evenly from the first point to the last. Points given in world space are turned into
/// this object's space; SetPosition_Prepare works out that turn once, so the
/// SetPosition_WithoutGoniometry calls after it need no sine or cosine per point.
/// </summary>
[Serializable]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("Hero/Custom line renderer")]
public class CustomLineRenderer : MonoBehaviour {
	[DoNotSerialize] public bool useWorldSpace = true;
	[DoNotSerialize] public C_UVCoords uvCoords = new C_UVCoords();

	private Vector3[] positions = new Vector3[0];
	private float[] widths = new float[] { 1, 1 };
	private bool zPosSet;
	private float zPos;
	private Mesh mesh;
	private bool changed;
	private Vector3 preparedOrigin;
	private float preparedCos = 1, preparedSin, preparedScaleX = 1, preparedScaleY = 1;

	public virtual void SetVertexCount(int count) {
		Array.Resize(ref positions, count);
		changed = true;
	}

	public virtual void SetPosition(int index, Vector3 position) {
		positions[index] = useWorldSpace ? transform.InverseTransformPoint(position) : position;
		changed = true;
	}

	public virtual void SetPosition_Prepare() {
		preparedOrigin = transform.position;
		float angle = -transform.eulerAngles.z * Mathf.Deg2Rad;
		preparedCos = Mathf.Cos(angle);
		preparedSin = Mathf.Sin(angle);
		Vector3 scale = transform.lossyScale;
		preparedScaleX = scale.x != 0 ? 1 / scale.x : 1;
		preparedScaleY = scale.y != 0 ? 1 / scale.y : 1;
	}

	public virtual void SetPosition_WithoutGoniometry(int index, Vector3 position) {
		changed = true;
		if (!useWorldSpace) {
			positions[index] = position;
			return;
		}
		Vector3 d = position - preparedOrigin;
		positions[index] = new Vector3((d.x * preparedCos - d.y * preparedSin) * preparedScaleX,
			(d.x * preparedSin + d.y * preparedCos) * preparedScaleY, d.z);
	}

	public virtual void SetWidth(float startWidth, float endWidth) {
		SetWidth(new float[] { startWidth, endWidth });
	}

	public virtual void SetWidth(float[] newWidths) {
		widths = (float[])newWidths.Clone();
		changed = true;
	}

	public virtual void SetZPos(float z) {
		zPos = z;
		zPosSet = true;
		changed = true;
	}

	/// <summary>
	/// Points set during the frame are drawn at its end, whether or not UpdateMesh was called.
	/// </summary>
	public virtual void LateUpdate() {
		if (changed)
			UpdateMesh();
	}

	public virtual Mesh GetMesh() {
		if (mesh == null)
			mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
		return mesh;
	}

	/// <summary>
	/// The width at point <paramref name="index"/>, between the neighbouring width keys.
	/// </summary>
	public virtual float WidthAt(int index) {
		if (widths.Length == 0) return 0;
		if (widths.Length == 1 || positions.Length < 2) return widths[0];
		float x = index / (positions.Length - 1f) * (widths.Length - 1);
		return Mathf.Lerp(widths[Mathf.FloorToInt(x)], widths[Mathf.CeilToInt(x)], x - Mathf.Floor(x));
	}

	public virtual void UpdateMesh() {
		changed = false;
		int n = positions.Length;
		Mesh m = GetMesh();
		Vector3[] vertices = new Vector3[n * 2];
		Vector2[] uv = new Vector2[n * 2];
		int[] triangles = new int[Mathf.Max(n - 1, 0) * 6];
		Texture tex = renderer.sharedMaterial != null ? renderer.sharedMaterial.mainTexture : null;
		Vector2 lu = tex != null ? uvCoords.GetLU(tex) : uvCoords.GetLU();
		Vector2 ru = tex != null ? uvCoords.GetRU(tex) : uvCoords.GetRU();
		Vector2 ld = tex != null ? uvCoords.GetLD(tex) : uvCoords.GetLD();
		Vector2 rd = tex != null ? uvCoords.GetRD(tex) : uvCoords.GetRD();
		for (int i = 0; i < n; i++) {
			Vector3 along = positions[Mathf.Min(i + 1, n - 1)] - positions[Mathf.Max(i - 1, 0)];
			Vector3 across = new Vector3(-along.y, along.x, 0).normalized * (WidthAt(i) / 2);
			Vector3 p = positions[i];
			if (zPosSet) p.z = zPos;
			vertices[i * 2] = p + across;
			vertices[i * 2 + 1] = p - across;
			float t = n > 1 ? 1 - i / (n - 1f) : 1;
			uv[i * 2] = Vector2.Lerp(rd, ru, t);
			uv[i * 2 + 1] = Vector2.Lerp(ld, lu, t);
		}
		for (int i = 0; i < n - 1; i++) {
			int v = i * 2, k = i * 6;
			triangles[k] = v; triangles[k + 1] = v + 1; triangles[k + 2] = v + 2;
			triangles[k + 3] = v + 1; triangles[k + 4] = v + 3; triangles[k + 5] = v + 2;
		}
		m.vertices = vertices;
		if (m.uv.Length != uv.Length) m.uv = uv;
		m.triangles = triangles;
		m.RecalculateBounds();
	}
}
