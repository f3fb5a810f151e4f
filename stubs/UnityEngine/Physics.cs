// Stand-in for the Unity engine: plain physics. Rigidbodies integrate forces, velocity, drag,
// gravity and constraints each fixed step; sphere, box and capsule colliders are tested for
// overlap to send the trigger and collision messages; raycasts hit them. There is no collision
// response and no joint solver: joints hold their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

[Flags]
public enum RigidbodyConstraints {
	None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
	FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
	FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
}

public class Rigidbody : Component {
	public Vector3 velocity, angularVelocity, centerOfMass;
	public float mass = 1, drag, angularDrag = 0.05f;
	public bool useGravity = true, isKinematic, detectCollisions = true;
	public RigidbodyConstraints constraints;
	[NonSerialized] internal Vector3 force;
	public void AddForce(Vector3 f) { force += f; }

	internal void Integrate(float dt) {
		var cf = GetComponent<ConstantForce>();
		if (cf != null && cf.enabled) force += cf.force;
		if (isKinematic) { force = Vector3.zero; return; }
		velocity += (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
		velocity *= Mathf.Clamp01(1 - drag * dt);
		angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
		force = Vector3.zero;
		if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
		if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
		if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
		if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0;
		if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0;
		if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0;
		transform.position += velocity * dt;
		if (angularVelocity.sqrMagnitude > 0)
			transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
	}
}

public class ConstantForce : Behaviour { public Vector3 force; }

public abstract class Collider : Component {
	bool colliderEnabled = true;
	public bool enabled { get { return colliderEnabled; } set { colliderEnabled = value; } }
	public bool isTrigger;
	public Vector3 center;
	public Rigidbody attachedRigidbody {
		get {
			for (Transform t = transform; t != null; t = t.parent) {
				Rigidbody r = t.GetComponent<Rigidbody>();
				if (r != null) return r;
			}
			return null;
		}
	}
	// Every shape is a segment swept by a radius, or an oriented box.
	internal abstract void Shape(out Vector3 a, out Vector3 b, out float radius);
	internal virtual bool IsBox { get { return false; } }
	internal Vector3 Closest(Vector3 p) {
		Vector3 a, b; float r;
		Shape(out a, out b, out r);
		return Physics.ClosestOnSegment(a, b, p);
	}
}

public class SphereCollider : Collider {
	public float radius = 0.5f;
	internal override void Shape(out Vector3 a, out Vector3 b, out float r) {
		a = b = transform.TransformPoint(center);
		Vector3 s = transform.lossyScale;
		r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
	}
}

public class CapsuleCollider : Collider {
	public float radius = 0.5f, height = 2;
	public int direction = 1;
	internal override void Shape(out Vector3 a, out Vector3 b, out float r) {
		Vector3 s = transform.lossyScale, axis = Vector3.zero;
		axis[direction] = 1;
		float along = Mathf.Abs(s[direction]), across = 0;
		for (int i = 0; i < 3; ++i) if (i != direction) across = Mathf.Max(across, Mathf.Abs(s[i]));
		r = radius * across;
		float half = Mathf.Max(0, height * along * 0.5f - r);
		Vector3 c = transform.TransformPoint(center), d = transform.rotation * axis * half;
		a = c - d; b = c + d;
	}
}

public class BoxCollider : Collider {
	public Vector3 size = Vector3.one;
	internal override bool IsBox { get { return true; } }
	internal override void Shape(out Vector3 a, out Vector3 b, out float r) {
		a = b = transform.TransformPoint(center);
		r = 0;
	}
	internal Vector3 Half { get { return Vector3.Scale(size, transform.lossyScale) * 0.5f; } }
	internal Vector3 ToLocal(Vector3 p) {
		return Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center));
	}
	internal Vector3 ClampToBox(Vector3 p) {
		Vector3 l = ToLocal(p), h = Half;
		for (int i = 0; i < 3; ++i) l[i] = Mathf.Clamp(l[i], -Mathf.Abs(h[i]), Mathf.Abs(h[i]));
		return transform.TransformPoint(center) + transform.rotation * l;
	}
	internal Bounds WorldBounds {
		get {
			Vector3 h = Half, c = transform.TransformPoint(center);
			var bounds = new Bounds(c, Vector3.zero);
			for (int i = 0; i < 8; ++i)
				bounds.Encapsulate(c + transform.rotation * new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
			return bounds;
		}
	}
}

public struct ContactPoint {
	public Vector3 point, normal;
}

public class Collision {
	public Collider collider;
	public Rigidbody rigidbody;
	public Vector3 relativeVelocity;
	public ContactPoint[] contacts;
	public GameObject gameObject { get { return collider.gameObject; } }
	public Transform transform { get { return collider.transform; } }
}

public struct RaycastHit {
	public Collider collider;
	public Vector3 point, normal;
	public float distance;
	public Transform transform { get { return collider != null ? collider.transform : null; } }
	public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
}

public struct SoftJointLimit { public float limit, spring, damper; }

public class Joint : Component {
	public Rigidbody connectedBody;
	public Vector3 anchor, axis = Vector3.right;
	public float breakForce = Mathf.Infinity;
}
public class FixedJoint : Joint { }
public class SpringJoint : Joint { public float spring = 10, damper = 0.2f, minDistance, maxDistance; }
public class CharacterJoint : Joint {
	public Vector3 swingAxis = Vector3.up;
	public SoftJointLimit lowTwistLimit, highTwistLimit, swing1Limit, swing2Limit;
}

public static class Physics {
	public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	public const int DefaultRaycastLayers = ~(1 << 2);
	static readonly HashSet<Tuple<Collider, Collider>> ignored = new HashSet<Tuple<Collider, Collider>>();
	static Dictionary<Tuple<Collider, Collider>, bool> touching = new Dictionary<Tuple<Collider, Collider>, bool>();

	internal static void Reset() { ignored.Clear(); touching.Clear(); }

	public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
	public static void IgnoreCollision(Collider a, Collider b, bool ignore) {
		if (ignore) { ignored.Add(Tuple.Create(a, b)); ignored.Add(Tuple.Create(b, a)); }
		else { ignored.Remove(Tuple.Create(a, b)); ignored.Remove(Tuple.Create(b, a)); }
	}

	static List<Collider> LiveColliders() {
		return Engine.SceneObjects().Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
	}

	internal static void Step(float dt) {
		foreach (Rigidbody r in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
			if (!r.destroyed) r.Integrate(dt);

		List<Collider> all = LiveColliders();
		var now = new Dictionary<Tuple<Collider, Collider>, bool>();
		for (int i = 0; i < all.Count; ++i)
			for (int j = i + 1; j < all.Count; ++j) {
				Collider a = all[i], b = all[j];
				Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
				if (ra == null && rb == null || ra == rb) continue;
				if (ra != null && !ra.detectCollisions || rb != null && !rb.detectCollisions) continue;
				if (ignored.Contains(Tuple.Create(a, b))) continue;
				bool trigger = a.isTrigger || b.isTrigger;
				if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
				Vector3 pa, pb;
				if (!Overlap(a, b, out pa, out pb)) continue;
				now[Tuple.Create(a, b)] = trigger;
			}
		var previous = touching;
		touching = now;
		foreach (KeyValuePair<Tuple<Collider, Collider>, bool> pair in now) {
			bool stay = previous.ContainsKey(pair.Key);
			Contact(pair.Key.Item1, pair.Key.Item2, pair.Value, stay ? "Stay" : "Enter");
		}
		foreach (KeyValuePair<Tuple<Collider, Collider>, bool> pair in previous)
			if (!now.ContainsKey(pair.Key) && !pair.Key.Item1.destroyed && !pair.Key.Item2.destroyed
				&& pair.Key.Item1.gameObject.activeInHierarchy && pair.Key.Item2.gameObject.activeInHierarchy)
				Contact(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
	}

	static void Contact(Collider a, Collider b, bool trigger, string phase) {
		if (trigger) {
			SendTo(a, "OnTrigger" + phase, b);
			SendTo(b, "OnTrigger" + phase, a);
			return;
		}
		Vector3 pa, pb;
		Overlap(a, b, out pa, out pb);
		SendTo(a, "OnCollision" + phase, Describe(a, b, pa, pb));
		SendTo(b, "OnCollision" + phase, Describe(b, a, pb, pa));
	}

	static Collision Describe(Collider self, Collider other, Vector3 pSelf, Vector3 pOther) {
		Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
		Vector3 vs = rs != null ? rs.velocity : Vector3.zero, vo = ro != null ? ro.velocity : Vector3.zero;
		return new Collision {
			collider = other, rigidbody = ro, relativeVelocity = vo - vs,
			contacts = new[] { new ContactPoint { point = (pSelf + pOther) * 0.5f, normal = (pSelf - pOther).normalized } }
		};
	}

	static void SendTo(Collider c, string message, object arg) {
		if (c.destroyed) return;
		Engine.Send(c.gameObject, message, arg);
		Rigidbody r = c.attachedRigidbody;
		if (r != null && r.gameObject != c.gameObject && !r.destroyed) Engine.Send(r.gameObject, message, arg);
	}

	internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p) {
		Vector3 ab = b - a;
		float l = ab.sqrMagnitude;
		return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
	}

	static void ClosestSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2) {
		Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
		float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, r), s, t;
		if (a < 1e-12f && e < 1e-12f) { c1 = p1; c2 = p2; return; }
		if (a < 1e-12f) { s = 0; t = Mathf.Clamp01(f / e); }
		else {
			float c = Vector3.Dot(d1, r);
			if (e < 1e-12f) { t = 0; s = Mathf.Clamp01(-c / a); }
			else {
				float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
				s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0;
				t = (b * s + f) / e;
				if (t < 0) { t = 0; s = Mathf.Clamp01(-c / a); }
				else if (t > 1) { t = 1; s = Mathf.Clamp01((b - c) / a); }
			}
		}
		c1 = p1 + d1 * s; c2 = p2 + d2 * t;
	}

	static bool Overlap(Collider x, Collider y, out Vector3 px, out Vector3 py) {
		if (x.IsBox && y.IsBox) {
			var bx = (BoxCollider)x; var by = (BoxCollider)y;
			px = by.ClampToBox(x.transform.position); py = bx.ClampToBox(y.transform.position);
			return bx.WorldBounds.Intersects(by.WorldBounds);
		}
		if (y.IsBox) { bool hit = Overlap(y, x, out py, out px); return hit; }
		Vector3 a2, b2; float r2;
		y.Shape(out a2, out b2, out r2);
		if (x.IsBox) {
			var box = (BoxCollider)x;
			Vector3 onSeg = ClosestOnSegment(a2, b2, box.transform.TransformPoint(box.center));
			for (int i = 0; i < 3; ++i) onSeg = ClosestOnSegment(a2, b2, box.ClampToBox(onSeg));
			px = box.ClampToBox(onSeg); py = onSeg;
			return (px - py).sqrMagnitude <= r2 * r2;
		}
		Vector3 a1, b1; float r1;
		x.Shape(out a1, out b1, out r1);
		ClosestSegments(a1, b1, a2, b2, out px, out py);
		return (px - py).sqrMagnitude <= (r1 + r2) * (r1 + r2);
	}

	static bool RayHit(Collider c, Ray ray, out float distance) {
		distance = 0;
		if (c.IsBox) {
			var box = (BoxCollider)c;
			Vector3 o = box.ToLocal(ray.origin), d = Quaternion.Inverse(box.transform.rotation) * ray.direction, h = box.Half;
			float tmin = 0, tmax = float.MaxValue;
			for (int i = 0; i < 3; ++i) {
				float hi = Mathf.Abs(h[i]);
				if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < -hi || o[i] > hi) return false; continue; }
				float t1 = (-hi - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2)); tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			distance = tmin;
			return tmin <= tmax;
		}
		Vector3 a, b; float r;
		c.Shape(out a, out b, out r);
		Vector3 onRay, onSeg;
		ClosestSegments(ray.origin, ray.origin + ray.direction * 1e5f, a, b, out onRay, out onSeg);
		float miss = (onRay - onSeg).sqrMagnitude;
		if (miss > r * r) return false;
		Vector3 toCenter = onSeg - ray.origin;
		float along = Vector3.Dot(toCenter, ray.direction), halfChord = Mathf.Sqrt(Mathf.Max(0, r * r - (toCenter.sqrMagnitude - along * along)));
		distance = Mathf.Max(0, along - halfChord);
		return along + halfChord >= 0;
	}

	public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers); }
	public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
	public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) {
		hit = new RaycastHit();
		float best = distance;
		bool found = false;
		foreach (Collider c in LiveColliders()) {
			if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
			float d;
			if (RayHit(c, ray, out d) && d <= best) {
				best = d; found = true;
				hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction };
			}
		}
		return found;
	}
	public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) {
		RaycastHit hit;
		return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
	}
	public static bool Raycast(Vector3 origin, Vector3 direction, float distance) {
		return Raycast(origin, direction, distance, DefaultRaycastLayers);
	}
}
}
