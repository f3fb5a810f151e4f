// Stand-in for the Unity engine: its value types and math (Vector2/3, Quaternion, Color, Rect,
// Ray, Bounds, Mathf, Random), computed for real.
using System;

namespace UnityEngine {

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero { get { return new Vector2(0, 0); } }
	public static Vector2 up { get { return new Vector2(0, 1); } }
	public float sqrMagnitude { get { return x * x + y * y; } }
	public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }
	public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
	public static float SqrMagnitude(Vector2 a) { return a.sqrMagnitude; }
	public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
	public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
	public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
	public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
	public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
	public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
	public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
	public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
	public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
	public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
	public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public Vector3(float x, float y) { this.x = x; this.y = y; this.z = 0; }
	public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
	public static Vector3 one { get { return new Vector3(1, 1, 1); } }
	public static Vector3 up { get { return new Vector3(0, 1, 0); } }
	public static Vector3 down { get { return new Vector3(0, -1, 0); } }
	public static Vector3 right { get { return new Vector3(1, 0, 0); } }
	public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
	public float this[int i] {
		// Any index other than 0 or 1 reads z, and the setter writes z for it; Unity throws
		// IndexOutOfRangeException for an index outside 0 to 2.
		get { return i == 0 ? x : i == 1 ? y : z; }
		set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
	}
	public float sqrMagnitude { get { return x * x + y * y + z * z; } }
	public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }
	public Vector3 normalized { get { return Normalize(this); } }
	public void Normalize() { this = Normalize(this); }
	public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
	public static float Magnitude(Vector3 v) { return v.magnitude; }
	public static float SqrMagnitude(Vector3 v) { return v.sqrMagnitude; }
	public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
	public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
	public static Vector3 Cross(Vector3 a, Vector3 b) {
		return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	}
	public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
	public static float Angle(Vector3 a, Vector3 b) {
		float d = Mathf.Sqrt(a.sqrMagnitude * b.sqrMagnitude);
		return d < 1e-15f ? 0 : Mathf.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg;
	}
	public static Vector3 ClampMagnitude(Vector3 v, float max) { return v.sqrMagnitude > max * max ? v.normalized * max : v; }
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
	public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
	public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }
	public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
	public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
	public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
	public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
	public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
	public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
	public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
}

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
	static Quaternion Axis(Vector3 axis, float deg) {
		float h = deg * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(h);
		return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
	}
	public static Quaternion AngleAxis(float deg, Vector3 axis) { return Axis(axis.normalized, deg); }
	// Unity's order: z, then x, then y.
	public static Quaternion Euler(float x, float y, float z) {
		return Axis(Vector3.up, y) * Axis(Vector3.right, x) * Axis(Vector3.forward, z);
	}
	public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }
	public Vector3 eulerAngles {
		get {
			float sx = Mathf.Clamp(2 * (w * x - y * z), -1, 1);
			float ex = Mathf.Asin(sx), ey, ez;
			if (Mathf.Abs(sx) < 0.9999f) {
				ey = Mathf.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				ez = Mathf.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
			} else {
				ey = Mathf.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
				ez = 0;
			}
			return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
		}
		set { this = Euler(value); }
	}
	static float Wrap(float a) { a %= 360; return a < 0 ? a + 360 : a; }
	public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
	public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
	public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
		Vector3 f = from.normalized, t = to.normalized;
		float d = Vector3.Dot(f, t);
		if (d < -0.999999f) {
			Vector3 axis = Vector3.Cross(Vector3.right, f);
			if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(Vector3.up, f);
			return Axis(axis.normalized, 180);
		}
		Vector3 c = Vector3.Cross(f, t);
		return Normalize(new Quaternion(c.x, c.y, c.z, 1 + d));
	}
	static Quaternion Normalize(Quaternion q) {
		float m = Mathf.Sqrt(Dot(q, q));
		return m < 1e-8f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
	}
	public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
		t = Mathf.Clamp01(t);
		float d = Dot(a, b);
		if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
		float wa, wb;
		if (d > 0.9995f) { wa = 1 - t; wb = t; } else {
			float th = Mathf.Acos(d), s = Mathf.Sin(th);
			wa = Mathf.Sin((1 - t) * th) / s; wb = Mathf.Sin(t * th) / s;
		}
		return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
	}
	public static Quaternion operator *(Quaternion a, Quaternion b) {
		return new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		Vector3 u = new Vector3(q.x, q.y, q.z);
		Vector3 t = 2 * Vector3.Cross(u, v);
		return v + q.w * t + Vector3.Cross(u, t);
	}
	/// <summary>
	/// The dot product is taken as an absolute value, so q and -q compare equal here; Unity's
	/// operator uses the signed dot product and calls them unequal.
	/// </summary>
	public static bool operator ==(Quaternion a, Quaternion b) { return Mathf.Abs(Dot(a, b)) > 0.999999f; }
	public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
	public override bool Equals(object o) { return o is Quaternion && this == (Quaternion)o; }
	public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode() ^ w.GetHashCode(); }
	/// <summary>
	/// This prints Euler angles in degrees, while Unity's Quaternion.ToString prints the four
	/// components x, y, z and w.
	/// </summary>
	public override string ToString() { return eulerAngles.ToString(); }
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) : this(r, g, b, 1) { }
	public static Color black { get { return new Color(0, 0, 0, 1); } }
	public static Color white { get { return new Color(1, 1, 1, 1); } }
	public static Color red { get { return new Color(1, 0, 0, 1); } }
	public static bool operator ==(Color x, Color y) {
		// Colors are equal here when the summed absolute channel differences are under 1e-5; Unity
		// compares them as four-component vectors by squared distance, which is a different
		// tolerance.
		return Mathf.Abs(x.r - y.r) + Mathf.Abs(x.g - y.g) + Mathf.Abs(x.b - y.b) + Mathf.Abs(x.a - y.a) < 1e-5f;
	}
	public static bool operator !=(Color x, Color y) { return !(x == y); }
	public override bool Equals(object o) { return o is Color && this == (Color)o; }
	public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
	/// <summary>
	/// Channels print with two decimals here, where Unity prints three.
	/// </summary>
	public override string ToString() { return string.Format("RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a); }
}

public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	/// <summary>
	/// Min and max are taken across x and x + width, so a rect with negative width or height still
	/// contains points; in Unity, xMin is x itself and Contains rejects such an inverted rect
	/// unless told to allow it.
	/// </summary>
	public float xMin { get { return Mathf.Min(x, x + width); } }
	public float xMax { get { return Mathf.Max(x, x + width); } }
	public float yMin { get { return Mathf.Min(y, y + height); } }
	public float yMax { get { return Mathf.Max(y, y + height); } }
	public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
	/// <summary>
	/// This format differs from Unity's, which labels each value, as in (x:0.00, y:0.00,
	/// width:1.00, height:1.00).
	/// </summary>
	public override string ToString() { return string.Format("({0:F0}, {1:F0}, {2:F0}x{3:F0})", x, y, width, height); }
}

public struct Ray {
	public Vector3 origin, direction;
	public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	public Vector3 GetPoint(float d) { return origin + direction * d; }
}

public struct Bounds {
	public Vector3 center, extents;
	public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
	public Vector3 min { get { return center - extents; } }
	public Vector3 max { get { return center + extents; } }
	public bool Intersects(Bounds o) {
		return min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
	}
	public void Encapsulate(Vector3 p) {
		Vector3 lo = Vector3.Min(min, p), hi = Vector3.Max(max, p);
		center = (lo + hi) * 0.5f; extents = (hi - lo) * 0.5f;
	}
}

public static class Mathf {
	public const float PI = (float)Math.PI;
	public const float Deg2Rad = PI / 180f;
	public const float Rad2Deg = 1f / Deg2Rad;
	public const float Infinity = float.PositiveInfinity;
	public const float NegativeInfinity = float.NegativeInfinity;
	public static float Abs(float f) { return Math.Abs(f); }
	public static int Abs(int f) { return Math.Abs(f); }
	public static float Sin(float f) { return (float)Math.Sin(f); }
	public static float Cos(float f) { return (float)Math.Cos(f); }
	public static float Asin(float f) { return (float)Math.Asin(f); }
	public static float Acos(float f) { return (float)Math.Acos(f); }
	public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
	public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
	public static float Floor(float f) { return (float)Math.Floor(f); }
	public static int FloorToInt(float f) { return (int)Math.Floor(f); }
	public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
	public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
	public static float Min(float a, float b) { return a < b ? a : b; }
	public static int Min(int a, int b) { return a < b ? a : b; }
	public static float Max(float a, float b) { return a > b ? a : b; }
	public static int Max(int a, int b) { return a > b ? a : b; }
	public static float Clamp(float v, float lo, float hi) { return v < lo ? lo : v > hi ? hi : v; }
	public static int Clamp(int v, int lo, int hi) { return v < lo ? lo : v > hi ? hi : v; }
	public static float Clamp01(float v) { return Clamp(v, 0, 1); }
	public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	public static float SmoothStep(float from, float to, float t) {
		t = Clamp01(t); t = -2f * t * t * t + 3f * t * t;
		return to * t + from * (1f - t);
	}
}

public static class Random {
	/// <summary>
	/// Numbers come from System.Random, so a given seed gives a different sequence than Unity gives
	/// for that seed.
	/// </summary>
	internal static System.Random rng = new System.Random(1);
	public static int seed { set { rng = new System.Random(value); } }
	/// <summary>
	/// NextDouble never returns 1, so value lies in [0, 1) and the float Range never reaches max;
	/// Unity's value and float Range include both ends.
	/// </summary>
	public static float value { get { return (float)rng.NextDouble(); } }
	public static float Range(float min, float max) { return min + (max - min) * value; }
	public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	public static Vector2 insideUnitCircle {
		get { float a = value * 2 * Mathf.PI, r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
	}
}
}
