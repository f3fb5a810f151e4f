// Stand-in for the Unity engine: time, input (set by the host), screen, application and scene
// loading, PlayerPrefs kept in a file, Resources giving blank placeholders, layers, logging,
// the immediate-mode GUI (its draw calls are kept for the host to print), gizmos and audio.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

public static class Time {
	static float frameDelta, unscaled;
	internal static bool inFixedStep;
	public static float time, realtimeSinceStartup, timeScale = 1, fixedDeltaTime = 0.02f;
	public static int frameCount;
	public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
	public static float unscaledDeltaTime { get { return unscaled; } }
	internal static void Advance(float dt) {
		unscaled = dt; frameDelta = dt * timeScale;
		time += frameDelta; realtimeSinceStartup += dt; ++frameCount;
	}
	internal static void Reset() { time = realtimeSinceStartup = frameDelta = unscaled = 0; timeScale = 1; frameCount = 0; }
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
public struct Touch {
	public int fingerId;
	public Vector2 position;
	public TouchPhase phase;
}

public enum KeyCode {
	None, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
	A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, PageUp = 280, PageDown = 281, Menu = 319
}

/// <summary>Input as the host sets it before each frame; touches also move the mouse, as on a device.</summary>
public static class Input {
	static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
	static Vector3 mouse;
	static bool mouseHeld;
	static Touch[] touches = new Touch[0];
	public static Vector3 mousePosition { get { return touches.Length > 0 ? (Vector3)touches[0].position : mouse; } }
	public static bool GetMouseButton(int button) { return button == 0 && (mouseHeld || touches.Length > 0); }
	public static bool GetKey(KeyCode key) { return held.Contains(key); }
	public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
	public static int touchCount { get { return touches.Length; } }
	public static Touch GetTouch(int i) { return touches[i]; }

	// host calls
	public static void SetMouse(Vector2 position, bool pressed) { mouse = position; mouseHeld = pressed; }
	public static void SetKey(KeyCode key, bool pressed) { if (pressed) held.Add(key); else held.Remove(key); }
	public static void SetTouches(params Touch[] now) { touches = now; }
	internal static void BeginFrame() { down.Clear(); foreach (KeyCode k in held) if (!before.Contains(k)) down.Add(k); }
	internal static void EndFrame() { before.Clear(); before.UnionWith(held); wasMouseHeld = GetMouseButton(0); }
	internal static bool wasMouseHeld;
	internal static void Reset() { held.Clear(); before.Clear(); down.Clear(); mouse = Vector3.zero; mouseHeld = wasMouseHeld = false; touches = new Touch[0]; }
}

public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

public static class Screen {
	public static int width = 1280, height = 720, sleepTimeout = SleepTimeout.SystemSetting;
	public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
}

public static class Application {
	public static bool isPlaying = true;
	public static int targetFrameRate = -1, loadedLevel;
	public static int levelCount { get { return Engine.sceneCount; } }
	public static string loadedLevelName { get { return Engine.sceneNames.ElementAtOrDefault(loadedLevel); } }
	public static void LoadLevel(int index) { Engine.RequestLoad(index); }
	public static readonly List<string> openedURLs = new List<string>();
	public static bool quitRequested;
	public static void OpenURL(string url) { openedURLs.Add(url); }
	public static void Quit() { quitRequested = true; }
	internal static void Reset() { isPlaying = true; targetFrameRate = -1; loadedLevel = 0; openedURLs.Clear(); quitRequested = false; }
}

/// <summary>Kept in a plain file (key, type, value a line) so progress survives a restart.</summary>
public static class PlayerPrefs {
	static Dictionary<string, string> values;
	static string file = "PlayerPrefs.txt";
	/// <summary>Where the host keeps the prefs; read anew when set.</summary>
	public static string path { get { return file; } set { file = value; values = null; } }
	static Dictionary<string, string> Values {
		get {
			if (values == null) {
				values = new Dictionary<string, string>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file)) {
						int tab = line.IndexOf('\t');
						if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
			}
			return values;
		}
	}
	static void Save() { File.WriteAllLines(file, Values.Select(p => p.Key + "\t" + p.Value)); }
	public static IEnumerable<string> keys { get { return Values.Keys.ToList(); } }
	public static int GetInt(string key) { return GetInt(key, 0); }
	public static int GetInt(string key, int defaultValue) {
		string v; int i;
		return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
	}
	public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
	public static void DeleteAll() { Values.Clear(); Save(); }
}

public static class Resources {
	static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
	/// <summary>Host call: serves <paramref name="asset"/> at <paramref name="path"/>, as a Resources folder would.</summary>
	public static void Add(string path, Object asset) { assets[path] = asset; }
	internal static void Reset() { assets.Clear(); }
	/// <summary>The asset the host put at the path; else a blank placeholder of the asked type,
	/// named after the path, or none for a missing prefab.</summary>
	public static Object Load(string path, Type type) {
		Object found;
		if (assets.TryGetValue(path, out found) && type.IsInstanceOfType(found)) return found;
		if (type == typeof(GameObject)) return null;
		var o = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, type == typeof(Texture) || type == typeof(Texture2D) ? new object[] { 1, 1 } : new object[0]);
		o.name = path;
		return o;
	}
	public static void UnloadAsset(Object asset) { asset.destroyed = true; }
}

public static class LayerMask {
	static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
		"Terrain", "Rocks", "Player", "NoCollission", "WithFollowersAndPlayer" };
	public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
}

public static class Debug {
	/// <summary>Where the log goes; the host may change it.</summary>
	public static TextWriter output = Console.Out;
	public static void Log(object message) { output.WriteLine(message); }
}

public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
public class GUIStyle { }

public class Event {
	public Vector2 mousePosition;
	public int clickCount;
	public static Event current;
}

/// <summary>One thing OnGUI drew this frame.</summary>
public sealed class GUIDrawCall {
	public string kind, content;
	public Rect rect;
	public Color color;
	public int depth;
	public override string ToString() { return string.Format("{0} {1} \"{2}\" {3} depth {4}", kind, rect, content, color, depth); }
}

/// <summary>Immediate-mode GUI: it keeps the frame's draw calls; a button is clicked when the
/// mouse button is released inside it.</summary>
public static class GUI {
	public static Color color = Color.white;
	public static int depth;
	public static readonly List<GUIDrawCall> drawCalls = new List<GUIDrawCall>();
	static Vector2 lastMouse;
	static bool released;
	static int clicks;
	static float lastClick = -10;
	/// <summary>Releases this close together in time count as one double (or triple...) click.</summary>
	const float DoubleClickTime = 0.5f;
	internal static void BeginFrame() {
		drawCalls.Clear();
		bool held = Input.GetMouseButton(0);
		Vector3 m = Input.mousePosition;
		if (held) lastMouse = new Vector2(m.x, Screen.height - m.y);
		released = Input.wasMouseHeld && !held;
		if (released) { clicks = Time.realtimeSinceStartup - lastClick <= DoubleClickTime ? clicks + 1 : 1; lastClick = Time.realtimeSinceStartup; }
		Event.current = new Event { mousePosition = held || released ? lastMouse : new Vector2(m.x, Screen.height - m.y), clickCount = released ? clicks : 0 };
	}
	/// <summary>Each script's OnGUI starts with the default colour and depth.</summary>
	internal static void BeginScript() { color = Color.white; depth = 0; }
	internal static void Reset() { drawCalls.Clear(); color = Color.white; depth = 0; released = false; clicks = 0; lastClick = -10; }
	static void Record(string kind, Rect r, string content) {
		drawCalls.Add(new GUIDrawCall { kind = kind, rect = r, content = content, color = color, depth = depth });
	}
	public static void Label(Rect r, string text) { Record("Label", r, text); }
	public static void DrawTexture(Rect r, Texture t, ScaleMode mode) { DrawTexture(r, t, mode, true); }
	public static void DrawTexture(Rect r, Texture t, ScaleMode mode, bool alphaBlend) { Record("Texture", r, t != null ? t.name : ""); }
	public static bool Button(Rect r, string text) { Record("Button", r, text); return Clicked(r); }
	public static bool Button(Rect r, Texture t, GUIStyle style) { Record("Button", r, t != null ? t.name : ""); return Clicked(r); }
	static bool Clicked(Rect r) { return released && r.Contains(lastMouse); }
}

public static class Gizmos {
	public static Color color;
	public static void DrawLine(Vector3 from, Vector3 to) { }
	public static void DrawWireSphere(Vector3 center, float radius) { }
}

public class AudioClip : Object {
	public float length = 1;
}

public enum AudioRolloffMode { Logarithmic, Linear, Custom }
public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

/// <summary>Plays silently: it is playing for its clip's length (unless it loops).</summary>
public class AudioSource : Behaviour {
	public AudioClip clip;
	float vol = 1;
	/// <summary>Kept within 0..1, as the engine keeps it.</summary>
	public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
	public float pitch = 1, pan, panLevel = 1, spread, dopplerLevel = 1, minDistance = 1, maxDistance = 500, time;
	public int priority = 128;
	public bool loop, playOnAwake = true, bypassEffects, ignoreListenerPause, ignoreListenerVolume;
	public AudioRolloffMode rolloffMode;
	public AudioVelocityUpdateMode velocityUpdateMode;
	[NonSerialized] bool playing, paused;
	public static readonly List<AudioClip> playedAtPoint = new List<AudioClip>();
	public bool isPlaying { get { return playing && !paused; } }
	/// <summary>Starts the clip from its start, or resumes it where it was paused.</summary>
	public void Play() { if (!(playing && paused)) time = 0; playing = clip != null; paused = false; }
	public void Stop() { playing = paused = false; time = 0; }
	public void Pause() { paused = true; }
	public void PlayOneShot(AudioClip c) { }
	public static void PlayClipAtPoint(AudioClip c, Vector3 position) { PlayClipAtPoint(c, position, 1); }
	public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { playedAtPoint.Add(c); }
	internal void Advance(float dt) {
		if (!playing || paused || !enabled) return;
		time += dt * Mathf.Abs(pitch);
		if (time < clip.length) return;
		if (loop) time -= clip.length; else { playing = false; time = 0; }
	}
}
}
