/*
 * Drives the player hero and other heroes through a running first level. Keys and two-finger
 * gestures fire the knockback, callback and payback abilities, and a pickup turns an ability on.
 * The hero's cells drift, and are added, removed, rescaled, given a new material and switched off
 * by contagion. Further tests cover fading, the influence ring following health, a growing
 * powerup, and AI heroes that chase, bite, follow and heal. Hold and Fingers feed input for a
 * stretch of simulated time, and Cell finds a hero cell by name prefix so a test can watch an
 * ability's cooldown.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>Hero abilities, hero cells and look, and AI heroes.</summary>
	public class HeroTests : EngineTest {
		/// <summary>
		/// The frame after the release lets the game read the key as up before the test goes on.
		/// </summary>
		static void Hold(KeyCode key, float seconds) {
			Input.SetKey(key, true);
			Run(seconds);
			Input.SetKey(key, false);
			Engine.Frame();
		}

		/// <summary>
		/// First cell in allCells whose name starts with the prefix; First throws if none matches.
		/// </summary>
		static Transform Cell(HeroController hero, string name) {
			return hero.allCells.First(c => c.name.StartsWith(name));
		}

		[Fact]
		public void KeysFireKnockbackCallbackAndPaybackEachAfterItsCooldown() {
			HeroController hero = StartLevel();
			// With followers not attacking, the enemy's health can fall only through the hero's
			// abilities.
			GlobalUpdater.instance.followersAttackingEnabled = false;
			Rigidbody loose = null;
			FollowerController enemy = null, stray = null;
			GameObject mine = null;
			Engine.Build(() => {
				loose = Scenes.Body(Scenes.Obj("Loose", new Vector3(4, 0, 0)), 1, 0);
				Scenes.Add<SphereCollider>(loose.gameObject);
				enemy = Scenes.Follower(new Vector3(-4, 3, 0), FollowerType.antifollower);
				enemy.GetComponent<HealthController>().timeToHeal1Hp = 0;
				stray = Scenes.Follower(new Vector3(9, -6, 0), FollowerType.follower);
				mine = Scenes.Obj("Mine", new Vector3(-3, -3, 0));
				mine.tag = "Mine";
				Scenes.Add<SphereCollider>(mine);
				Scenes.Add<Mine>(mine).shockwavePrefab = Scenes.Prefab("Shockwave", s => {
					Scenes.Add<Shockwave>(s);
					Scenes.Visual(s, "Shockwave");
					Scenes.Add<SphereCollider>(s).isTrigger = true;
				});
			});
			Engine.Frame();
			// The stray at (9, -6) starts unattached; the callback on C must bring it to the hero.
			Assert.Null(stray.GetMyHero());
			Hold(KeyCode.V, 0.1f);
			Run(0.5f);
			// V fires knockback, pushing the loose body 4 units to the right faster than 1 unit a
			// second.
			Assert.True(loose.velocity.x > 1, "loose moves at " + loose.velocity);
			Transform knockbackCell = Cell(hero, "GreenCell");
			// The green cell is inactive while knockback cools down. A second V press then makes
			// no second Knockback, and after 3 s the cell is back.
			Assert.False(knockbackCell.gameObject.active);
			Hold(KeyCode.V, 0.1f);
			Assert.Single(Object.FindObjectsOfType(typeof(Knockback)));
			Run(3);
			Assert.True(knockbackCell.gameObject.active);

			Hold(KeyCode.C, 0.1f);
			Run(0.5f);

			Assert.True(stray.GetMyHero() == hero);

			float enemyHealth = enemy.GetComponent<HealthController>().actualHealth;
			// A 0.5 s hold of B makes no Payback. After a 1 s pause, a 1.2 s hold must hurt or
			// kill the enemy and destroy the mine, leaving its shockwave.
			Hold(KeyCode.B, 0.5f);
			Assert.Empty(Object.FindObjectsOfType(typeof(Payback)));
			Run(1);
			Hold(KeyCode.B, 1.2f);
			Run(0.5f);

			Assert.True(enemy == null || enemy.GetComponent<HealthController>().actualHealth < enemyHealth);
			Assert.True(mine == null);
			Assert.NotNull(GameObject.Find("Shockwave(Clone)"));
		}

		static void Fingers(Vector2 a, Vector2 b) {
			// Both touches report Moved each frame; calling SetTouches with none ends the gesture.
			Input.SetTouches(new Touch { fingerId = 0, position = a, phase = TouchPhase.Moved }, new Touch { fingerId = 1, position = b, phase = TouchPhase.Moved });
		}

		[Fact]
		public void SpreadingTwoFingersFiresKnockbackAndPinchingFiresCallback() {
			HeroController hero = StartLevel();
			// Spreading: fingers 80 pixels apart around (640, 360) move to 480 apart, which must
			// give one Knockback.
			Fingers(new Vector2(600, 360), new Vector2(680, 360));
			Run(0.1f);
			Fingers(new Vector2(400, 360), new Vector2(880, 360));
			Run(0.1f);
			Input.SetTouches();
			Run(0.1f);
			Assert.Single(Object.FindObjectsOfType(typeof(Knockback)));

			// Pinching from 480 back to 40 pixels apart must give one Callback.
			Fingers(new Vector2(400, 360), new Vector2(880, 360));
			Run(0.1f);
			Fingers(new Vector2(620, 360), new Vector2(660, 360));
			Run(0.1f);
			Input.SetTouches();
			Run(0.1f);
			Assert.Single(Object.FindObjectsOfType(typeof(Callback)));
		}

		[Fact]
		public void APickupWhenDestroyedEnablesItsAbilityAndAddsACell() {
			HeroController hero = StartLevel();
			// With knockback disabled, V makes nothing. Destroying the pickup must turn it on and
			// add exactly one cell.
			hero.knockback.enabled = false;
			GameObject pickup = Build(() => {
				var go = Scenes.Obj("Pickup", new Vector3(5, 5, 0));
				Scenes.Add<ActivateAbility>(go).hero = hero;
				return go;
			});
			int cells = hero.allCells.Length;
			Hold(KeyCode.V, 0.1f);
			Assert.Empty(Object.FindObjectsOfType(typeof(Knockback)));
			Object.Destroy(pickup);
			Run(0.1f);
			Assert.True(hero.knockback.enabled);
			Assert.Equal(cells + 1, hero.allCells.Length);
			Hold(KeyCode.V, 0.1f);
			Assert.Single(Object.FindObjectsOfType(typeof(Knockback)));
		}
	
		[Fact]
		public void CellsDriftAroundTheHeroAndDynamicCellsAreAddedRemovedAndRescaled() {
			HeroController hero = StartLevel();
			Transform cell = Cell(hero, "WhiteCell");
			Vector3 before = cell.position - hero.transform.position;
			Run(2);
			Vector3 offset = cell.position - hero.transform.position;
			// Over 2 s the white cell moves but stays within 0.45 of the hero in x and y, plus a
			// small tolerance.
			Assert.True(new Vector2(offset.x, offset.y).magnitude <= 0.45f + 1e-3f);
			Assert.NotEqual(before, offset);

			DynamicHeroCells dynamic = Build(() => {
				var d = Scenes.Add<DynamicHeroCells>(hero.gameObject);
				d.cellPrefab = hero.cells.whiteCellPrefab;
				// Each entry's x and y become a cell's scaleRange. With numCellsNow 2, two
				// AddNextCell calls add the third and fourth entries. The last cell found, taken
				// as the newest, has range (0.1, 0.2), and Rescale(2) makes it (0.2, 0.4).
				d.cells = new[] { new Vector3(0, 0, 1), new Vector3(0, 0, 2), new Vector3(0, 0, 3), new Vector3(0.1f, 0.2f, 4) };
				d.numCellsNow = 2;
				return d;
			});
			Run(0.1f);
			int count = Object.FindObjectsOfType(typeof(HeroHeadCell)).Length;
			dynamic.AddNextCell();
			dynamic.AddNextCell();
			Run(0.1f);
			Assert.Equal(count + 2, Object.FindObjectsOfType(typeof(HeroHeadCell)).Length);
			HeroHeadCell last = ((HeroHeadCell[])Object.FindObjectsOfType(typeof(HeroHeadCell))).Last();
			Assert.Equal(new Vector2(0.1f, 0.2f), last.scaleRange);
			dynamic.Rescale(2);
			Assert.Equal(new Vector2(0.2f, 0.4f), last.scaleRange);
			dynamic.RemoveLastCell();
			Run(0.1f);
			Assert.Equal(count + 1, Object.FindObjectsOfType(typeof(HeroHeadCell)).Length);

			// A cell left without a hero for a second goes, object and all.
			GameObject orphan = Build(() => (GameObject)Object.Instantiate(hero.cells.whiteCellPrefab, new Vector3(5, 5, 0), Quaternion.identity));
			Run(1.2f);
			Assert.True(orphan == null);
		}

		[Fact]
		public void TheHeroFadesWithHealthItsRingFollowsHealthAndPowerupsGrowIt() {
			HeroController hero = StartLevel();
			HealthController health = hero.GetComponent<HealthController>();
			Transform ring = hero.transform.Find("Influence");
			health.timeToHeal1Hp = 0;
			Build(() => Scenes.Add<HeroFading>(hero.gameObject));
			Run(2);
			// At full health the ring is 3 across and the hero's alpha is 0.6; after 4 damage they
			// fall to 1 and 0.2.
			Assert.Equal(3, ring.localScale.x, 1);
			Assert.Equal(0.6f, hero.renderer.material.color.a, 2);
			health.ApplyDamage(4, hero.transform, 0);
			Run(2);
			Assert.Equal(1, ring.localScale.x, 1);
			Assert.Equal(0.2f, hero.renderer.material.color.a, 2);

			Engine.Build(() => {
				var zone = Scenes.Obj("FadeZone", hero.transform.position);
				Scenes.Add<SphereCollider>(zone).isTrigger = true;
				// Inside a fade zone with alphaValue 0.5, the alpha is expected to drop to 0.1,
				// half the 0.2 it had.
				Scenes.Add<HeroFading_SetValue>(zone).alphaValue = 0.5f;
			});
			Run(2);
			Assert.Equal(0.1f, hero.renderer.material.color.a, 2);

			// From scale 0.5 the powerup must scale the hero and its cell ranges by 1.11: 0.5 to
			// 0.555, 0.1 to 0.111 and 0.2 to 0.222.
			hero.transform.localScale = Vector3.one * 0.5f;
			Engine.Build(() => {
				var zone = Scenes.Obj("GrowZone", new Vector3(15, 0, 0));
				Scenes.Add<SphereCollider>(zone).isTrigger = true;
				Scenes.Add<Powerup_HeroGrowing>(zone).targetHero = hero;
				var cells = Scenes.Add<DynamicHeroCells>(hero.gameObject);
				cells.cellPrefab = hero.cells.whiteCellPrefab;
				cells.cells = new[] { new Vector3(0.1f, 0.2f, 1), new Vector3(0.3f, 0.4f, 2) };
				cells.numCellsNow = 1;
			});
			Run(0.05f);
			// The cell is picked before the hero is moved into the zone at (15, 0, 0), while its
			// range is still 0.1.
			HeroHeadCell grown = ((HeroHeadCell[])Object.FindObjectsOfType(typeof(HeroHeadCell))).Single(c => Mathf.Abs(c.scaleRange.y - 0.1f) < 1e-4f);
			hero.transform.position = new Vector3(15, 0, 0);
			Run(0.05f);
			Assert.Equal(0.555f, hero.transform.localScale.x, 3);
			Assert.Equal(0.111f, grown.scaleRange.y, 4);
			Assert.Contains((HeroHeadCell[])Object.FindObjectsOfType(typeof(HeroHeadCell)), c => Mathf.Abs(c.scaleRange.y - 0.222f) < 1e-4f);
		}

		[Fact]
		public void ExternalEventsSwapCellMaterialsAndContagionBlackensCellsAsTheEnemyWeakens() {
			HeroController hero = StartLevel();
			Material swapped = Scenes.Mat("Swapped");
			var swap = Build(() => {
				var e = Scenes.Add<Level23_ReplaceCellsMaterial_ExternalEvent>(Scenes.Obj("Swap", Vector3.zero));
				e.targetHero = hero;
				e.newMaterial = swapped;
				return e;
			});
			// Execute is called directly, and every cell of the player hero must then use the new
			// material.
			swap.Execute();
			Assert.All(hero.allCells, c => Assert.Equal(swapped, c.renderer.sharedMaterial));

			HealthController enemy = null;
			HeroController infected = Build(() => {
				HeroController h = Scenes.Hero("Infected", "AllyHero", new Vector3(-6, 0, 0), false);
				// Emptying the red, green and blue lists leaves allCells with only the cells
				// checked below.
				h.cells.redCells = h.cells.greenCells = h.cells.blueCells = new Vector3[0];
				enemy = Scenes.Hero("Enemy", "Antihero", new Vector3(60, 0, 0), false).GetComponent<HealthController>();
				enemy.maxHealth = 10;
				enemy.startHealth = 10;
				enemy.timeToHeal1Hp = 0;
				Scenes.Add<Level25_ContagionSpreading>(h.gameObject).antiheroHealthController = enemy;
				return h;
			});
			Run(0.2f);
			HeroHeadCell[] white = infected.allCells.Select(c => c.GetComponent<HeroHeadCell>()).ToArray();
			Assert.All(white, c => Assert.True(c.l25_enabled));
			// The enemy at x 60 has 10 health. Damage of 5 must switch l25_enabled off on 2 cells,
			// and 4 more, leaving 1 health, on a third.
			enemy.ApplyDamage(5, hero.transform, 0);
			Run(0.1f);
			Assert.Equal(2, white.Count(c => !c.l25_enabled));
			enemy.ApplyDamage(4, hero.transform, 0);
			Run(0.1f);
			Assert.Equal(3, white.Count(c => !c.l25_enabled));
		}
	
		[Fact]
		public void AHostileCaptainChasesAndBitesAnAllyFollowsAndAHealerHealsTheHurtPlayer() {
			HeroController hero = StartLevel();
			HealthController health = hero.GetComponent<HealthController>();
			health.timeToHeal1Hp = 0;
			GlobalUpdater.instance.followersAttackingEnabled = false;
			HeroController hostile = null, ally = null, healer = null;
			Engine.Build(() => {
				hostile = Scenes.Hero("Captain", "Antihero", new Vector3(14, 0, 0), false);
				hostile.aiMode = AIMode.hostile;
				hostile.captain = true;
				Scenes.Add<CaptainBiting>(hostile.gameObject);
				ally = Scenes.Hero("Ally", "AllyHero", new Vector3(-20, 0, 0), false);
				ally.aiMode = AIMode.follow;
			});
			// Frames run one at a time, at most 600, until the captain brings the player's health
			// below 6. The ally in follow mode must then be within 15 of the hero.
			for (int i = 0; i < 600 && health.actualHealth >= 6; ++i) Engine.Frame();
			Assert.True(health.actualHealth < 6, "health " + health.actualHealth);
			Assert.True(Vector3.Distance(ally.transform.position, hero.transform.position) < 15);

			Object.Destroy(hostile.gameObject);
			// With the captain gone, 3 damage and then 6 s near a healer with hpRestored 2 must
			// raise health above the hurt value.
			health.ApplyDamage(3, hero.transform, 0);
			float hurt = health.actualHealth;
			Engine.Build(() => {
				healer = Scenes.Hero("Healer", "AllyHero", new Vector3(0, 12, 0), false);
				healer.aiMode = AIMode.heal;
				Scenes.Add<HealOnContact>(healer.gameObject).hpRestored = 2;
			});
			Run(6);
			Assert.True(health.actualHealth > hurt, "health " + health.actualHealth + " was " + hurt);
		}

		[Fact]
		public void ACaptainBitesAnAllyHeroInFrontOfItButNotAFollowerBehindIt() {
			HeroController hero = StartLevel();
			CaptainBiting captain = null;
			HealthController ally = null, follower = null;
			Engine.Build(() => {
				// A bare CaptainBiting at (40, 0), away from the player, with the ally hero 3
				// above it and the follower 3 below.
				captain = Scenes.Add<CaptainBiting>(Scenes.Obj("Captain", new Vector3(40, 0, 0)));
				ally = Scenes.Hero("Ally", "AllyHero", new Vector3(40, 3, 0), false).GetComponent<HealthController>();
				follower = Scenes.Follower(new Vector3(40, -3, 0), FollowerType.follower).GetComponent<HealthController>();
			});
			Run(1);
			float allyHealth = ally.actualHealth, followerHealth = follower.actualHealth;
			// OnCollisionEnter is called directly with a built Collision. The ally must lose 2
			// health, while the follower, bitten a second later, must lose none.
			captain.OnCollisionEnter(new Collision { collider = ally.collider });
			Assert.Equal(allyHealth - 2, ally.actualHealth);
			Run(1);
			captain.OnCollisionEnter(new Collision { collider = follower.collider });
			Assert.Equal(followerHealth, follower.actualHealth);
		}
	}
}
