// Stand-in for the Unity engine: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour and the script attributes. Scene bookkeeping and messages live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class Object {
	internal bool destroyed;
	string objectName = "";
	public virtual string name { get { return objectName; } set { objectName = value; } }

	static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
	public static bool operator ==(Object a, Object b) {
		bool an = IsNull(a), bn = IsNull(b);
		return an || bn ? an && bn : ReferenceEquals(a, b);
	}
	public static bool operator !=(Object a, Object b) { return !(a == b); }
	public static implicit operator bool(Object o) { return !IsNull(o); }
	public override bool Equals(object o) { return o is Object && this == (Object)o; }
	public override int GetHashCode() { return base.GetHashCode(); }
	public override string ToString() { return name; }

	public static void Destroy(Object obj) { Engine.Destroy(obj); }
	public static void DontDestroyOnLoad(Object obj) {
		GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
		// The flag is set on the root of the hierarchy even when a child is passed, whereas Unity
		// applies DontDestroyOnLoad only to root objects and warns when given a child.
		if (go != null) go.transform.root.gameObject.keepOnLoad = true;
	}
	public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		return Cloner.Instantiate(original, position, rotation);
	}
	public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
	public static Object[] FindObjectsOfType(Type type) {
		var found = new List<Object>();
		foreach (GameObject go in Engine.SceneObjects())
			if (go.activeInHierarchy) {
				if (type.IsInstanceOfType(go)) found.Add(go);
				found.AddRange(go.components.Where(type.IsInstanceOfType));
			}
		// Typed as asked, so callers may cast it to an array of that type, as in Unity.
		Array typed = Array.CreateInstance(type, found.Count);
		for (int i = 0; i < found.Count; ++i) typed.SetValue(found[i], i);
		return (Object[])typed;
	}
}

public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool selfActive = true, keepOnLoad, isPrefab;
	/// <summary>The prefab this object was instantiated from, if it was.</summary>
	internal GameObject prefab;
	public string tag = "Untagged";
	public int layer;

	public GameObject() : this("New Game Object") { }
	public GameObject(string name) {
		this.name = name;
		var t = new Transform();
		t.gameObject = this;
		components.Add(t);
		Engine.Register(this);
	}
	internal GameObject(string name, bool register) {
		this.name = name;
		var t = new Transform();
		t.gameObject = this;
		components.Add(t);
		if (register) Engine.Register(this);
	}

	public Transform transform { get { return (Transform)components[0]; } }
	public bool activeSelf { get { return selfActive; } }
	public bool activeInHierarchy {
		get { return selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
	}
	public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
	public void SetActive(bool value) {
		if (selfActive == value) return;
		Engine.ChangeActivation(this, () => selfActive = value);
	}
	public void SetActiveRecursively(bool value) {
		Engine.ChangeActivation(this, () => { foreach (Transform t in transform.Subtree()) t.gameObject.selfActive = value; });
	}

	public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }
	public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
	public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
	public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
	public T[] GetComponents<T>() where T : class {
		return components.Where(c => !c.destroyed).OfType<T>().ToArray();
	}
	public Component GetComponentInChildren(Type type) {
		foreach (Transform t in transform.Subtree())
			if (t.gameObject.activeInHierarchy) {
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
		return null;
	}
	public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
	public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
		return transform.Subtree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
			.SelectMany(t => t.gameObject.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
	}
	public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class {
		return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
	}
	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	public Collider collider { get { return GetComponent<Collider>(); } }
	public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	public Camera camera { get { return GetComponent<Camera>(); } }

	public static GameObject Find(string name) {
		string[] path = name.TrimStart('/').Split('/');
		foreach (GameObject go in Engine.SceneObjects()) {
			if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
			Transform t = go.transform;
			bool match = true;
			for (int i = path.Length - 2; i >= 0 && match; --i) {
				t = t.parent;
				match = t != null && t.name == path[i];
			}
			if (match && (!name.StartsWith("/") || t.parent == null)) return go;
		}
		return null;
	}
	public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
	/// <summary>
	/// A tag that is not defined gives an empty array here, and FindWithTag gives null, unlike
	/// Unity, where both throw.
	/// </summary>
	public static GameObject[] FindGameObjectsWithTag(string tag) {
		return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}
}

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject { get { return go; } internal set { go = value; } }
	public Transform transform { get { return go.transform; } }
	public string tag { get { return go.tag; } set { go.tag = value; } }
	public bool active { get { return go.active; } set { go.active = value; } }
	public override string name { get { return go.name; } set { go.name = value; } }
	public Renderer renderer { get { return go.renderer; } }
	public Rigidbody rigidbody { get { return go.rigidbody; } }
	public Collider collider { get { return go.collider; } }
	public AudioSource audio { get { return go.audio; } }
	public Camera camera { get { return go.camera; } }
	public ParticleSystem particleSystem { get { return go.GetComponent<ParticleSystem>(); } }
	public Component GetComponent(Type type) { return go.GetComponent(type); }
	public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
	public T[] GetComponents<T>() where T : class { return go.GetComponents<T>(); }
	public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
	public Component[] GetComponentsInChildren(Type type) { return go.GetComponentsInChildren(type); }
	public T[] GetComponentsInChildren<T>() where T : class { return go.GetComponentsInChildren<T>(); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return go.GetComponentsInChildren<T>(includeInactive); }
}

public class Behaviour : Component {
	internal bool isEnabled = true;
	public bool enabled {
		get { return isEnabled; }
		set { if (isEnabled != value) Engine.ChangeEnabled(this, value); }
	}
}

public class MonoBehaviour : Behaviour {
	internal bool awakeSent, startSent;
	public static void print(object message) { Debug.Log(message); }
	public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
	public void StopAllCoroutines() { Engine.StopCoroutines(this); }
}

public class Transform : Component, IEnumerable {
	Vector3 localPos = Vector3.zero, scale = Vector3.one;
	Quaternion localRot = Quaternion.identity;
	Transform parentTransform;
	internal readonly List<Transform> children = new List<Transform>();

	public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
	public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
	public Vector3 localScale { get { return scale; } set { scale = value; } }
	public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }
	public Vector3 position {
		get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
		set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
	}
	public Quaternion rotation {
		get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
		set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
	}
	public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
	/// <summary>
	/// Multiplies the scales axis by axis and ignores rotation. Unity's lossyScale folds a rotated
	/// parent's scale into the child's axes, so the two disagree under a rotated parent with
	/// unequal scale.
	/// </summary>
	public Vector3 lossyScale { get { return parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale); } }
	public Vector3 right { get { return rotation * Vector3.right; } }
	public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
	public Vector3 forward { get { return rotation * Vector3.forward; } }
	public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
	public Transform parent {
		get { return parentTransform; }
		set {
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null) value.children.Add(this);
			position = p; rotation = r;
			Vector3 ps = value == null ? Vector3.one : value.lossyScale;
			scale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
		}
	}
	static float Div(float a, float b) { return b == 0 ? a : a / b; }
	internal void SetParentLocal(Transform p) {
		if (parentTransform != null) parentTransform.children.Remove(this);
		parentTransform = p;
		if (p != null) p.children.Add(this);
	}

	public Vector3 TransformPoint(Vector3 p) {
		Vector3 local = localPos + localRot * Vector3.Scale(scale, p);
		return parentTransform == null ? local : parentTransform.TransformPoint(local);
	}
	public Vector3 InverseTransformPoint(Vector3 p) {
		Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
		Vector3 v = Quaternion.Inverse(localRot) * (inParent - localPos);
		return new Vector3(Div(v.x, scale.x), Div(v.y, scale.y), Div(v.z, scale.z));
	}
	public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

	public int childCount { get { return children.Count; } }
	/// <summary>
	/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity throws
	/// a UnityException saying the transform child is out of bounds.
	/// </summary>
	public Transform GetChild(int i) { return children[i]; }
	public Transform Find(string path) {
		Transform t = this;
		foreach (string part in path.Split('/')) {
			t = t.children.FirstOrDefault(c => c.name == part);
			if (t == null) return null;
		}
		return t;
	}
	public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	internal IEnumerable<Transform> Subtree() {
		yield return this;
		foreach (Transform c in children.ToList())
			foreach (Transform t in c.Subtree()) yield return t;
	}
}

/// <summary>
/// The menu name is dropped. In Unity it sets where the script appears in the editor's Add
/// Component menu.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute { }
/// <summary>
/// Holds a single type, unlike Unity's attribute, which also takes two or three types in one use.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute {
	public readonly Type type;
	public RequireComponent(Type type) { this.type = type; }
}
[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }
}
