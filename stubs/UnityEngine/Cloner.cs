// Stand-in for the Unity engine: Instantiate's deep copy and the serialized-field rules it and
// new components follow (public or [SerializeField] fields of types Unity can serialize).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

internal static class Cloner {
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
		if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
		var comp = original as Component;
		GameObject source = original as GameObject ?? (comp != null ? comp.gameObject : null);
		if (source == null) {
			// Objects that are neither a GameObject nor a Component are copied with
			// MemberwiseClone, so any arrays, lists and class instances they hold stay shared with
			// the original; Unity gives such a copy its own serialized data.
			var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		GameObject root = null;
		Engine.Build(() => {
			root = CopyTree(source, map);
			foreach (KeyValuePair<object, object> pair in map.ToList())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			root.name = source.name + "(Clone)";
			if (source.isPrefab) root.prefab = source;
			root.transform.SetParentLocal(null);
			if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
			else { root.transform.position = source.transform.position; root.transform.rotation = source.transform.rotation; }
			root.transform.localScale = source.transform.localScale;
		});
		return comp != null ? (Object)map[comp] : root;
	}

	static GameObject CopyTree(GameObject src, Dictionary<object, object> map) {
		var go = new GameObject(src.name);
		map[src] = go;
		map[src.transform] = go.transform;
		go.tag = src.tag; go.layer = src.layer; go.selfActive = src.selfActive;
		go.transform.localPosition = src.transform.localPosition;
		go.transform.localRotation = src.transform.localRotation;
		go.transform.localScale = src.transform.localScale;
		foreach (Component c in src.components.Skip(1).Where(c => !c.destroyed)) {
			var copy = (Component)Activator.CreateInstance(c.GetType(), true);
			copy.gameObject = go;
			go.components.Add(copy);
			map[c] = copy;
			Engine.QueueAwake(copy);
		}
		foreach (Transform child in src.transform.children.ToList())
			CopyTree(child.gameObject, map).transform.SetParentLocal(go.transform);
		return go;
	}

	static IEnumerable<FieldInfo> AllFields(Type type, Type stop) {
		for (Type t = type; t != null && t != stop; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
	}

	// Engine components keep all their settings; scripts keep what Unity serializes.
	static IEnumerable<FieldInfo> CopiedFields(Type type) {
		if (type.Assembly == typeof(Object).Assembly)
			return AllFields(type, typeof(Component)).Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly);
		return AllFields(type, typeof(MonoBehaviour)).Where(IsSerialized)
			.Concat(AllFields(typeof(Behaviour), typeof(Component)).Where(f => f.Name == "isEnabled"));
	}

	internal static bool IsSerialized(FieldInfo f) {
		return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute))
			&& (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);
	}

	static bool Serializable(Type t) {
		if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
		// Nested collections pass this check too: an array of lists or a List<List<int>> counts as
		// serializable here, though Unity serializes neither.
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| t.Namespace == "UnityEngine" || (t.IsDefined(typeof(SerializableAttribute)) && !typeof(Delegate).IsAssignableFrom(t));
	}

	static bool IsPlainSerializableClass(Type t) {
		return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t)
			&& !typeof(IEnumerable).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute));
	}

	static void CopyFields(object from, object to, Dictionary<object, object> map) {
		foreach (FieldInfo f in CopiedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
	}

	static object CopyValue(object v, Dictionary<object, object> map) {
		if (v == null) return null;
		object mapped;
		if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
		if (v is Array) {
			var a = (Array)v;
			Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
			for (int i = 0; i < a.Length; ++i) copy.SetValue(CopyValue(a.GetValue(i), map), i);
			return copy;
		}
		if (v is IList && v.GetType().IsGenericType) {
			var list = (IList)Activator.CreateInstance(v.GetType());
			foreach (object o in (IList)v) list.Add(CopyValue(o, map));
			return list;
		}
		if (IsPlainSerializableClass(v.GetType())) {
			object copy = Activator.CreateInstance(v.GetType(), true);
			foreach (FieldInfo f in AllFields(v.GetType(), typeof(object)).Where(IsSerialized))
				f.SetValue(copy, CopyValue(f.GetValue(v), map));
			return copy;
		}
		return v;
	}

	/// <summary>As a scene's scripts come out of Unity's serializer: arrays, lists, strings and
	/// serializable classes in serialized fields are never null.</summary>
	internal static void FillSerializedDefaults(object target, int depth = 0) {
		// Filling stops once the depth passes 4, which is shallower than Unity's serializer, whose
		// depth limit is 7 levels.
		if (depth > 4) return;
		foreach (FieldInfo f in AllFields(target.GetType(), typeof(MonoBehaviour)).Where(IsSerialized)) {
			if (f.GetValue(target) != null) continue;
			Type t = f.FieldType;
			if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
			else if (t == typeof(string)) f.SetValue(target, "");
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
			else if (IsPlainSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null) {
				object v = Activator.CreateInstance(t);
				FillSerializedDefaults(v, depth + 1);
				f.SetValue(target, v);
			}
		}
	}
}
}
