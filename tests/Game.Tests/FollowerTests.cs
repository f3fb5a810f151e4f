/*
 * Exercises follower creatures in a running first level: joining and following the hero, being
 * flung, picking and killing enemies, eating food and levelling up. Further tests cover zones that
 * turn, guard or repel followers, hatching eggs, generators with their caps, a manager that culls
 * to make room, off-screen switch-off, and springs that pin a creature. Each test builds its
 * creatures with Build or Engine.Build after StartLevel. It then advances simulated time with Run
 * or Engine.Frame before checking positions, tags, health and counts. Many tests turn off one or
 * both sides' attacking through GlobalUpdater.instance so only the behavior under test decides the
 * result.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>Followers join and follow, fights and levels, spawning and culling.</summary>
	public class FollowerTests : EngineTest {
		/// <summary>
		/// Only followerType follower counts, which leaves out the antifollowers the tests add as
		/// enemies.
		/// </summary>
		static FollowerController[] Followers() {
			return ((FollowerController[])Object.FindObjectsOfType(typeof(FollowerController)))
				.Where(f => f.followerType == FollowerType.follower).ToArray();
		}

		[Fact]
		public void FollowersInTheInfluenceJoinTheHeroAndFollowItAndAFlingSendsThem() {
			HeroController hero = StartLevel();
			Run(0.5f);
			FollowerController[] followers = Followers();
			Assert.Equal(3, followers.Length);
			Assert.All(followers, f => Assert.True(f.GetMyHero() == hero));

			// Holding the mouse 12 world units right of the hero for 1.5 s must carry it past x 8.
			// After release every follower must be back inside its influence radius.
			Input.SetMouse(ScreenOf(hero.transform.position + new Vector3(12, 0, 0)), true);
			Run(1.5f);
			Input.SetMouse(Vector2.zero, false);
			Run(1.5f);
			Assert.True(hero.transform.position.x > 8);
			Assert.All(followers, f => Assert.True(Vector3.Distance(f.transform.position, hero.transform.position) < hero.GetInfluenceRadius()));

			Vector2 center = ScreenOf(hero.transform.position);
			// Seven frames drag from the hero's screen point upward in 60-pixel steps, 360 pixels
			// in all, before the release. The test expects a fling offset of 6 world units up, and
			// the followers on average more than 1 above the hero.
			for (int i = 0; i <= 6; ++i) {
				Input.SetMouse(center + new Vector2(0, 60 * i), true);
				Engine.Frame();
			}
			Input.SetMouse(Vector2.zero, false);
			Run(0.4f);
			Assert.Equal(6, HeroController.relativeFlingPosition_World.y, 2);
			Assert.True(followers.Average(f => f.transform.position.y) > hero.transform.position.y + 1);

			// With cheats on, two taps 8 units below the hero must record a double-click world
			// point within 1 unit of the spot.
			MainMenu.NorteZoCheatsEnabled = true;
			Vector3 spot = hero.transform.position + new Vector3(0, -8, 0);
			Tap(ScreenOf(spot).x, ScreenOf(spot).y);
			Tap(ScreenOf(spot).x, ScreenOf(spot).y);
			Assert.True((HeroController.lastDoubleclickWorldPos - spot).magnitude < 1, "double tap at " + HeroController.lastDoubleclickWorldPos);
		}

		[Fact]
		public void ThePlayerSteersACreatureDirectly() {
			StartLevel();
			FollowerController_Player creature = Build(() => Scenes.PlayerCreature(new Vector3(0, 5, 0)));
			Run(0.2f);
			// Holding the mouse over (-10, 5) for 2 s must steer the creature from x 0 past x -6.
			Input.SetMouse(ScreenOf(new Vector3(-10, 5, 0)), true);
			Run(2);
			Assert.True(creature.transform.position.x < -6, "creature at " + creature.transform.position);
		}

		[Fact]
		public void FollowersKillAnEnemyTheySeeAndTheKillerLevelsUp() {
			HeroController hero = StartLevel();
			FollowerController enemy = Build(() => Scenes.Follower(new Vector3(3, 4, 0), FollowerType.antifollower));
			enemy.GetComponent<HealthController>().numExpToKiller = 3;
			enemy.GetComponent<HealthController>().timeToHeal1Hp = 0;
			Run(8);
			Assert.True(enemy == null);
			// Single requires exactly one follower to have reached level 2 from the kill. That
			// level is expected to bring maxHealth 5, collider radius 0.45 and the level-2 head
			// model.
			FollowerController killer = Followers().Single(f => f.GetComponent<LevelController>().actualLevel == 2);
			Assert.Equal(5, killer.GetComponent<HealthController>().maxHealth);
			Assert.Equal(0.45f, killer.GetComponent<SphereCollider>().radius, 3);
			Assert.NotNull(killer.transform.Find("Head/HeadModel2(Clone)"));
		}

		[Fact]
		public void AFreeFollowerBitesAnIdleEnemyAgainAndAgainUntilItDies() {
			StartLevel();
			// With antifollowers' attacking off, the enemy never fights back, so only the
			// follower's bites can take its 3 health to zero.
			GlobalUpdater.instance.antifollowersAttackingEnabled = false;
			FollowerController enemy = Build(() => {
				Scenes.Follower(new Vector3(-20, 10, 0), FollowerType.follower);
				FollowerController e = Scenes.Follower(new Vector3(-17, 10, 0), FollowerType.antifollower);
				HealthController h = e.GetComponent<HealthController>();
				h.maxHealth = h.startHealth = 3;
				h.timeToHeal1Hp = 0;
				return e;
			});
			// The camera is freed and placed between the two at x -18 so both stay on screen;
			// off-screen followers are switched off, as a test below shows.
			GlobalUpdater.instance.cameraFixed = false;
			Camera.main.transform.position = new Vector3(-18, 10, -10);
			Run(10);
			Assert.True(enemy == null);
		}

		[Fact]
		public void FollowersGoForFoodTheySeeAndEatIt() {
			StartLevel();
			GameObject food = Build(() => {
				var f = Scenes.Obj("Food", new Vector3(4, -4, 0));
				Scenes.Visual(f, "Food");
				Scenes.Add<SphereCollider>(f);
				Scenes.Add<HealthController>(f).timeToHeal1Hp = 0;
				Scenes.Add<Food>(f);
				return f;
			});
			Run(8);
			Assert.True(food == null);
		}

		[Fact]
		public void AFollowerTakesTheNearestEnemyInRange() {
			HeroController hero = StartLevel();
			// Probability 0 keeps the hero out of the choice, leaving only the two antifollowers.
			FollowerController.attackHeroFirstProbability = 0;
			FollowerController far = null, near = null, watcher = null;
			Engine.Build(() => {
				far = Scenes.Follower(new Vector3(-6, -6, 0), FollowerType.antifollower);
				near = Scenes.Follower(new Vector3(-2, -6, 0), FollowerType.antifollower);
				watcher = Scenes.Follower(new Vector3(0, -6, 0), FollowerType.follower);
			});
			GlobalUpdater.instance.antifollowersAttackingEnabled = false;
			Run(0.5f);
			// Putting far at the front of activeAntifollowers means list order favors the wrong
			// enemy. The check can then pass only on distance: near is 2 units from the watcher,
			// far is 6.
			GlobalUpdater.activeAntifollowers.Remove(far.transform);
			GlobalUpdater.activeAntifollowers.Insert(0, far.transform);
			watcher.nearestEnemy = null;
			for (int i = 0; i < 23; ++i) { watcher.FindNearestEnemy(); Engine.Frame(); }
			Assert.Same(near.transform, watcher.nearestEnemy);
		}

		[Fact]
		public void EvilizersTurnStinkAreasRepelGuardAreasKeepAndEggsHatch() {
			HeroController hero = StartLevel();
			// With both sides' attacking off, only the zones move or change the creatures.
			GlobalUpdater.instance.followersAttackingEnabled = false;
			GlobalUpdater.instance.antifollowersAttackingEnabled = false;
			FollowerController turned = null, guarded = null, stinky = null;
			GuardArea guard = null;
			Engine.Build(() => {
				Scenes.Add<FollowerEvilizer>(Zone("Evilizer", new Vector3(-12, 6, 0), 2)).delay = 0.5f;
				// Placed at the evilizer's center, inside its 2-unit trigger. After the 0.5 s
				// delay it must be an antifollower, tag included.
				turned = Scenes.Follower(new Vector3(-12, 6, 0), FollowerType.follower);
				guard = Scenes.Add<GuardArea>(Scenes.Obj("Guard", new Vector3(12, 6, 0)));
				guard.radius = 2;
				// Starts about 2.8 units from the guard center, outside radius 2, and ignores
				// everything else, so only the guard area can bring it within 3.
				guarded = Scenes.Follower(new Vector3(14, 8, 0), FollowerType.follower);
				guarded.GetComponent<ScriptedMovementController>().preferedBehavior = PreferedBehavior.ignoreEverything;
				guard.followers = new[] { guarded.gameObject };
				Scenes.Add<StinkArea>(Zone("Stink", new Vector3(-8, -6, 0), 3));
				// Starts 1 unit inside the stink trigger of radius 3 and must end more than 2 from
				// its center.
				stinky = Scenes.Follower(new Vector3(-7, -6, 0), FollowerType.antifollower);
			});
			Run(1);
			Assert.Equal(FollowerType.antifollower, turned.followerType);
			Assert.Equal("Antifollower", turned.tag);
			Run(3);
			Assert.True(Vector3.Distance(guarded.transform.position, guard.transform.position) < 3, "guarded at " + guarded.transform.position);
			Assert.True(Vector3.Distance(stinky.transform.position, new Vector3(-8, -6, 0)) > 2, "stinky at " + stinky.transform.position);

			Egg egg = Build(() => {
				var go = Scenes.Obj("Egg", new Vector3(6, 0, 0));
				go.tag = "Egg";
				Scenes.Visual(go, "Egg");
				Scenes.Add<SphereCollider>(go);
				Scenes.Add<HealthController>(go);
				var e = Scenes.Add<Egg>(go);
				e.followerPrefab = Scenes.FollowerPrefab();
				e.numFollowersToGenerate = 2;
				e.hatchSound = new AudioClip[0];
				return e;
			});
			Run(0.1f);
			int before = Followers().Length;
			// Damage of 5 from a follower is expected to destroy the egg and add
			// numFollowersToGenerate, 2, followers.
			egg.GetComponent<HealthController>().ApplyDamage(5, Followers()[0].transform, 0);
			Run(0.1f);
			Assert.True(egg == null);
			Assert.Equal(before + 2, Followers().Length);
		}

		/// <summary>
		/// Builds an antifollower generator of size 4 spawning perSecond objects a second, with at
		/// most cap of them alive at once.
		/// </summary>
		static FollowersGenerator Generator(Vector3 pos, float perSecond, int cap) {
			var g = Scenes.Add<FollowersGenerator>(Scenes.Obj("Generator", pos));
			g.followerPrefab = Scenes.FollowerPrefab();
			g.followerType = FollowerType.antifollower;
			g.objectsPerSecond = perSecond;
			g.maxFollowersAlive = cap;
			g.generatorSize = 4;
			return g;
		}

		/// <summary>
		/// Generators in these tests sit at y 7, so y above 4 counts the antifollowers near them.
		/// </summary>
		static FollowerController[] Spawned() {
			return ((FollowerController[])Object.FindObjectsOfType(typeof(FollowerController)))
				.Where(f => f.followerType == FollowerType.antifollower && f.transform.position.y > 4).ToArray();
		}

		[Fact]
		public void AGeneratorSpawnsWithinItsShapeUpToItsCapAndRestartsItsCountdownOnADeathAtTheCap() {
			HeroController hero = StartLevel();
			GlobalUpdater.instance.followersAttackingEnabled = false;
			GlobalUpdater.instance.antifollowersAttackingEnabled = false;
			Build(() => Generator(new Vector3(8, 7, 0), 0.5f, 1));
			// At 0.5 a second the first spawn is expected within 1.1 s and no further than 2.5
			// from the center.
			Run(1.1f);
			FollowerController first = Spawned().Single();
			Assert.True(Vector3.Distance(first.transform.position, new Vector3(8, 7, 0)) <= 2.5f);
			// Once the cap of 1 is reached, 1.6 s more brings no second spawn.
			Run(1.6f);
			Assert.Single(Spawned());
			Object.Destroy(first.gameObject);
			// After the death nothing spawns within 0.5 s, but one does within 1.6 s more, so the
			// countdown starts again from the death.
			Run(0.5f);
			Assert.Empty(Spawned());
			Run(1.6f);
			Assert.Single(Spawned());

			// With no rate and the random delay left at zero it spawns once a frame up to its cap,
			// and the frame ends.
			Build(() => Generator(new Vector3(-8, 7, 0), 0, 2));
			// Runs on a task with a 10 s wait, so a frame that never ends fails the test instead
			// of hanging it.
			Assert.True(System.Threading.Tasks.Task.Run(() => Run(1.2f)).Wait(10000));
			// Three in all: the first generator's one plus the second's cap of 2.
			Assert.Equal(3, Spawned().Length);
		}

		[Fact]
		public void AManagerAtItsCapCullsTheFurthestInvisibleFollowerToLetAGeneratorSpawn() {
			StartLevel();
			FollowerController near = null, far = null;
			FollowersGeneratorManager manager = null;
			Engine.Build(() => {
				manager = Scenes.Add<FollowersGeneratorManager>(Scenes.Obj("Manager", Vector3.zero));
				// A cap of 2, filled by registering both placed antifollowers, so the manager is
				// full when the generator asks to spawn.
				manager.maxAntifollowersAlive = 2;
				near = Scenes.Follower(new Vector3(30, 0, 0), FollowerType.antifollower);
				far = Scenes.Follower(new Vector3(60, 0, 0), FollowerType.antifollower);
			});
			Run(0.2f);
			manager.RegisterFollower(near.transform, true);
			manager.RegisterFollower(far.transform, true);
			Build(() => Generator(new Vector3(8, 7, 0), 2, 0).generatorManager = manager);
			Run(1.2f);
			// far, at x 60 the furthest, is culled, near at x 30 stays, and the generator spawns
			// once.
			Assert.True(far == null);
			Assert.True(near != null);
			Assert.Single(Spawned());
		}

		[Fact]
		public void AnOffScreenFollowerIsSwitchedOffAfterItsDelayAndBackOnWhenSeen() {
			HeroController hero = StartLevel();
			FollowerController follower = Build(() => Scenes.Follower(new Vector3(40, 0, 0), FollowerType.follower));
			Run(0.2f);
			// At x 40 the follower is off screen and switched off within 0.2 s. Moving the camera
			// onto it switches it back on.
			Assert.False(follower.enabled);
			GlobalUpdater.instance.cameraFixed = false;
			Camera.main.transform.position = new Vector3(40, 0, -10);
			Run(0.2f);
			Assert.True(follower.enabled);
			Camera.main.transform.position = new Vector3(0, 0, -10);
			// After the camera leaves, the follower stays on for at least 2 s, then is off by 3.5
			// s with its tag cleared.
			Run(2);
			Assert.True(follower.enabled);
			Run(1.5f);
			Assert.False(follower.enabled);
			Assert.Equal("Untagged", follower.tag);

			FollowerController wide = Build(() => {
				FollowerController f = Scenes.Follower(new Vector3(34.6f, 0, 0), FollowerType.follower);
				// With doubleScreen, a follower at x 34.6 is off while the camera is at x 0, but
				// on once the camera is at x 3, 31.6 away.
				f.updateMode = UpdateMode.doubleScreen;
				return f;
			});
			Run(0.2f);
			Assert.False(wide.enabled);
			Camera.main.transform.position = new Vector3(3, 0, -10);
			Run(0.2f);
			Assert.True(wide.enabled);
		}

		[Fact]
		public void FixToSpotTiesACreatureWithoutWaypointsToItsSpot() {
			StartLevel();
			FollowerController pinned = null, walker = null;
			Engine.Build(() => {
				pinned = Scenes.Follower(new Vector3(5, 5, 0), FollowerType.antifollower);
				Scenes.Add<FixToSpot>(pinned.gameObject);
				walker = Scenes.Follower(new Vector3(-5, 5, 0), FollowerType.antifollower);
				// Having a waypoint, this follower is expected to get no SpringJoint from
				// FixToSpot.
				walker.GetComponent<ScriptedMovementController>().waypoints = new[] { Scenes.Add<Waypoint>(Scenes.Obj("Waypoint", Vector3.zero)) };
				Scenes.Add<FixToSpot>(walker.gameObject);
			});
			Run(0.1f);
			SpringJoint spring = pinned.GetComponent<SpringJoint>();
			// The pinned follower is tied by a SpringJoint to a kinematic body at its start (5, 5,
			// 0) with maxDistance 0.5. A push of 12 units a second must leave it within 1.5 of the
			// spot after 1 s.
			Assert.Equal(new Vector3(5, 5, 0), spring.connectedBody.transform.position);
			Assert.True(spring.connectedBody.isKinematic);
			Assert.Equal(0.5f, spring.maxDistance);
			Assert.Null(walker.GetComponent<SpringJoint>());
			pinned.rigidbody.velocity = new Vector3(12, 0, 0);
			Run(1);
			Assert.True(Vector3.Distance(pinned.transform.position, new Vector3(5, 5, 0)) < 1.5f, "pinned at " + pinned.transform.position);
		}
	}
}
