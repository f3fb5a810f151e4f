// Stand-in for the Unity engine: plain physics. Rigidbodies integrate forces, velocity, drag,
// gravity and constraints each fixed step; joints keep their two bodies at the distance they had
// when joined (a spring joint pulls back beyond its max distance) and break past their breakForce;
// sphere, box and capsule colliders are tested for overlap to send the trigger and collision
// messages, and overlapping solid bodies are pushed apart; raycasts hit them.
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
	/// <summary>
	/// Only Unity's default force mode is offered. The force is divided by mass at the next step,
	/// with no impulse, acceleration or velocity-change modes.
	/// </summary>
	public void AddForce(Vector3 f) { force += f; }

	internal void Integrate(float dt) {
		var cf = GetComponent<ConstantForce>();
		if (cf != null && cf.enabled) force += cf.force;
		if (isKinematic) { force = Vector3.zero; return; }
		velocity += (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
		velocity *= Mathf.Clamp01(1 - drag * dt);
		angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
		force = Vector3.zero;
		velocity = Physics.Free(this, velocity);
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
	/// <summary>
	/// anchor and axis are never read here: distances run between the two transforms' positions,
	/// where Unity measures from the anchor point on each body.
	/// </summary>
	public Vector3 anchor, axis = Vector3.right;
	public float breakForce = Mathf.Infinity;
	/// <summary>The body it was joined to and their distance then; the impulse it held this step.</summary>
	[NonSerialized] internal Rigidbody restBody;
	[NonSerialized] internal float restDistance, impulse;
}
/// <summary>
/// A fixed joint here only keeps its bodies' distance, as the other non-spring joints do, while
/// Unity's also locks their relative position and rotation.
/// </summary>
public class FixedJoint : Joint { }
/// <summary>
/// minDistance is never read: the spring only pulls once the bodies are further apart than rest
/// distance plus maxDistance. Unity's spring also pushes when they come closer than minDistance.
/// </summary>
public class SpringJoint : Joint { public float spring = 10, damper = 0.2f, minDistance, maxDistance; }
/// <summary>
/// The swing axis and the twist and swing limits go unread, and the joint is held at a fixed
/// distance. Unity's character joint instead turns freely within those limits.
/// </summary>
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

	/// <summary>Contacts this close still touch, so bodies resting on each other stay in contact.</summary>
	const float Skin = 0.01f;
	const int JointIterations = 8;

	internal static void Step(float dt) {
		List<GameObject> live = Engine.SceneObjects().Where(g => g.activeInHierarchy).ToList();
		List<Joint> joints = live.SelectMany(g => g.components.OfType<Joint>())
			.Where(j => !j.destroyed && !Engine.IsPendingDestroy(j) && j.connectedBody && j.connectedBody.gameObject.activeInHierarchy).ToList();
		var joined = new HashSet<Tuple<Rigidbody, Rigidbody>>();
		var bodies = new Dictionary<Joint, Rigidbody>();
		foreach (Joint j in joints) {
			Rigidbody a = bodies[j] = j.GetComponent<Rigidbody>();
			if (j.restBody != j.connectedBody) { j.restBody = j.connectedBody; j.restDistance = Vector3.Distance(j.transform.position, j.connectedBody.transform.position); }
			j.impulse = 0;
			joined.Add(Tuple.Create(a, j.connectedBody)); joined.Add(Tuple.Create(j.connectedBody, a));
			if (j is SpringJoint) Spring((SpringJoint)j, a, dt);
		}
		foreach (Rigidbody r in live.SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
			if (!r.destroyed) r.Integrate(dt);
		for (int k = 0; k < JointIterations; ++k)
			foreach (Joint j in joints) if (!(j is SpringJoint)) Hold(j, bodies[j], dt);
		// The joint most past its break force gives way; the load on the others eases with it.
		Joint broken = joints.Where(j => Mathf.Abs(j.impulse) / dt > j.breakForce).OrderByDescending(j => Mathf.Abs(j.impulse) / dt / j.breakForce).FirstOrDefault();
		if (broken != null) {
			Engine.Destroy(broken);
			Engine.Send(broken.gameObject, "OnJointBreak", Mathf.Abs(broken.impulse) / dt);
		}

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
				if (!trigger && (InverseMass(ra) == 0 && InverseMass(rb) == 0 || joined.Contains(Tuple.Create(ra, rb)))) continue;
				Vector3 pa, pb;
				if (!Overlap(a, b, out pa, out pb, trigger ? 0 : Skin)) continue;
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
		foreach (KeyValuePair<Tuple<Collider, Collider>, bool> pair in now)
			if (!pair.Value && !pair.Key.Item1.destroyed && !pair.Key.Item2.destroyed) PushApart(pair.Key.Item1, pair.Key.Item2);
	}

	static float InverseMass(Rigidbody r) { return r == null || r.isKinematic ? 0 : 1 / r.mass; }

	/// <summary>A change of position or velocity, less what the body's constraints freeze.</summary>
	internal static Vector3 Free(Rigidbody r, Vector3 v) {
		if ((r.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
		if ((r.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
		if ((r.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
		return v;
	}

	/// <summary>Moves b from a by <paramref name="shift"/> along n and takes <paramref name="apart"/>,
	/// b's speed from a along n, off their speeds; each in the share of its inverse mass.</summary>
	static void Separate(Rigidbody a, Rigidbody b, Vector3 n, float shift, float apart) {
		float wa = InverseMass(a), wb = InverseMass(b), w = wa + wb;
		if (w == 0) return;
		if (wa > 0) { a.transform.position -= Free(a, n * (shift * wa / w)); a.velocity += Free(a, n * (apart * wa / w)); }
		if (wb > 0) { b.transform.position += Free(b, n * (shift * wb / w)); b.velocity -= Free(b, n * (apart * wb / w)); }
	}

	static Vector3 Velocity(Rigidbody r) { return r == null ? Vector3.zero : r.velocity; }

	/// <summary>A joint's two bodies go back to their distance, and their speed apart is taken off.</summary>
	static void Hold(Joint j, Rigidbody a, float dt) {
		Rigidbody b = j.connectedBody;
		Vector3 d = b.transform.position - j.transform.position;
		float dist = d.magnitude, w = InverseMass(a) + InverseMass(b);
		if (dist < 1e-6f || w == 0) return;
		Vector3 n = d / dist;
		float stretch = dist - j.restDistance, apart = Vector3.Dot(Velocity(b) - Velocity(a), n);
		Separate(a, b, n, -stretch, apart);
		j.impulse += (apart + stretch / dt) / w;
	}

	/// <summary>A spring joint pulls its bodies back with its spring and damper once they are
	/// further apart than its max distance.</summary>
	static void Spring(SpringJoint j, Rigidbody a, float dt) {
		Rigidbody b = j.connectedBody;
		Vector3 d = b.transform.position - j.transform.position;
		float dist = d.magnitude, stretch = dist - j.restDistance - j.maxDistance;
		if (dist < 1e-6f || stretch <= 0) return;
		Vector3 n = d / dist;
		float force = j.spring * stretch + j.damper * Vector3.Dot(Velocity(b) - Velocity(a), n);
		if (force <= 0) return;
		if (a != null) a.AddForce(n * force);
		b.AddForce(-n * force);
		j.impulse = force * dt;
	}

	/// <summary>Overlapping solid colliders are pushed apart along their contact normal and stop
	/// driving into each other.</summary>
	static void PushApart(Collider x, Collider y) {
		Vector3 n;
		float depth = Depth(x, y, out n);
		if (depth <= 0) return;
		Rigidbody a = x.attachedRigidbody, b = y.attachedRigidbody;
		Separate(a, b, n, depth, Mathf.Min(0, Vector3.Dot(Velocity(b) - Velocity(a), n)));
	}

	/// <summary>How far two colliders sink into each other, and the normal from x toward y.</summary>
	static float Depth(Collider x, Collider y, out Vector3 normal) {
		if (x.IsBox && y.IsBox) {
			Bounds p = ((BoxCollider)x).WorldBounds, q = ((BoxCollider)y).WorldBounds;
			float best = float.MaxValue;
			normal = Vector3.zero;
			for (int i = 0; i < 3; ++i) {
				float o = Mathf.Min(p.max[i], q.max[i]) - Mathf.Max(p.min[i], q.min[i]);
				if (o < best) { best = o; normal = Vector3.zero; normal[i] = q.center[i] >= p.center[i] ? 1 : -1; }
			}
			return best;
		}
		if (y.IsBox) { float d = Depth(y, x, out normal); normal = -normal; return d; }
		Vector3 px, py, a, b;
		float rx, ry;
		Overlap(x, y, out px, out py, 0);
		x.Shape(out a, out b, out rx);
		y.Shape(out a, out b, out ry);
		Vector3 gap = py - px;
		if (gap.sqrMagnitude > 1e-12f) { normal = gap.normalized; return rx + ry - gap.magnitude; }
		if (!x.IsBox) {
			normal = (y.transform.position - x.transform.position).normalized;
			if (normal == Vector3.zero) normal = Vector3.up;
			return rx + ry;
		}
		// The centre of y lies inside the box x: out through the nearest face.
		var box = (BoxCollider)x;
		Vector3 l = box.ToLocal(py), h = box.Half;
		int axis = 0;
		for (int i = 1; i < 3; ++i) if (Mathf.Abs(h[i]) - Mathf.Abs(l[i]) < Mathf.Abs(h[axis]) - Mathf.Abs(l[axis])) axis = i;
		Vector3 local = Vector3.zero;
		local[axis] = l[axis] >= 0 ? 1 : -1;
		normal = box.transform.rotation * local;
		return Mathf.Abs(h[axis]) - Mathf.Abs(l[axis]) + ry;
	}

	static void Contact(Collider a, Collider b, bool trigger, string phase) {
		if (trigger) {
			SendTo(a, "OnTrigger" + phase, b);
			SendTo(b, "OnTrigger" + phase, a);
			return;
		}
		Vector3 pa, pb;
		Overlap(a, b, out pa, out pb, 0);
		SendTo(a, "OnCollision" + phase, Describe(a, b, pa, pb));
		SendTo(b, "OnCollision" + phase, Describe(b, a, pb, pa));
	}

	static Collision Describe(Collider self, Collider other, Vector3 pSelf, Vector3 pOther) {
		Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
		Vector3 vs = rs != null ? rs.velocity : Vector3.zero, vo = ro != null ? ro.velocity : Vector3.zero;
		// One contact point is reported, midway between the closest points of the pair, whereas
		// Unity lists every contact between the two colliders.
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

	static bool Overlap(Collider x, Collider y, out Vector3 px, out Vector3 py, float skin) {
		if (x.IsBox && y.IsBox) {
			var bx = (BoxCollider)x; var by = (BoxCollider)y;
			px = by.ClampToBox(x.transform.position); py = bx.ClampToBox(y.transform.position);
			// Rotated boxes are compared by their axis-aligned world bounds, so they can touch
			// here where Unity's oriented test finds a gap between them.
			return bx.WorldBounds.Intersects(by.WorldBounds);
		}
		if (y.IsBox) { bool hit = Overlap(y, x, out py, out px, skin); return hit; }
		Vector3 a2, b2; float r2;
		y.Shape(out a2, out b2, out r2);
		if (x.IsBox) {
			var box = (BoxCollider)x;
			Vector3 onSeg = ClosestOnSegment(a2, b2, box.transform.TransformPoint(box.center));
			for (int i = 0; i < 3; ++i) onSeg = ClosestOnSegment(a2, b2, box.ClampToBox(onSeg));
			px = box.ClampToBox(onSeg); py = onSeg;
			return (px - py).sqrMagnitude <= (r2 + skin) * (r2 + skin);
		}
		Vector3 a1, b1; float r1;
		x.Shape(out a1, out b1, out r1);
		ClosestSegments(a1, b1, a2, b2, out px, out py);
		return (px - py).sqrMagnitude <= (r1 + r2 + skin) * (r1 + r2 + skin);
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
			// A collider that holds the ray's origin is hit at distance 0 here, while Unity's
			// raycasts skip colliders that contain their origin.
			if (RayHit(c, ray, out d) && d <= best) {
				best = d; found = true;
				// The normal is the reverse of the ray's direction, where Unity gives the surface
				// normal at the hit point.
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
