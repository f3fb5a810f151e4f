/*
 * Checks PersistenceManager's level progress and build-tagged save values against eight scenes
 * registered with empty loaders.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests {
	public class PersistenceTests : EngineTest {
		[Fact]
		public void FinishingALevelUnlocksTheNextAndNeverLowersTheCount() {
			for (int i = 0; i < 8; ++i) Engine.RegisterScene(i, "scene" + i, () => { });
			PersistenceManager.UnlockNextLevel(5);
			// Unlocking from build index 5 counts 3 finished levels, and a later unlock from index
			// 3 leaves that count unchanged.
			Assert.Equal(3, PersistenceManager.GetNumLevelsFinished());
			PersistenceManager.UnlockNextLevel(3);
			Assert.Equal(3, PersistenceManager.GetNumLevelsFinished());
		}

		[Fact]
		public void ASaveFromAnotherBuildFallsBackToTheLastPlayedLevel() {
			for (int i = 0; i < 8; ++i) Engine.RegisterScene(i, "scene" + i, () => { });
			PersistenceManager.SetLastStartedLevel_buildId(6);
			PersistenceManager.SetLastPlayedLevel_buildId(4);
			Assert.Equal(6, PersistenceManager.GetLastStartedLevel_buildId());
			// Writing 8 as lastSaveBuildVersion makes the started-level getter return the last
			// played level, 4, instead of 6.
			PlayerPrefs.SetInt("lastSaveBuildVersion", 8);
			Assert.Equal(4, PersistenceManager.GetLastStartedLevel_buildId());
		}
	}
}
