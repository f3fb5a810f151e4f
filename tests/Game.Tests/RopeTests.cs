/*
 * Builds ropes, tails, tentacles, the snake, currents and foam in a started level. It checks both
 * segment positions and the CustomLineRenderer strips read through MeshOf. The strips have two
 * vertices per segment, so the midpoint of vertices 2k and 2k+1 is compared with segment k.
 * Off-screen behaviour is tested by clearing cameraFixed and moving the camera.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>Ropes and tails, tentacles, barriers, the snake, currents and foam.</summary>
	public class RopeTests : EngineTest {
		static Mesh MeshOf(Component c) { return c.GetComponent<CustomLineRenderer>().GetMesh(); }

		[Fact]
		public void ARopeBuildsItsSegmentsAndItsStripMovesWithThemAndRubsSound() {
			HeroController hero = StartLevel();
			Rope rope = Build(() => Scenes.Rope(new Vector3(5, 3, 0), new Vector3(5, -3, 0), false));
			Run(0.1f);
			Transform segments = rope.transform.Find("Segments");
			// A rope from y 3 to y -3 must have 7 segments and a 14-vertex strip. The last pair's
			// midpoint sits at y -6, the end's offset from the start.
			Assert.Equal(7, segments.childCount);
			Vector3[] vertices = MeshOf(rope).vertices;
			Assert.Equal(14, vertices.Length);
			Assert.Equal(-6, (vertices[12] + vertices[13]).y / 2, 2);

			// After the last segment moves 2 units right, the last pair's midpoint must match its
			// local x to three places within 0.05 s.
			segments.GetChild(6).position += new Vector3(2, 0, 0);
			Run(0.05f);
			Assert.True(segments.GetChild(6).localPosition.x > 0.5f);
			Assert.Equal(segments.GetChild(6).localPosition.x, (MeshOf(rope).vertices[12] + MeshOf(rope).vertices[13]).x / 2, 3);

			// With the mouse held at x 12 for a second, the rope's AudioSource must be playing.
			Input.SetMouse(ScreenOf(new Vector3(12, 0, 0)), true);
			Run(1);
			Assert.True(rope.audio.isPlaying);

			Rope held = Build(() => {
				Rope r = Scenes.Rope(new Vector3(-5, 3, 0), new Vector3(-5, -3, 0), false);
				r.attachedRigidbody = Scenes.Body(Scenes.Obj("Weight", new Vector3(-5, -3, 0)), 1, 0);
				return r;
			});
			Run(0.1f);
			// A rope with an attached rigidbody gets no RopeDeactivator, and building it must
			// record no engine exceptions.
			Assert.Null(held.GetComponent<RopeDeactivator>());
			Assert.Empty(Engine.exceptions);
		}

		[Fact]
		public void ATailWaves() {
			StartLevel();
			Tail tail = Build(() => {
				var go = Scenes.Obj("Tailed", new Vector3(0, 5, 0));
				Scenes.Visual(go, "Tail");
				return Scenes.Add<Tail>(go);
			});
			Run(0.1f);
			// Vertex 10 of the tail's strip must move in x, to two places, within 0.15 s.
			float x1 = MeshOf(tail).vertices[10].x;
			Run(0.15f);
			Assert.NotEqual(x1, MeshOf(tail).vertices[10].x, 2);
		}

		[Fact]
		public void ATentacleGrabsWhatTouchesItShrinksWhenBlastedAndDevoursOffScreen() {
			HeroController hero = StartLevel();
			Tentacle tentacle = Build(() => Scenes.Tentacle(new Vector3(-6, -4, 0), new Vector3(-6, 4, 0)));
			Run(0.1f);
			// A follower placed on segment 5 must be pinned there within 0.01. Over 10 frames it
			// must never jump by 0.1 or more.
			Transform grip = tentacle.transform.Find("Segments").GetChild(5);
			FollowerController victim = Build(() => Scenes.Follower(grip.position, FollowerType.antifollower));
			Run(1);
			Assert.True((victim.transform.position - grip.position).magnitude < 0.01f);
			for (int frame = 0; frame < 10; ++frame) {
				Vector3 held = victim.transform.position;
				Engine.Frame();
				Assert.True(Vector3.Distance(held, victim.transform.position) < 0.1f, "held body jumps from " + held + " to " + victim.transform.position);
			}

			Transform segments = tentacle.transform.Find("Segments"), tip = segments.GetChild(segments.childCount - 1);
			Vector3 root = segments.GetChild(0).position, built = tip.position;
			// A blast 2 units from the root must pull the tip within 1 of the root. After
			// regrowDelay plus 1 s the tip must be back within 0.1 of where it was built.
			hero.transform.position = root + new Vector3(2, 0, 0);
			hero.KnockbackBlast();
			Run(1.5f);
			Assert.True((tip.position - root).magnitude < 1, "tip at " + tip.position);
			Run(tentacle.regrowDelay + 1);
			Assert.True((tip.position - built).magnitude < 0.1f, "tip regrown to " + tip.position);
			victim.transform.position = grip.position;
			Run(0.5f);
			Assert.True((victim.transform.position - grip.position).magnitude < 0.01f);
			// Once the camera is freed and moved to x 200, the held follower must be destroyed
			// within 0.2 s.
			GlobalUpdater.instance.cameraFixed = false;
			Camera.main.transform.position = new Vector3(200, 0, -10);
			Run(0.2f);
			Assert.True(victim == null);
		}

		[Fact]
		public void AKnockbackTearsTheLevelsBarrierOnceIntoTwoPartsThatKeepDrawing() {
			HeroController hero = StartLevel();
			Barrier barrier = Find<Barrier>();
			// The level's own barrier is used. With the hero at x 77, no torn part exists before
			// the blast.
			hero.transform.position = new Vector3(77, 0, 0);
			Run(1);
			Assert.Empty(Object.FindObjectsOfType(typeof(Barrier_tornPart)));
			Transform segments = barrier.transform.Find("Segments");
			hero.KnockbackBlast();
			Run(1);
			Barrier_tornPart[] parts = (Barrier_tornPart[])Object.FindObjectsOfType(typeof(Barrier_tornPart));
			Assert.Equal(2, parts.Length);
			// The two torn parts' vertex counts add up to two per segment, and the original mesh
			// keeps no triangles. The longer part's UVs repeat the barrier's leading UVs.
			Assert.Equal(2 * segments.childCount, parts.Sum(p => MeshOf(p).vertices.Length));
			Assert.Empty(MeshOf(barrier).triangles);
			Vector2[] partUv = MeshOf(parts.OrderBy(p => MeshOf(p).uv.Length).Last()).uv;
			Assert.Equal(MeshOf(barrier).uv.Take(partUv.Length), partUv);
			Transform middle = segments.GetChild(segments.childCount / 2);
			Vector3 at = middle.position;
			Run(0.5f);
			Assert.True(Vector3.Distance(at, middle.position) > 0.1f, "torn segment stays at " + at);
			// Moving the camera to x 0 switches the segments off, and moving it to x 80 switches
			// them back on.
			GlobalUpdater.instance.cameraFixed = false;
			Camera.main.transform.position = new Vector3(0, 0, -10);
			Run(0.1f);
			Assert.False(segments.gameObject.activeInHierarchy);
			Camera.main.transform.position = new Vector3(80, 0, -10);
			Run(0.1f);
			Assert.True(segments.gameObject.activeInHierarchy);
			Transform last = segments.GetChild(segments.childCount - 1);
			last.position += new Vector3(2, 0, 0);
			Run(0.05f);
			// The end part's last vertex pair must follow the moved last segment's local x to one
			// place.
			Mesh end = MeshOf(parts.Single(p => p.name == "Barrier_tornPart_end"));
			Assert.Equal(last.localPosition.x, (end.vertices[end.vertices.Length - 2] + end.vertices[end.vertices.Length - 1]).x / 2, 1);
		}

		[Fact]
		public void TheSnakeWakesBuildsItsBodyChasesTheHeroAndItsSegmentsFollow() {
			// Where no player hero exists yet (the menu) the head keeps to its path.
			Start(2);
			Build(() => Scenes.Snake(Vector3.zero, 3));
			Run(0.2f);

			HeroController hero = StartLevel();
			Snake snake = null;
			Engine.Build(() => {
				snake = Scenes.Snake(new Vector3(20, 0, 0), 6);
				// With an empty part list and repeatBodyParts set, waking must still give 6
				// segments, matching the 6 passed to Scenes.Snake.
				snake.bodyParts = new GameObject[0];
				snake.repeatBodyParts = true;
				var zone = Scenes.Obj("AwakenZone", new Vector3(3, 0, 0));
				var c = Scenes.Add<SphereCollider>(zone);
				c.isTrigger = true;
				Scenes.Add<Trigger_AwakenSnake>(zone).snake = snake;
			});
			// The snake stays disabled, with no SnakeSegment on its head, until the hero enters
			// the awaken zone.
			Run(0.5f);
			Assert.False(snake.enabled);
			Assert.Null(snake.head.GetComponent<SnakeSegment>());
			hero.transform.position = new Vector3(3, 0, 0);
			Run(0.1f);
			Assert.True(snake.enabled);
			SnakeSegment[] body = snake.GetComponentsInChildren<SnakeSegment>();
			Assert.Equal(6, body.Length);
			float startDist = Vector3.Distance(snake.head.transform.position, hero.transform.position);
			Run(2);
			// Over 2 s the head must close in by more than 3 units, and neighbouring segments must
			// stay between 0.3 and 3 apart.
			Assert.True(Vector3.Distance(snake.head.transform.position, hero.transform.position) < startDist - 3);
			for (int i = 1; i < body.Length; ++i)
				Assert.InRange(Vector3.Distance(body[i].transform.position, body[i - 1].transform.position), 0.3f, 3);
		}

		[Fact]
		public void ACurrentCarriesBodiesAlongItUnlessTerrainHidesItAndFoamHidesTheHero() {
			HeroController hero = StartLevel();
			Transform drifter = GameObject.Find("Drifter").transform;
			Rigidbody open = null, hidden = null;
			Current current = null;
			Engine.Build(() => {
				current = Scenes.Current(new Vector3(0, 20, 0), new Vector2(30, 10), 20);
				open = Scenes.Drifter(new Vector3(-5, 20, 0));
				hidden = Scenes.Drifter(new Vector3(12, 20, 0));
				var wall = Scenes.Obj("Wall", new Vector3(8, 20, 0));
				wall.layer = LayerMask.NameToLayer("Terrain");
				Scenes.Add<BoxCollider>(wall).size = new Vector3(1, 10, 4);
			});
			Run(1);
			// The new drifter must rise past y 21.5 and the level's own Drifter past 41.5. The one
			// beyond the Terrain wall at x 8 must stay at y 20.
			Assert.True(open.transform.position.y > 21.5f, "open at " + open.transform.position);
			Assert.True(drifter.position.y > 41.5f, "the level's drifter at " + drifter.position);
			Assert.Equal(20, hidden.transform.position.y, 2);
			// The current's particle start speed must be 12, and its sound must play at full
			// volume.
			Assert.Equal(12, ((ParticleSystem)current.GetComponentInChildren(typeof(ParticleSystem))).startSpeed, 2);
			Assert.True(current.audio.isPlaying);
			Assert.Equal(1, current.audio.volume);

			GameObject foam = null;
			Engine.Build(() => {
				foam = Scenes.Obj("Foam", Vector3.zero);
				var c = Scenes.Add<SphereCollider>(foam);
				c.isTrigger = true;
				c.radius = 3;
				Scenes.Add<Foam>(foam);
			});
			// Inside the radius 3 foam the hero loses its Hero tag and its place in
			// GlobalUpdater.heroes. It gets both back within 0.3 s of moving out to x 10.
			Run(0.1f);
			Assert.Equal("Untagged", hero.tag);
			Assert.False(GlobalUpdater.heroes.Contains(hero.transform));
			hero.transform.position = new Vector3(10, 0, 0);
			Run(0.3f);
			Assert.Equal("Hero", hero.tag);
			Assert.True(GlobalUpdater.heroes.Contains(hero.transform));
		}
	}
}
