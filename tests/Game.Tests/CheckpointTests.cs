using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>Savepoints and checkpoints (J12) and the player's death reload (J11's end).</summary>
	public class CheckpointTests : EngineTest {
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
			System.IO.File.Delete("lastCheckpoint.sav");
			HealthController health = hero.GetComponent<HealthController>();
			health.minHealthAfterLoad = 7;
			FollowerController follower = Find<FollowerController>();
			GameObject point = Savepoint(new Vector3(6, 0, 0));
			hero.transform.position = new Vector3(6, 0, 0);
			Run(0.2f);
			Assert.True(System.IO.File.Exists("lastCheckpoint.sav"));
			Assert.True(point == null);
			Assert.Equal(-1, PersistenceManager.GetLastStartedLevel_buildId());
			float savedHealth = health.actualHealth;

			hero.transform.position = new Vector3(-8, 5, 0);
			health.ApplyDamage(2, follower.transform, 0);
			Assert.Equal(savedHealth - 2, health.actualHealth);
			Camera.main.GetComponent<GUIController>().RewindLevel(false);
			Run(1.5f);
			Assert.Equal(Scenes.FirstLevel, Application.loadedLevel);
			Assert.False(LevelSerializer.IsDeserializing);
			hero = Hero();
			Assert.True((hero.transform.position - new Vector3(6, 0, 0)).magnitude < 1.5f, "hero at " + hero.transform.position);
			Assert.InRange(hero.GetComponent<HealthController>().actualHealth, 7, 8);
			Assert.Null(Find<Savepoint>());
			Assert.Equal(4, Object.FindObjectsOfType(typeof(FollowerController)).Length);
		}

		[Fact]
		public void ThePlayersDeathFadesOutAndReloadsTheCheckpoint() {
			HeroController hero = StartLevel();
			Savepoint(Vector3.zero);
			Run(0.2f);
			hero.transform.position = new Vector3(-8, 5, 0);
			hero.GetComponent<HealthController>().ApplyDamage(100, Find<FollowerController>().transform, 0);
			Run(1);
			Assert.False(GlobalUpdater.PlayerControlsEnabled());
			Assert.True(Drawn("CameraFade"));
			Run(4.5f);
			Assert.Equal(Scenes.FirstLevel, Application.loadedLevel);
			hero = Hero();
			Assert.True(hero.transform.position.magnitude < 1.5f);
			Assert.True(hero.GetComponent<HealthController>().actualHealth > 0);
			Assert.True(GlobalUpdater.PlayerControlsEnabled());
		}
	}
}
