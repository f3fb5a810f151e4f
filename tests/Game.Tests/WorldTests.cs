/*
 * Drives gameplay through the engine test harness: each test starts a level, adds objects inside
 * Build or Engine.Build, advances simulated time with Run or Engine.Frame, then checks component
 * state, the recorded GUI.drawCalls, played audio and loaded scenes. Button and Click let the
 * pause-menu tests find the latest draw of a textured button and tap its centre.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>Health and damage, the in-level GUI and waypoint movement.</summary>
	public class WorldTests : EngineTest {
		[Fact]
		public void HazardsLowerHealthHealsRaiseItAndAutohealRegenerates() {
			HeroController hero = StartLevel();
			HealthController health = hero.GetComponent<HealthController>();
			// The exact health values asserted below depend on this 0; regeneration is only
			// checked after it becomes 1.
			health.timeToHeal1Hp = 0;
			GameObject area = Build(() => {
				GameObject a = Zone("DamageArea", hero.transform.position, 2);
				Scenes.Add<DamageArea>(a).killOnExitOnWrongSide = false;
				return a;
			});
			Run(0.7f);
			// Health then goes 4, 2 after thorns, 5 after healing 3, 7 after a powerup worth 2,
			// and 4 after taking 3 damage.
			Assert.Equal(4, health.actualHealth);
			// The area is removed first so the next drop comes from the thorns alone.
			Object.Destroy(area);
			Engine.Build(() => {
				var thorns = Scenes.Add<Thorns>(Zone("Thorns", hero.transform.position, 2));
				thorns.sounds = new[] { Scenes.Clip("Ouch") };
			});
			Run(0.1f);
			Assert.Equal(2, health.actualHealth);

			Engine.Build(() => {
				// Raised 3 units but sized 4, so the zone still covers the hero.
				var heal = Scenes.Add<HealOnContact>(Zone("Heal", hero.transform.position + new Vector3(0, 3, 0), 4));
				heal.hpRestored = 3;
			});
			Run(0.1f);
			Assert.Equal(5, health.actualHealth);
			Engine.Build(() => Scenes.Add<Powerup>(Zone("Powerup", hero.transform.position, 3)).powerupValue = 2);
			Run(0.1f);
			Assert.Equal(7, health.actualHealth);

			health.timeToHeal1Hp = 1;
			health.ApplyDamage(3, hero.transform, 0);
			Run(0.5f);
			Assert.Equal(4, health.actualHealth);
			Run(2);
			// With timeToHeal1Hp at 1, two seconds leave room to regain at least one point.
			Assert.True(health.actualHealth > 4);

			GameObject crushed = Build(() => {
				GameObject t = Zone("CrushedThorns", new Vector3(-20, 10, 0), 1);
				Scenes.Add<Thorns>(t).crushSound = new AudioClip[0];
				var rock = Scenes.Obj("Rock", new Vector3(-20, 10, 0));
				rock.tag = "Rock";
				Scenes.Add<SphereCollider>(rock);
				Scenes.Body(rock, 1, 0);
				return t;
			});
			Run(0.1f);
			// Unity's overloaded == reports a destroyed object as null, so this checks that the
			// rock landing on the thorns removed them.
			Assert.True(crushed == null);
		}

		[Fact]
		public void ADeathLeavesItsBurstAndPlaysItsSound() {
			StartLevel();
			HealthController victim = Build(() => {
				HealthController h = Scenes.Follower(new Vector3(20, 20, 0), FollowerType.antifollower).GetComponent<HealthController>();
				h.deathPrefab = Scenes.Prefab("DeathBurst", g => Scenes.Add<ParticleSystem>(g));
				h.deathSound = Scenes.Clip("Death");
				return h;
			});
			Run(0.1f);
			// 100 damage is meant to be lethal, so the death effects must follow.
			victim.ApplyDamage(100, HeroController.playerHero, 0);
			Run(0.1f);
			// Unity names instantiated copies with a "(Clone)" suffix.
			Assert.NotNull(GameObject.Find("DeathBurst(Clone)"));
			Assert.Contains(AudioSource.playedAtPoint, c => c.name == "Death");
		}

		/// <summary>
		/// LastOrDefault takes the most recent draw, and gives null when nothing matching was
		/// drawn, which the Assert.Null checks rely on.
		/// </summary>
		static GUIDrawCall Button(string texture) { return GUI.drawCalls.LastOrDefault(c => c.kind == "Button" && c.content == texture); }

		static void Click(GUIDrawCall button) {
			Rect r = button.rect;
			// GUI rects measure y from the top but Tap takes y from the bottom, so a rect at y 10
			// with height 20 on a 480-pixel screen is tapped at y 460.
			Tap(r.x + r.width / 2, Screen.height - (r.y + r.height / 2));
		}

		[Fact]
		public void ThePauseMenuPausesTheGameAndClosesWhenAnActionIsChosen() {
			HeroController hero = StartLevel();
			hero.audio.clip = Scenes.Clip("Hum", 100);
			hero.audio.Play();
			Run(0.5f);
			Click(Button("Pause"));
			Run(1);
			Assert.Equal(0, Time.timeScale);
			Assert.False(hero.audio.isPlaying);
			// The open menu's button position is kept so the closing slide can be compared against
			// it.
			float openY = Button("Pause").rect.y;
			Assert.NotNull(Button("Exit"));

			Click(Button("Exit"));
			Assert.Equal(1, Time.timeScale);
			Assert.True(hero.audio.isPlaying);
			// A time past 0.5 shows the hum resumed where it paused rather than restarting.
			Assert.True(hero.audio.time > 0.5f, "resumed at " + hero.audio.time);
			Run(0.5f);
			Assert.True(Button("Pause").rect.y < openY);
			var loads = new System.Collections.Generic.List<int>();
			// Records the scenes that Exit loads once its delay passes.
			Engine.sceneLoaded = loads.Add;
			Run(1);
			Assert.Equal(new[] { Scenes.LoadingScene, Scenes.Menu }, loads);
		}

		[Fact]
		public void EscapeOpensTheMenuCutscenesShowBarsTutorialsShowTheirPictureAndFpsShows() {
			HeroController hero = StartLevel();
			Key(KeyCode.Escape);
			Run(1);
			Assert.NotNull(Button("Rewind"));
			Key(KeyCode.Escape);
			Run(1.5f);
			Assert.Null(Button("Rewind"));

			// With controls off, two full-width bars between 10% and 20% of screen height are
			// expected.
			GlobalUpdater.instance.playerControlsEnabled = false;
			Run(3);
			Assert.Equal(2, GUI.drawCalls.Count(c => c.kind == "Texture" && c.rect.width == Screen.width && c.rect.height > Screen.height * 0.1f && c.rect.height < Screen.height * 0.2f));
			GlobalUpdater.instance.playerControlsEnabled = true;

			Engine.Build(() => Scenes.Add<TextureInGUI>(Zone("Tutorial", hero.transform.position, 3)).texture = Scenes.Tex("TutorialPicture", 256, 128));
			Run(2);
			Assert.True(Drawn("TutorialPicture"));
			Engine.Build(() => Scenes.Add<TextureInGUI>(Zone("TallTutorial", hero.transform.position, 3)).texture = Scenes.Tex("TallPicture", 128, 256));
			Run(2);
			// The tall picture is drawn at its own 128 by 256 size.
			Assert.Contains(GUI.drawCalls, c => c.content == "TallPicture" && c.rect.width == 128 && c.rect.height == 256);

			MainMenu.showFpsEnabled = true;
			Run(1);
			// The fps label's text must parse as a number above 50.
			Assert.Contains(GUI.drawCalls, c => c.kind == "Label" && float.Parse(c.content) > 50);
		}

		[Fact]
		public void MoversGoFromWaypointToWaypointWaitingAndCycling() {
			StartLevel();
			Waypoint a = null, b = null;
			SimpleMovement mover = null;
			OnSpotMovement floater = null;
			Engine.Build(() => {
				a = Scenes.Add<Waypoint>(Scenes.Obj("A", new Vector3(20, 20, 0)));
				b = Scenes.Add<Waypoint>(Scenes.Obj("B", new Vector3(28, 20, 0)));
				b.timeToMoveOn = 1;
				a.speedKoef = b.speedKoef = 1;
				var go = Scenes.Obj("Mover", new Vector3(20, 14, 0));
				mover = Scenes.Add<SimpleMovement>(go);
				Scenes.Body(go, 1, 0);
				go.GetComponent<ScriptedMovementController>().waypoints = new[] { a, b };
				var f = Scenes.Obj("Floater", new Vector3(40, 40, 0));
				floater = Scenes.Add<OnSpotMovement>(f);
				Scenes.Body(f, 1, 1);
			});
			float Dist(Waypoint w) { return Vector3.Distance(mover.transform.position, w.transform.position); }
			bool reachedB = false, backAtA = false;
			// At most 900 frames; the loop stops once the mover, after coming within 2 units of B,
			// is back within 2 units of A.
			for (int i = 0; i < 900 && !backAtA; ++i) {
				Engine.Frame();
				reachedB |= Dist(b) < 2;
				backAtA = reachedB && Dist(a) < 2;
			}
			Assert.True(backAtA);
			// The floater must stay within 3 units of its start yet have moved a little.
			Assert.True(Vector3.Distance(floater.transform.position, new Vector3(40, 40, 0)) < 3);
			Assert.True(Vector3.Distance(floater.transform.position, new Vector3(40, 40, 0)) > 0.01f);

			var movers = Scenes.Obj("Movers", Vector3.zero);
			FollowerController follower = Build(() => Scenes.Follower(new Vector3(-5, 5, 0), FollowerType.antifollower));
			follower.transform.parent = movers.transform;
			// The event targets only the parent, so the assertion shows the waypoints reach its
			// child follower.
			new C_AssignMovementEvent { targets = new[] { movers }, waypoints = new[] { a } }.Execute();
			Assert.Same(a, follower.GetComponent<ScriptedMovementController>().waypoints[0]);
		}
	}
}
