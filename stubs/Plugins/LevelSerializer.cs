// Replacement for the level serializer plug-in, written for this project: the members the game
// calls and the one save call GlobalUpdater needs. Saving writes the loaded level's index and, for
// each scene object, its active state, transform and the serializable fields of its components
// (public fields and [SerializeThis] ones, not [DoNotSerialize] or [NonSerialized]; references to
// scene objects by their place in the scene, references to assets left out) and, for an object
// instantiated from a prefab, the prefab's name, to a JSON file.
// Loading loads that level, destroys the objects the save does not hold, makes again those it
// holds that the level does not (from their prefab, found under the paths given to AddPrefabPath
// through Resources, or, script-only ones, from their scripts) and restores them all;
// IsDeserializing stays true through the first Start calls, then every script gets
// OnDeserialized. An object made again starts before its saved fields are put back, just before
// OnDeserialized.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Object = UnityEngine.Object;

public static class LevelSerializer {
	public static bool IsDeserializing;
	const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	static readonly List<string> prefabPaths = new List<string>();

	/// <summary>Saved prefab instances the loaded level lacks are made again from the prefabs
	/// found under these resource paths.</summary>
	public static void AddPrefabPath(string path) { if (!prefabPaths.Contains(path)) prefabPaths.Add(path); }

	// ---------------------------------------------------------------- keys
	/// <summary>Each scene object's key: its path of names and which of that path it is.</summary>
	static Dictionary<GameObject, string> Keys(IEnumerable<GameObject> objects) {
		var keys = new Dictionary<GameObject, string>();
		var seen = new Dictionary<string, int>();
		foreach (GameObject go in objects) {
			string path = go.name;
			for (Transform p = go.transform.parent; p != null; p = p.parent) path = p.name + "/" + path;
			int n;
			seen.TryGetValue(path, out n);
			seen[path] = n + 1;
			keys[go] = path + "#" + n;
		}
		return keys;
	}

	static IEnumerable<FieldInfo> SavedFields(Type type) {
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Instance))
				if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(DoNotSerialize)) && !f.IsDefined(typeof(NonSerializedAttribute))
					&& (f.IsPublic || f.IsDefined(typeof(SerializeThis))))
					yield return f;
	}

	// ---------------------------------------------------------------- saving
	/// <summary>Saves the loaded level and its objects to <paramref name="file"/>.</summary>
	public static void SerializeLevelToFile(string file) {
		List<GameObject> objects = Engine.SceneObjects().Where(g => !Engine.IsPendingDestroy(g)).ToList();
		Dictionary<GameObject, string> keys = Keys(objects);
		var list = new JsonArray();
		foreach (GameObject go in objects) {
			Transform t = go.transform;
			var comps = new JsonArray();
			foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform))) {
				var fields = new JsonObject();
				foreach (FieldInfo f in SavedFields(c.GetType())) {
					bool ok;
					JsonNode v = Write(f.GetValue(c), keys, out ok);
					if (ok) fields[f.DeclaringType.Name + "." + f.Name] = v;
				}
				comps.Add(new JsonObject { ["type"] = c.GetType().AssemblyQualifiedName, ["fields"] = fields });
			}
			list.Add(new JsonObject {
				["key"] = keys[go], ["name"] = go.name, ["tag"] = go.tag, ["layer"] = go.layer,
				["prefab"] = go.prefab != null ? go.prefab.name : null,
				["active"] = go.activeSelf,
				["parent"] = t.parent != null && keys.ContainsKey(t.parent.gameObject) ? keys[t.parent.gameObject] : null,
				["position"] = Floats(t.localPosition.x, t.localPosition.y, t.localPosition.z),
				["rotation"] = Floats(t.localRotation.x, t.localRotation.y, t.localRotation.z, t.localRotation.w),
				["scale"] = Floats(t.localScale.x, t.localScale.y, t.localScale.z),
				["components"] = comps
			});
		}
		var root = new JsonObject { ["level"] = Application.loadedLevel, ["objects"] = list };
		File.WriteAllText(file, root.ToJsonString());
	}

	static JsonArray Floats(params float[] v) { return new JsonArray(v.Select(x => Number(x)).ToArray()); }

	/// <summary>A number; infinities and NaN, which JSON lacks, are written as their names.</summary>
	static JsonNode Number(double d) {
		return double.IsInfinity(d) || double.IsNaN(d) ? (JsonNode)d.ToString(System.Globalization.CultureInfo.InvariantCulture) : d;
	}

	static double ReadNumber(JsonNode n) {
		string s;
		return n.AsValue().TryGetValue(out s) ? double.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : (double)n;
	}

	static bool IsStruct(Type t) { return t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Quaternion) || t == typeof(Color) || t == typeof(Rect); }

	static FieldInfo[] StructFields(Type t) { return t.GetFields(BindingFlags.Instance | BindingFlags.Public); }

	/// <summary>A value as JSON; ok is false for what cannot be saved (assets, delegates...).</summary>
	static JsonNode Write(object v, Dictionary<GameObject, string> keys, out bool ok) {
		ok = true;
		if (v == null || v is Object && (Object)v == null) return null;
		Type t = v.GetType();
		if (t.IsEnum) return Convert.ToInt64(v);
		if (v is bool) return (bool)v;
		if (v is string) return (string)v;
		if (t.IsPrimitive) return Number(Convert.ToDouble(v));
		if (IsStruct(t)) return Floats(StructFields(t).Select(f => (float)f.GetValue(v)).ToArray());
		if (v is GameObject || v is Component) {
			GameObject go = v as GameObject ?? ((Component)v).gameObject;
			if (!keys.ContainsKey(go)) { ok = false; return null; }
			var r = new JsonObject { ["ref"] = keys[go] };
			if (v is Component) {
				r["type"] = t.AssemblyQualifiedName;
				r["index"] = Array.IndexOf(go.GetComponents<Component>().Where(c => c.GetType() == t).ToArray(), v);
			}
			return r;
		}
		if (v is IList && (t.IsArray || t.IsGenericType)) {
			var a = new JsonArray();
			foreach (object e in (IList)v) {
				JsonNode n = Write(e, keys, out ok);
				if (!ok) return null;
				a.Add(n);
			}
			return a;
		}
		if (t.IsClass && !(v is Object) && t.IsDefined(typeof(SerializableAttribute))) {
			var o = new JsonObject();
			foreach (FieldInfo f in SavedFields(t)) {
				bool fok;
				JsonNode n = Write(f.GetValue(v), keys, out fok);
				if (fok) o[f.Name] = n;
			}
			return o;
		}
		ok = false;
		return null;
	}

	// ---------------------------------------------------------------- loading
	/// <summary>Loads the level saved in <paramref name="file"/> and restores its objects.</summary>
	public static void LoadSavedLevelFromFile(string file) {
		if (!File.Exists(file)) { Debug.Log("No saved level in " + file); return; }
		JsonObject root = JsonNode.Parse(File.ReadAllText(file)).AsObject();
		IsDeserializing = true;
		Engine.LoadLevel((int)root["level"], () => Restore(root["objects"].AsArray()));
	}

	static void Restore(JsonArray saved) {
		Dictionary<GameObject, string> keys = Keys(Engine.SceneObjects());
		var byKey = keys.ToDictionary(p => p.Value, p => p.Key);
		var savedKeys = new HashSet<string>(saved.Select(o => (string)o["key"]));
		foreach (KeyValuePair<GameObject, string> pair in keys)
			if (!savedKeys.Contains(pair.Value) && !pair.Key.transform.root.gameObject.keepOnLoad)
				Object.Destroy(pair.Key);

		// Objects made while playing (a spawned follower, a scripted run...) are made again.
		var remade = new List<JsonNode>();
		foreach (JsonNode o in saved) {
			string key = (string)o["key"];
			if (byKey.ContainsKey(key)) continue;
			GameObject go = Remake(o);
			if (go == null) continue;
			string parent = (string)o["parent"];
			if (parent != null && byKey.ContainsKey(parent)) go.transform.parent = byKey[parent].transform;
			byKey[key] = go;
			remade.Add(o);
			Match(go, key, saved, byKey, remade);
		}

		foreach (JsonNode o in saved) {
			GameObject go;
			if (!byKey.TryGetValue((string)o["key"], out go)) continue;
			go.tag = (string)o["tag"];
			go.layer = (int)o["layer"];
			string parent = (string)o["parent"];
			if (parent != null && byKey.ContainsKey(parent) && go.transform.parent != byKey[parent].transform)
				go.transform.parent = byKey[parent].transform;
			float[] p = Floats(o["position"]), r = Floats(o["rotation"]), s = Floats(o["scale"]);
			go.transform.localPosition = new Vector3(p[0], p[1], p[2]);
			go.transform.localRotation = new Quaternion(r[0], r[1], r[2], r[3]);
			go.transform.localScale = new Vector3(s[0], s[1], s[2]);
		}
		foreach (JsonNode o in saved.Except(remade)) RestoreFields(o, byKey);
		foreach (JsonNode o in saved) {
			GameObject go;
			if (byKey.TryGetValue((string)o["key"], out go)) go.SetActive((bool)o["active"]);
		}

		Engine.startsDone = () => {
			foreach (JsonNode o in remade) RestoreFields(o, byKey);
			foreach (GameObject go in Engine.SceneObjects())
				Engine.Send(go, "OnDeserialized");
			IsDeserializing = false;
		};
	}

	/// <summary>A saved object made again from its prefab, or from its scripts if it has only
	/// scripts; none if it cannot be.</summary>
	static GameObject Remake(JsonNode o) {
		string prefab = (string)o["prefab"];
		foreach (string path in prefabPaths) {
			var found = prefab == null ? null : Resources.Load(path + "/" + prefab, typeof(GameObject)) as GameObject;
			if (found == null) continue;
			var made = (GameObject)Object.Instantiate(found);
			made.name = (string)o["name"];
			return made;
		}
		List<Type> types = o["components"].AsArray().Select(c => Type.GetType((string)c["type"])).ToList();
		if (types.Count == 0 || types.Any(t => t == null || !typeof(MonoBehaviour).IsAssignableFrom(t))) return null;
		var go = new GameObject((string)o["name"]);
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	/// <summary>Gives the saved children of <paramref name="key"/> to the remade object's own
	/// children of the same names.</summary>
	static void Match(GameObject go, string key, JsonArray saved, Dictionary<string, GameObject> byKey, List<JsonNode> remade) {
		foreach (JsonNode c in saved.Where(c => (string)c["parent"] == key)) {
			Transform child = go.transform.Cast<Transform>().FirstOrDefault(t => t.name == (string)c["name"] && !byKey.ContainsValue(t.gameObject));
			if (child == null) continue;
			byKey[(string)c["key"]] = child.gameObject;
			remade.Add(c);
			Match(child.gameObject, (string)c["key"], saved, byKey, remade);
		}
	}

	static void RestoreFields(JsonNode o, Dictionary<string, GameObject> byKey) {
		GameObject go;
		if (!byKey.TryGetValue((string)o["key"], out go)) return;
		var counts = new Dictionary<Type, int>();
		foreach (JsonNode c in o["components"].AsArray()) {
			Type t = Type.GetType((string)c["type"]);
			if (t == null) continue;
			int n;
			counts.TryGetValue(t, out n);
			counts[t] = n + 1;
			Component comp = go.GetComponents<Component>().Where(x => x.GetType() == t).ElementAtOrDefault(n);
			if (comp == null) continue;
			JsonObject fields = c["fields"].AsObject();
			foreach (FieldInfo f in SavedFields(t)) {
				JsonNode v;
				if (fields.TryGetPropertyValue(f.DeclaringType.Name + "." + f.Name, out v)) f.SetValue(comp, Read(v, f.FieldType, byKey));
			}
		}
	}

	static float[] Floats(JsonNode n) { return n.AsArray().Select(x => (float)ReadNumber(x)).ToArray(); }

	static object Read(JsonNode n, Type t, Dictionary<string, GameObject> byKey) {
		if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
		if (t.IsEnum) return Enum.ToObject(t, (long)n);
		if (t == typeof(bool)) return (bool)n;
		if (t == typeof(string)) return (string)n;
		if (t.IsPrimitive) return Convert.ChangeType(ReadNumber(n), t);
		if (IsStruct(t)) {
			object v = Activator.CreateInstance(t);
			FieldInfo[] fs = StructFields(t);
			JsonArray a = n.AsArray();
			for (int i = 0; i < fs.Length; ++i) fs[i].SetValue(v, (float)ReadNumber(a[i]));
			return v;
		}
		if (typeof(Object).IsAssignableFrom(t)) {
			GameObject go;
			if (!byKey.TryGetValue((string)n["ref"], out go)) return null;
			if (t == typeof(GameObject)) return go;
			Type ct = Type.GetType((string)n["type"]) ?? t;
			return go.GetComponents<Component>().Where(c => c.GetType() == ct).ElementAtOrDefault((int)n["index"]);
		}
		if (t.IsArray) {
			JsonArray a = n.AsArray();
			Array arr = Array.CreateInstance(t.GetElementType(), a.Count);
			for (int i = 0; i < a.Count; ++i) arr.SetValue(Read(a[i], t.GetElementType(), byKey), i);
			return arr;
		}
		if (typeof(IList).IsAssignableFrom(t)) {
			var list = (IList)Activator.CreateInstance(t);
			foreach (JsonNode e in n.AsArray()) list.Add(Read(e, t.GetGenericArguments()[0], byKey));
			return list;
		}
		object obj = Activator.CreateInstance(t, true);
		foreach (FieldInfo f in SavedFields(t)) {
			JsonNode v;
			if (n.AsObject().TryGetPropertyValue(f.Name, out v)) f.SetValue(obj, Read(v, f.FieldType, byKey));
		}
		return obj;
	}
}
