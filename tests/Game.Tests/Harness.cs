using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
	/// <summary>Each test starts the engine stand-in afresh, with its own PlayerPrefs file.</summary>
	public abstract class EngineTest {
		protected EngineTest() {
			Engine.Reset();
			Debug.output = TextWriter.Null;
			PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt");
			PlayerPrefs.DeleteAll();
		}
	}
}
