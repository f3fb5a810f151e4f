/*
 * Steps through the boot, loading and menu scenes with simulated taps, drags and key presses. It
 * checks the loaded scene index, what is drawn, and MainMenu's actualScreen. ToMenu boots, waits
 * 1.5 s and asserts the menu is loaded, so the menu tests begin on its main screen. Tap points
 * come from ScreenOf on scene positions or from fixed pixel coordinates.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	public class MenuTests : EngineTest {
		static void ToMenu() {
			Start(Scenes.Boot);
			Run(1.5f);
			Assert.Equal(Scenes.Menu, Application.loadedLevel);
		}

		[Fact]
		public void BootLeadsThroughTheLoadingScreenToTheMenu() {
			Start(Scenes.Boot);
			Run(0.05f);
			Assert.Equal(Scenes.LoadingScene, Application.loadedLevel);
			Assert.True(Drawn("Loading_Screens/Loading_01"));
			Run(0.3f);
			Assert.Equal(Scenes.Menu, Application.loadedLevel);
		}

		[Fact]
		public void TheLoadingScreenShowsTheNewlyReachedLevelsPictureAndUnlocksIt() {
			Scenes.Register();
			// Starting the loading scene directly with levelId 5 must show picture 03, raise the
			// highest loading screen id to 3, and then load build index 5.
			WhatToLoad.levelId = 5;
			Engine.Start(Scenes.LoadingScene);
			Run(0.05f);
			Assert.True(Drawn("Loading_Screens/Loading_03"));
			Assert.Equal(3, PersistenceManager.GetMaxLoadingScreenIdFromOne());
			Run(0.3f);
			Assert.Equal(5, Application.loadedLevel);
		}

		[Fact]
		public void ButtonsTakeTheMenuToItsScreensAndOpenLinks() {
			ToMenu();
			var menu = Find<MainMenu>();
			Vector2 levels = ScreenOf(Scenes.LevelsPos);
			Tap(levels.x, levels.y);
			Assert.Equal(MenuScreen.levels, menu.actualScreen);
			GameObject[] previews = GameObject.FindGameObjectsWithTag("LevelPreview");
			Assert.Equal(Scenes.Levels, previews.Length);
			Run(1);
			// The previews after the first must show alphas 0.5 and 0, rounded to two places. Two
			// entries with one skipped means three previews in all.
			Assert.Equal(new[] { 0.5f, 0 }, previews.Skip(1).Select(p => (float)System.Math.Round(p.renderer.material.color.a, 2)).ToArray());
			Assert.Equal(1, menu.locked.color.a);
			// After unlocking from build index 5 and resetting the previews, a 360 pixel upward
			// drag must scroll the first preview up by more than a unit.
			PersistenceManager.UnlockNextLevel(5);
			menu.ResetPreviews();
			float top = previews[0].transform.position.y;
			Drag(new Vector2(640, 200), new Vector2(640, 560));
			Run(1);
			Assert.True(previews[0].transform.position.y > top + 1, "preview at " + previews[0].transform.position);
			// A tap near the bottom left corner returns to the main screen. The link is tapped
			// only after a further 1.5 s wait.
			Tap(15, 15);
			Assert.Equal(MenuScreen.main, menu.actualScreen);
			Run(1.5f);
			Vector2 facebook = ScreenOf(Scenes.FacebookPos);
			Tap(facebook.x, facebook.y);
			Assert.Contains("http://www.facebook.com/examplegamepage", Application.openedURLs);
			// A leftward drag across the main screen opens the About screen.
			Drag(new Vector2(900, 360), new Vector2(300, 360));
			Assert.Equal(MenuScreen.about, menu.actualScreen);
		}

		[Fact]
		public void EscapeOpensTheExitDialogWhoseNoClosesItAndYesQuits() {
			ToMenu();
			Key(KeyCode.Escape);
			Run(1);
			Assert.True(Drawn("ExitYes"));
			// The tap at x 704 must close the dialog. Once the dialog is reopened, the tap at x
			// 512 must request quitting.
			Tap(704, 360);
			Run(1);
			Assert.False(Drawn("ExitNo"));
			Key(KeyCode.Escape);
			Run(1);
			Tap(512, 360);
			Assert.True(Application.quitRequested);
		}

		[Fact]
		public void PlayWithNoProgressFadesAndLoadsTheFirstLevelThroughTheLoadingScene() {
			ToMenu();
			Vector2 play = ScreenOf(Scenes.PlayPos);
			Tap(play.x, play.y);
			Run(0.5f);
			Assert.True(Drawn("CameraFade"));
			Run(0.5f);
			Assert.Equal(Scenes.LoadingScene, Application.loadedLevel);
			Run(0.3f);
			Assert.Equal(Scenes.FirstLevel, Application.loadedLevel);
		}

		/// <summary>Taps a digit of the About screen's keypad: 7-9 at the bottom, 1-3 at the top.</summary>
		static void TapDigits(string code) {
			foreach (char c in code) {
				// Digits map to a 3 by 3 grid. For 5, col is 1 and row is 1, so the tap lands at
				// width/6 + width/3 = width/2 and at height*3/6 = height/2.
				int d = c - '0', col = (d - 1) % 3, row = (d - 1) / 3;
				Tap(Screen.width / 6f + col * Screen.width / 3f, Screen.height * (5 - 2 * row) / 6f);
			}
		}

		[Fact]
		public void TapCodesOnAboutUnlockResetAndToggleCheatsAndFps() {
			ToMenu();
			var menu = Find<MainMenu>();
			menu.SetActualScreen(MenuScreen.about);
			TapDigits("24328");
			// Each code is entered on a freshly set About screen. This one marks every level
			// finished and returns to the main screen, after which all three previews use their
			// level materials.
			Assert.Equal(Scenes.Levels, PersistenceManager.GetNumLevelsFinished());
			Assert.Equal(MenuScreen.main, menu.actualScreen);
			menu.SetActualScreen(MenuScreen.levels);
			Run(0.2f);
			var previews = GameObject.FindGameObjectsWithTag("LevelPreview").Select(p => p.renderer.sharedMaterial.name).ToArray();
			Assert.Equal(new[] { "Level1Preview", "Level2Preview", "Level3Preview" }, previews);

			menu.SetActualScreen(MenuScreen.about);
			TapDigits("335383");
			Assert.Equal(0, PersistenceManager.GetNumLevelsFinished());

			bool cheats = MainMenu.NorteZoCheatsEnabled;
			menu.SetActualScreen(MenuScreen.about);
			TapDigits("52389");
			Assert.Equal(!cheats, MainMenu.NorteZoCheatsEnabled);

			menu.SetActualScreen(MenuScreen.about);
			TapDigits("7469377");
			Run(0.1f);
			Assert.True(Drawn("fps enabled"));
		}
	}
}
