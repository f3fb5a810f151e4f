// Stand-in for the Unity engine (4.x API), written for this project so its scripts can build
// and run without Unity. Engine is the part Unity's player does: the scene's objects, messages by
// name, coroutines, the frame loop and scene loading. The host (example/ or a test) registers the
// scene builders, starts scene 0 and calls Frame; nothing here is Unity's own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public static class Engine {
	static readonly List<GameObject> scene = new List<GameObject>();
	static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
	static readonly List<AudioSource> pendingAudio = new List<AudioSource>();
	static readonly List<Object> pendingDestroy = new List<Object>();
	static readonly List<Routine> routines = new List<Routine>();
	static readonly SortedDictionary<int, KeyValuePair<string, Action>> scenes = new SortedDictionary<int, KeyValuePair<string, Action>>();
	static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
	static int building;
	static int pendingLoad = -1;
	static Action afterLoad;
	static float fixedTime;
	/// <summary>Exceptions the game's messages threw; Unity logs them and goes on, and so does this.</summary>
	public static readonly List<Exception> exceptions = new List<Exception>();
	/// <summary>Called once a scene has loaded, with its index.</summary>
	public static Action<int> sceneLoaded;

	// ---------------------------------------------------------------- host calls
	public static void RegisterScene(int index, string name, Action build) {
		scenes[index] = new KeyValuePair<string, Action>(name, build);
	}
	public static int sceneCount { get { return scenes.Count; } }
	public static string[] sceneNames { get { return scenes.Values.Select(s => s.Key).ToArray(); } }

	/// <summary>Clears every object, the time, the input and the scene list, as at a new start.</summary>
	public static void Reset() {
		foreach (GameObject go in scene.Where(g => g.transform.parent == null).ToList()) DestroyNow(go, true);
		scene.Clear(); pendingAwake.Clear(); pendingAudio.Clear(); pendingDestroy.Clear(); routines.Clear(); scenes.Clear();
		exceptions.Clear();
		sceneLoaded = null;
		pendingLoad = -1; afterLoad = null; fixedTime = 0; building = 0; startsDone = null;
		Time.Reset(); Input.Reset(); GUI.Reset(); Physics.Reset(); Application.Reset(); Resources.Reset();
		Random.seed = 1;
	}

	/// <summary>Loads scene <paramref name="index"/> at once, as the player does at its start.</summary>
	public static void Start(int index) { LoadNow(index); }

	/// <summary>Runs <paramref name="build"/> as a scene load does: objects made inside get their
	/// Awake and OnEnable only once it returns, after their fields are set.</summary>
	public static void Build(Action build) {
		++building;
		try { build(); } finally { --building; }
		if (building == 0) AwakePending();
	}

	/// <summary>Takes an object out of the scene to serve as a prefab: it gets no messages and
	/// is found by no search; Instantiate makes scene objects from it.</summary>
	public static GameObject MakePrefab(GameObject root) {
		foreach (Transform t in root.transform.Subtree()) {
			t.gameObject.isPrefab = true;
			scene.Remove(t.gameObject);
		}
		return root;
	}

	/// <summary>Sends a message by name to the scripts on an object, as the engine does.</summary>
	public static void Send(GameObject go, string message, params object[] args) {
		foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) Invoke(b, message, args);
	}

	/// <summary>Runs one frame of <paramref name="dt"/> unscaled seconds.</summary>
	public static void Frame(float dt = 1 / 60f) {
		Time.Advance(dt);
		Input.BeginFrame();
		GUI.BeginFrame();
		if (!Application.isPlaying) {
			RunStarts();
			Broadcast("Update", false);
			Broadcast("OnGUI", false);
			Input.EndFrame();
			return;
		}
		RunStarts();
		fixedTime += Time.deltaTime;
		while (fixedTime >= Time.fixedDeltaTime) {
			fixedTime -= Time.fixedDeltaTime;
			Time.inFixedStep = true;
			Broadcast("FixedUpdate", true);
			Physics.Step(Time.fixedDeltaTime);
			Time.inFixedStep = false;
			RunStarts();
		}
		Broadcast("Update", true);
		ResumeRoutines(false);
		RunStarts();
		Broadcast("LateUpdate", true);
		foreach (GameObject go in SceneObjects().Where(g => g.activeInHierarchy))
			foreach (Component c in go.components.ToList()) {
				if (c is AudioSource) ((AudioSource)c).Advance(Time.unscaledDeltaTime);
				if (c is ParticleSystem) ((ParticleSystem)c).Advance(Time.deltaTime);
			}
		ProcessDestroys();
		Renderer.UpdateVisibility();
		Broadcast("OnGUI", true);
		ResumeRoutines(true);
		ProcessDestroys();
		if (pendingLoad >= 0) {
			int i = pendingLoad;
			Action after = afterLoad;
			pendingLoad = -1; afterLoad = null;
			LoadNow(i, after);
		}
		Input.EndFrame();
	}

	/// <summary>Runs frames for <paramref name="seconds"/> of unscaled time.</summary>
	public static void Run(float seconds, float dt = 1 / 60f) {
		for (float t = 0; t < seconds - 1e-4f; t += dt) Frame(dt);
	}

	/// <summary>What the player does when the application quits: OnApplicationQuit to every script.</summary>
	public static void Quit() {
		foreach (GameObject go in SceneObjects().ToList()) Send(go, "OnApplicationQuit");
	}

	// ---------------------------------------------------------------- scene bookkeeping
	internal static void Register(GameObject go) { scene.Add(go); }
	internal static IEnumerable<GameObject> SceneObjects() { return scene.Where(g => !g.destroyed).ToList(); }

	internal static void RequestLoad(int index) {
		if (!scenes.ContainsKey(index)) { Debug.Log("Level " + index + " is not registered"); return; }
		pendingLoad = index;
		afterLoad = null;
	}

	/// <summary>Loads a level at the end of the frame, as Application.LoadLevel, then runs
	/// <paramref name="afterBuild"/> once its objects have had Awake (the level serializer's load).</summary>
	public static void LoadLevel(int index, Action afterBuild) {
		RequestLoad(index);
		afterLoad = afterBuild;
	}

	internal static bool IsPendingDestroy(Object o) { return pendingDestroy.Contains(o); }

	/// <summary>A script is done with once it, or its object or one above, waits to be destroyed.</summary>
	static bool Doomed(MonoBehaviour b) {
		if (pendingDestroy.Contains(b)) return true;
		for (Transform t = b.transform; t != null; t = t.parent) if (pendingDestroy.Contains(t.gameObject)) return true;
		return false;
	}

	static void LoadNow(int index, Action afterBuild = null) {
		foreach (GameObject go in scene.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
			DestroyNow(go, true);
		pendingDestroy.Clear();
		Application.loadedLevel = index;
		Build(scenes[index].Value);
		if (afterBuild != null) afterBuild();
		foreach (GameObject go in SceneObjects()) Send(go, "OnLevelWasLoaded", index);
		if (sceneLoaded != null) sceneLoaded(index);
	}

	// ---------------------------------------------------------------- components and messages
	internal static Component AddComponent(GameObject go, Type type) {
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			if (go.GetComponent(r.type) == null) AddComponent(go, r.type);
		var c = (Component)Activator.CreateInstance(type, true);
		c.gameObject = go;
		if (c is MonoBehaviour) Cloner.FillSerializedDefaults(c);
		go.components.Add(c);
		if (c is AudioSource && building > 0) pendingAudio.Add((AudioSource)c);
		if (c is MonoBehaviour) {
			if (building > 0) pendingAwake.Add((MonoBehaviour)c);
			else Activate((MonoBehaviour)c);
		}
		return c;
	}

	internal static void QueueAwake(Component c) {
		if (c is MonoBehaviour) pendingAwake.Add((MonoBehaviour)c);
		if (c is AudioSource) pendingAudio.Add((AudioSource)c);
	}

	static void AwakePending() {
		while (pendingAwake.Count > 0) {
			List<MonoBehaviour> list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (MonoBehaviour b in list) Activate(b);
		}
		List<AudioSource> sources = pendingAudio.ToList();
		pendingAudio.Clear();
		foreach (AudioSource a in sources) PlayOnAwake(a);
	}

	/// <summary>A source set to play on awake starts as its object becomes active.</summary>
	static void PlayOnAwake(AudioSource a) {
		if (!a.destroyed && !a.gameObject.isPrefab && a.gameObject.activeInHierarchy && a.playOnAwake && a.clip != null && Application.isPlaying) a.Play();
	}

	static bool Runs(MonoBehaviour b) {
		return Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode), true);
	}

	static void Activate(MonoBehaviour b) {
		if (b.destroyed || b.gameObject.isPrefab || !b.gameObject.activeInHierarchy || !Runs(b)) return;
		if (!b.awakeSent) { b.awakeSent = true; Invoke(b, "Awake"); }
		if (b.isEnabled && !b.destroyed && b.gameObject.activeInHierarchy) Invoke(b, "OnEnable");
	}

	internal static void ChangeActivation(GameObject go, Action change) {
		List<Transform> subtree = go.transform.Subtree().ToList();
		List<bool> before = subtree.Select(t => t.gameObject.activeInHierarchy).ToList();
		change();
		for (int i = 0; i < subtree.Count; ++i) {
			GameObject g = subtree[i].gameObject;
			bool now = g.activeInHierarchy;
			if (now == before[i] || g.isPrefab || g.destroyed) continue;
			foreach (AudioSource a in g.components.OfType<AudioSource>().ToList()) {
				if (!now) a.Stop();
				else if (building == 0) PlayOnAwake(a);
			}
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
				if (now) {
					if (building == 0) Activate(b);
				} else {
					if (b.awakeSent && b.isEnabled) Invoke(b, "OnDisable");
					StopCoroutines(b);
				}
			}
		}
	}

	internal static void ChangeEnabled(Behaviour b, bool value) {
		b.isEnabled = value;
		var mb = b as MonoBehaviour;
		if (mb == null || mb.gameObject.isPrefab || !mb.gameObject.activeInHierarchy || building > 0 || !Runs(mb)) return;
		if (value) Activate(mb);
		else if (mb.awakeSent) Invoke(mb, "OnDisable");
	}

	static MethodInfo Method(Type type, string name) {
		string key = type.FullName + ":" + name;
		MethodInfo m;
		if (methods.TryGetValue(key, out m)) return m;
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
			m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(x => x.Name == name).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
		methods[key] = m;
		return m;
	}

	internal static void Invoke(MonoBehaviour b, string message, params object[] args) {
		if (b.destroyed || !Runs(b)) return;
		MethodInfo m = Method(b.GetType(), message);
		if (m == null) return;
		int n = m.GetParameters().Length;
		// A method whose parameter count is neither zero nor the number of arguments is skipped
		// without a word, while Unity's SendMessage logs an error for such a call.
		if (n != 0 && n != args.Length) return;
		try {
			object result = m.Invoke(b, n == 0 ? null : args);
			if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result);
		} catch (TargetInvocationException e) {
			LogException(e.InnerException);
		}
	}

	internal static void LogException(Exception e) {
		exceptions.Add(e);
		Debug.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
	}

	static void Broadcast(string message, bool needsStart) {
		foreach (GameObject go in SceneObjects()) {
			if (!go.activeInHierarchy) continue;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
				if (b.isEnabled && b.awakeSent && (b.startSent || !needsStart) && go.activeInHierarchy && !Doomed(b)) {
					if (message == "OnGUI") GUI.BeginScript();
					Invoke(b, message);
				}
		}
	}

	static void RunStarts() {
		bool again = true;
		while (again) {
			again = false;
			foreach (GameObject go in SceneObjects()) {
				if (!go.activeInHierarchy) continue;
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
					if (b.isEnabled && b.awakeSent && !b.startSent && go.activeInHierarchy) {
						b.startSent = true;
						again = true;
						Invoke(b, "Start");
					}
			}
		}
		if (startsDone != null) { Action a = startsDone; startsDone = null; a(); }
	}
	/// <summary>Called once after the next round of Start calls (the level serializer waits on it).</summary>
	public static Action startsDone;

	// ---------------------------------------------------------------- destruction
	internal static void Destroy(Object obj) {
		if ((object)obj == null || obj.destroyed || pendingDestroy.Contains(obj)) return;
		if (obj is GameObject && ((GameObject)obj).isPrefab || obj is Component && ((Component)obj).gameObject.isPrefab) {
			Debug.Log("Destroying assets is not permitted to avoid data loss.");
			return;
		}
		pendingDestroy.Add(obj);
	}

	static void ProcessDestroys() {
		while (pendingDestroy.Count > 0) {
			List<Object> list = pendingDestroy.ToList();
			pendingDestroy.Clear();
			foreach (Object o in list) {
				if (o is GameObject) DestroyNow((GameObject)o, true);
				else if (o is Component) DestroyComponent((Component)o, true);
				else o.destroyed = true;
			}
		}
	}

	static void DestroyNow(GameObject go, bool notify) {
		if (go.destroyed) return;
		List<Transform> subtree = go.transform.Subtree().ToList();
		if (notify)
			foreach (Transform t in subtree)
				foreach (MonoBehaviour b in t.gameObject.components.OfType<MonoBehaviour>().ToList()) {
					if (b.awakeSent && b.isEnabled && t.gameObject.activeInHierarchy) Invoke(b, "OnDisable");
					if (b.awakeSent) Invoke(b, "OnDestroy");
				}
		go.transform.SetParentLocal(null);
		foreach (Transform t in subtree) {
			t.gameObject.destroyed = true;
			foreach (Component c in t.gameObject.components) {
				c.destroyed = true;
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
			}
			scene.Remove(t.gameObject);
		}
	}

	static void DestroyComponent(Component c, bool notify) {
		// A Transform is left alone here and nothing is logged, while Unity logs an error that
		// says to destroy the game object instead.
		if (c.destroyed || c is Transform) return;
		var b = c as MonoBehaviour;
		if (b != null && notify) {
			if (b.awakeSent && b.isEnabled && b.gameObject.activeInHierarchy) Invoke(b, "OnDisable");
			if (b.awakeSent) Invoke(b, "OnDestroy");
			StopCoroutines(b);
		}
		c.destroyed = true;
		c.gameObject.components.Remove(c);
	}

	// ---------------------------------------------------------------- coroutines
	sealed class Routine {
		public MonoBehaviour owner;
		public Stack<IEnumerator> stack = new Stack<IEnumerator>();
		public Coroutine handle = new Coroutine();
		public float resumeAt = -1;
		public int waitFrame = -1;
		public bool endOfFrame;
		public Coroutine waitOn;
	}

	internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e) {
		if (!owner.gameObject.activeInHierarchy) {
			Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
			return new Coroutine { done = true };
		}
		var r = new Routine { owner = owner };
		r.stack.Push(e);
		routines.Add(r);
		Step(r);
		return r.handle;
	}

	internal static void StopCoroutines(MonoBehaviour owner) {
		foreach (Routine r in routines.Where(x => x.owner == (object)owner).ToList()) Finish(r);
	}

	static void Finish(Routine r) { r.handle.done = true; routines.Remove(r); }

	static void Step(Routine r) {
		while (true) {
			if (r.stack.Count == 0) { Finish(r); return; }
			IEnumerator top = r.stack.Peek();
			bool more;
			try { more = top.MoveNext(); } catch (Exception e) { LogException(e); Finish(r); return; }
			if (!routines.Contains(r)) return;
			if (!more) { r.stack.Pop(); continue; }
			object y = top.Current;
			if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
			if (y is Coroutine) { if (((Coroutine)y).done) continue; r.waitOn = (Coroutine)y; return; }
			if (y is WaitForSeconds) { r.resumeAt = Time.time + ((WaitForSeconds)y).seconds; return; }
			if (y is WaitForEndOfFrame) { r.endOfFrame = true; return; }
			r.waitFrame = Time.frameCount;
			return;
		}
	}

	static void ResumeRoutines(bool endOfFrame) {
		foreach (Routine r in routines.ToList()) {
			if (!routines.Contains(r)) continue;
			if (r.owner.destroyed) { Finish(r); continue; }
			if (r.endOfFrame != endOfFrame) continue;
			bool ready = r.endOfFrame || (r.waitOn != null ? r.waitOn.done
				: r.resumeAt >= 0 ? Time.time >= r.resumeAt - 1e-5f : Time.frameCount > r.waitFrame);
			if (!ready) continue;
			r.endOfFrame = false; r.waitOn = null; r.resumeAt = -1; r.waitFrame = -1;
			Step(r);
		}
	}
}

public class YieldInstruction { }
public sealed class Coroutine : YieldInstruction { internal bool done; }
public sealed class WaitForSeconds : YieldInstruction {
	internal readonly float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
public sealed class WaitForEndOfFrame : YieldInstruction { }
}
