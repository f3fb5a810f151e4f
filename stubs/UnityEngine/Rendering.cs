// Stand-in for the Unity engine: cameras (orthographic conversions), renderers and their
// visibility against the main camera, materials, textures, meshes and particle systems. Nothing is
// drawn; these hold their values, and Renderer.isVisible follows the object's bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class Camera : Behaviour {
	public bool orthographic = true;
	public float orthographicSize = 5, nearClipPlane = 0.3f;
	public float aspect { get { return (float)Screen.width / Screen.height; } }
	public static Camera main {
		get {
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera")) {
				Camera c = go.GetComponent<Camera>();
				if (c != null && c.enabled) return c;
			}
			return null;
		}
	}
	public static Camera mainCamera { get { return main; } }

	public Vector3 ViewportToWorldPoint(Vector3 v) {
		// The orthographic flag is ignored, so the point is always placed as for an orthographic
		// camera. Unity projects through the field of view when the camera is perspective.
		float h = orthographicSize * 2, w = h * aspect;
		return transform.position + transform.right * (v.x - 0.5f) * w + transform.up * (v.y - 0.5f) * h + transform.forward * v.z;
	}
	public Vector3 ScreenToWorldPoint(Vector3 s) {
		return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
	}
	public Vector3 WorldToViewportPoint(Vector3 p) {
		Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
		float h = orthographicSize * 2, w = h * aspect;
		return new Vector3(l.x / w + 0.5f, l.y / h + 0.5f, l.z);
	}
	public Ray ScreenPointToRay(Vector3 s) {
		return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.forward);
	}
}

public class Material : Object {
	readonly Dictionary<string, object> properties = new Dictionary<string, object>();
	public Material() { properties["_Color"] = Color.white; properties["_MainTex"] = null; }
	public Material(Material source) { foreach (var p in source.properties) properties[p.Key] = p.Value; name = source.name; }
	/// <summary>A material whose shader has just these properties.</summary>
	public Material(params string[] shaderProperties) { foreach (string p in shaderProperties) properties[p] = null; }
	public bool HasProperty(string p) { return properties.ContainsKey(p); }
	public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
	public Color GetColor(string p) { object v; return properties.TryGetValue(p, out v) && v is Color ? (Color)v : Color.white; }
	public void SetColor(string p, Color c) { properties[p] = c; }
	public Texture mainTexture { get { object v; properties.TryGetValue("_MainTex", out v); return v as Texture; } set { properties["_MainTex"] = value; } }
	public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
	public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
	public Vector2 GetTextureScale(string p) { object v; return properties.TryGetValue(p + "_ST", out v) ? (Vector2)v : new Vector2(1, 1); }
	public Vector2 GetTextureOffset(string p) { object v; return properties.TryGetValue(p + "_Offset", out v) ? (Vector2)v : Vector2.zero; }
	public void SetTextureScale(string p, Vector2 s) { properties[p + "_ST"] = s; }
	public void SetTextureOffset(string p, Vector2 o) { properties[p + "_Offset"] = o; }
}

public class Texture : Object {
	public int width = 1, height = 1;
}
public class Texture2D : Texture {
	Color[] pixels;
	public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
	public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
	public void Apply() { }
}

/// <summary>Its arrays are handed out and taken in as copies, as Unity's are.</summary>
public class Mesh : Object {
	internal Vector3[] verts = new Vector3[0];
	Vector2[] uvs = new Vector2[0];
	public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
	public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
	/// <summary>
	/// Unlike vertices and uv, triangles is a plain public field, so callers share the array
	/// itself. Unity's triangles property hands out and takes in copies.
	/// </summary>
	public int[] triangles = new int[0];
	public Bounds bounds;
	public void RecalculateBounds() {
		bounds = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
		foreach (Vector3 v in verts) bounds.Encapsulate(v);
	}
}

public class MeshFilter : Component {
	public Mesh sharedMesh;
	[NonSerialized] bool instanced;
	public Mesh mesh {
		get {
			if (!instanced) { sharedMesh = sharedMesh == null ? new Mesh() : (Mesh)Object.Instantiate(sharedMesh); instanced = true; }
			return sharedMesh;
		}
		set { sharedMesh = value; instanced = true; }
	}
}

public class Renderer : Component {
	bool rendererEnabled = true;
	public Material sharedMaterial;
	[NonSerialized] bool instanced;
	[NonSerialized] bool visible;
	public bool enabled { get { return rendererEnabled; } set { rendererEnabled = value; } }
	public Material material {
		get {
			if (!instanced) { sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial); instanced = true; }
			return sharedMaterial;
		}
		set { sharedMaterial = value; instanced = false; }
	}
	public bool isVisible { get { return visible; } }

	/// <summary>The object's world bounds: its mesh, or a unit square, scaled and placed.</summary>
	public Bounds bounds {
		get {
			MeshFilter f = GetComponent<MeshFilter>();
			Mesh m = f != null ? f.sharedMesh : null;
			if (m == null || m.verts.Length == 0) return new Bounds(transform.position, transform.lossyScale);
			var b = new Bounds(transform.TransformPoint(m.verts[0]), Vector3.zero);
			foreach (Vector3 v in m.verts) b.Encapsulate(transform.TransformPoint(v));
			return b;
		}
	}

	internal static void UpdateVisibility() {
		Camera cam = Camera.main;
		foreach (GameObject go in Engine.SceneObjects())
			foreach (Renderer r in go.components.OfType<Renderer>().ToList()) {
				// Visibility here depends on the main camera alone, with a viewport overlap test
				// in x and y and no depth or occlusion. Unity counts a renderer visible when any
				// camera sees it.
				bool now = cam != null && r.enabled && go.activeInHierarchy && !r.destroyed && Sees(cam, r.bounds);
				if (now == r.visible) continue;
				r.visible = now;
				Engine.Send(go, now ? "OnBecameVisible" : "OnBecameInvisible");
			}
	}

	static bool Sees(Camera cam, Bounds b) {
		Vector3 lo = cam.WorldToViewportPoint(b.min), hi = cam.WorldToViewportPoint(b.max);
		return Mathf.Max(lo.x, hi.x) >= 0 && Mathf.Min(lo.x, hi.x) <= 1 && Mathf.Max(lo.y, hi.y) >= 0 && Mathf.Min(lo.y, hi.y) <= 1;
	}
}

public class MeshRenderer : Renderer { }

public class LineRenderer : Renderer {
	public bool useWorldSpace = true;
	public Vector3[] positions = new Vector3[0];
	public float startWidth = 1, endWidth = 1;
	public void SetVertexCount(int n) { Array.Resize(ref positions, n); }
	public void SetPosition(int i, Vector3 p) { positions[i] = p; }
	public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
}

public class ParticleSystem : Component {
	/// <summary>Particles live in the system's own space, as Unity's default local simulation.</summary>
	public struct Particle {
		public Vector3 position, velocity;
		public float lifetime, startLifetime, rotation, size;
		public Color color;
	}
	public float emissionRate = 10, startDelay, startLifetime = 5, startSpeed = 5, startSize = 1;
	public Color startColor = Color.white;
	public bool enableEmission = true;
	readonly List<Particle> particles = new List<Particle>();
	[NonSerialized] float emitted, age;
	public void Emit(int count) {
		for (int i = 0; i < count; ++i) {
			Vector3 dir = Random.insideUnitCircle.normalized;
			particles.Add(new Particle { position = Vector3.zero, velocity = dir * startSpeed, lifetime = startLifetime, startLifetime = startLifetime, size = startSize, color = startColor });
		}
	}
	public int GetParticles(Particle[] into) {
		if (into == null) return 0;
		int n = Math.Min(into.Length, particles.Count);
		particles.CopyTo(0, into, 0, n);
		return n;
	}
	public void SetParticles(Particle[] from, int count) {
		particles.Clear();
		for (int i = 0; i < count; ++i) if (from[i].lifetime > 0) particles.Add(from[i]);
	}
	internal void Advance(float dt) {
		for (int i = particles.Count - 1; i >= 0; --i) {
			Particle p = particles[i];
			p.lifetime -= dt; p.position += p.velocity * dt;
			if (p.lifetime <= 0) particles.RemoveAt(i); else particles[i] = p;
		}
		age += dt;
		if (!enableEmission || age < startDelay) return;
		emitted += emissionRate * dt;
		if (emitted >= 1) { Emit((int)emitted); emitted -= (int)emitted; }
	}
}
}
