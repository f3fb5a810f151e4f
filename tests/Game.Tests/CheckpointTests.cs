/*
 * Integration tests that save a checkpoint through a trigger savepoint and reload it, either
 * through GUIController.RewindLevel or through the hero's death. Each test builds objects with
 * Engine.Build and Scenes and advances simulated time with Run or Engine.Frame. It then checks
 * what LevelSerializer restored: the hero's place and health, a spawned antifollower's type, level
 * and registration, the control lock and fade on death, and a ScriptedProcedure caught mid-delay.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>Savepoints and checkpoints and the player's death reload.</summary>
	public class CheckpointTests : EngineTest {
		/// <summary>
		/// Builds the savepoint inside Engine.Build with a trigger SphereCollider so the hero can
		/// pass into it. The object is returned so a test can see it destroyed afterwards.
		/// </summary>
		static GameObject Savepoint(Vector3 pos) {
			GameObject point = null;
			Engine.Build(() => {
				point = Scenes.Obj("Savepoint", pos);
				Scenes.Add<Savepoint>(point);
				var c = Scenes.Add<SphereCollider>(point);
				c.isTrigger = true;
			});
			return point;
		}

		static HeroController Hero() { return (HeroController)HeroController.playerHero.GetComponent(typeof(HeroController)); }

		[Fact]
		public void TouchingASavepointWritesTheCheckpointAndRewindBringsItBack() {
			HeroController hero = StartLevel();
			// Removes any earlier save so that the File.Exists check below proves this run wrote
			// the file.
			System.IO.File.Delete("lastCheckpoint.sav");
			HealthController health = hero.GetComponent<HealthController>();
			health.minHealthAfterLoad = 7;
			FollowerController follower = Find<FollowerController>();
			FollowerController spawned = Build(() => Scenes.Follower(new Vector3(-10, -8, 0), FollowerType.antifollower));
			Run(0.2f);
			spawned.GetComponent<LevelController>().IncreaseExp(3);
			GameObject point = Savepoint(new Vector3(6, 0, 0));
			hero.transform.position = new Vector3(6, 0, 0);
			Run(0.2f);
			Assert.True(System.IO.File.Exists("lastCheckpoint.sav"));
			// Unity-style null comparison: the savepoint object has been destroyed once it was
			// used.
			Assert.True(point == null);
			Assert.Equal(-1, PersistenceManager.GetLastStartedLevel_buildId());
			float savedHealth = health.actualHealth;
			Vector3 spawnedAt = spawned.transform.position;

			hero.transform.position = new Vector3(-8, 5, 0);
			health.ApplyDamage(2, follower.transform, 0);
			Assert.Equal(savedHealth - 2, health.actualHealth);
			int loads = 0;
			Engine.sceneLoaded = i => loads++;
			Camera.main.GetComponent<GUIController>().RewindLevel(false);
			// Counts scene loads through Engine.sceneLoaded and runs frames until at least two
			// loads have happened and deserialization has finished. The loop is capped at 300
			// frames, so the assertions below run against the restored scene.
			for (int i = 0; i < 300 && (loads < 2 || LevelSerializer.IsDeserializing); ++i) Engine.Frame();
			Assert.Equal(Scenes.FirstLevel, Application.loadedLevel);
			Assert.False(LevelSerializer.IsDeserializing);
			hero = Hero();
			Assert.True((hero.transform.position - new Vector3(6, 0, 0)).magnitude < 1.5f, "hero at " + hero.transform.position);
			Assert.InRange(hero.GetComponent<HealthController>().actualHealth, 7, 8);
			Assert.Null(Find<Savepoint>());
			FollowerController[] followers = (FollowerController[])Object.FindObjectsOfType(typeof(FollowerController));
			Assert.Equal(5, followers.Length);
			// Picks the follower nearest the spot where the spawned antifollower stood when the
			// save was made, then checks that its type, position, level and health were brought
			// back.
			FollowerController back = followers.OrderBy(f => Vector3.Distance(f.transform.position, spawnedAt)).First();
			Assert.Equal(FollowerType.antifollower, back.followerType);
			Assert.True((back.transform.position - spawnedAt).magnitude < 1, "spawned follower back at " + back.transform.position);
			Assert.Equal(2, back.GetComponent<LevelController>().actualLevel);
			Assert.Equal(5, back.GetComponent<HealthController>().actualHealth);
			// The restored antifollower is in activeAntifollowers exactly once, so the reload
			// added no second entry for it.
			Assert.Equal(1, GlobalUpdater.activeAntifollowers.Count(t => t == back.transform));
		}

		[Fact]
		public void ThePlayersDeathFadesOutAndReloadsTheCheckpoint() {
			HeroController hero = StartLevel();
			Build(() => Scenes.Follower(new Vector3(-10, -8, 0), FollowerType.follower));
			Savepoint(Vector3.zero);
			Run(0.2f);
			hero.transform.position = new Vector3(-8, 5, 0);
			hero.GetComponent<HealthController>().ApplyDamage(100, Find<FollowerController>().transform, 0);
			// One second after the fatal damage, controls are locked and a CameraFade is drawn.
			// The following 4.5 seconds cover the reload of the first level.
			Run(1);
			Assert.False(GlobalUpdater.PlayerControlsEnabled());
			Assert.True(Drawn("CameraFade"));
			Run(4.5f);
			Assert.Equal(Scenes.FirstLevel, Application.loadedLevel);
			hero = Hero();
			Assert.True(hero.transform.position.magnitude < 1.5f);
			Assert.True(hero.GetComponent<HealthController>().actualHealth > 0);
			Assert.True(GlobalUpdater.PlayerControlsEnabled());
			Assert.Equal(5, Object.FindObjectsOfType(typeof(FollowerController)).Length);
		}

		[Fact]
		public void AProcedureSavedDuringItsDelayRunsItsRestOnceAfterLoading() {
			Scenes.Register();
			CountingExternalEvent external = null;
			ScriptedProcedure procedure = null;
			Engine.RegisterScene(Scenes.FirstLevel, "Level1", () => {
				Scenes.LevelCore();
				external = Scenes.Add<CountingExternalEvent>(Scenes.Obj("External", new Vector3(30, 45, 0)));
				procedure = Scenes.Add<ScriptedProcedure>(Scenes.Obj("Procedure", new Vector3(30, 50, 0)));
				procedure.events = new[] { new C_ScriptedEvent { eventType = ScriptingEventType.delay, duration = 2 },
					new C_ScriptedEvent { eventType = ScriptingEventType.executeExternalEvent, singleTarget = external.transform } };
			});
			Engine.Start(Scenes.FirstLevel);
			Run(0.5f);
			procedure.Execute(true);
			// The save lands about 0.2 s into the procedure's 2-second delay, since Execute ran
			// just before and Run(0.2f) follows.
			Savepoint(HeroController.playerHero.position);
			Run(0.2f);
			Camera.main.GetComponent<GUIController>().RewindLevel(false);
			Run(1.5f);
			// After the rewind, 1.5 s is not enough to reach the external event. Two more seconds
			// are, and the event is counted exactly once.
			Assert.Equal(0, external.executed);
			Run(2);
			Assert.Equal(1, external.executed);
		}
	}
}
