using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
	/// <summary>Each test starts the engine stand-in afresh, with its own PlayerPrefs file.</summary>
	public abstract class EngineTest : System.IDisposable {
		protected EngineTest() {
			Engine.Reset();
			ResetStatics();
			Debug.output = TextWriter.Null;
			PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt");
			PlayerPrefs.DeleteAll();
		}

		/// <summary>No script threw while the test ran (the engine logs such throws and goes on).</summary>
		public void Dispose() {
			Assert.True(Engine.exceptions.Count == 0, string.Join("\n", Engine.exceptions));
		}

		/// <summary>The game's static fields as the program starts, put back before each test.</summary>
		static readonly Dictionary<FieldInfo, object> statics = typeof(MainMenu).Assembly.GetTypes()
			.Where(t => !t.IsGenericTypeDefinition)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsLiteral && !f.IsInitOnly)
			.ToDictionary(f => f, f => f.GetValue(null));

		static void ResetStatics() {
			foreach (KeyValuePair<FieldInfo, object> s in statics) s.Key.SetValue(null, s.Value);
		}

		protected static void Run(float seconds) { Engine.Run(seconds); }

		/// <summary>Registers the example's scenes and starts scene <paramref name="scene"/>.</summary>
		protected static void Start(int scene) {
			Scenes.Register();
			Engine.Start(scene);
		}

		/// <summary>Starts the example's first level and gives its player hero a moment to settle.</summary>
		protected static HeroController StartLevel() {
			Start(Scenes.FirstLevel);
			Run(0.5f);
			return (HeroController)HeroController.playerHero.GetComponent(typeof(HeroController));
		}

		/// <summary>Makes objects as a scene load does (see Engine.Build) and returns what it made.</summary>
		protected static T Build<T>(System.Func<T> build) {
			T made = default(T);
			Engine.Build(() => made = build());
			return made;
		}

		/// <summary>A spherical trigger zone.</summary>
		protected static GameObject Zone(string name, Vector3 pos, float radius) {
			var zone = Scenes.Obj(name, pos);
			var c = Scenes.Add<SphereCollider>(zone);
			c.isTrigger = true;
			c.radius = radius;
			return zone;
		}

		protected static int Count(string name) {
			return ((GameObject[])Object.FindObjectsOfType(typeof(GameObject))).Count(g => g.name == name);
		}

		/// <summary>A press and release at a screen point, as a finger tap.</summary>
		protected static void Tap(float x, float y) {
			Input.SetMouse(new Vector2(x, y), true);
			Run(0.1f);
			Input.SetMouse(new Vector2(x, y), false);
			Run(0.1f);
		}

		protected static void Drag(Vector2 from, Vector2 to) {
			for (int i = 0; i <= 10; ++i) { Input.SetMouse(Vector2.Lerp(from, to, i / 10f), true); Engine.Frame(); }
			Input.SetMouse(to, false);
			Run(0.1f);
		}

		protected static void Key(KeyCode key) {
			Input.SetKey(key, true); Engine.Frame();
			Input.SetKey(key, false); Engine.Frame();
		}

		/// <summary>The screen point where the main camera sees a world point.</summary>
		protected static Vector2 ScreenOf(Vector3 world) {
			Vector3 v = Camera.main.WorldToViewportPoint(world);
			return new Vector2(v.x * Screen.width, v.y * Screen.height);
		}

		protected static bool Drawn(string content) { return GUI.drawCalls.Any(c => c.content == content); }

		protected static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }
	}
}
