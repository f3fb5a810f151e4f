/*
 * Builds small prop setups inside a started level with Engine.Build and the Scenes helpers, then
 * advances time. It checks sounds recorded in AudioSource.playedAtPoint, clone counts, renderer
 * and material state, mesh data and active flags. Components are captured into locals by the Build
 * lambdas and asserted after Run. Objects the game destroys are checked with == null, because
 * Unity reports a destroyed object equal to null while the C# reference is still held.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>Props and emitters, sound, visual effects, off-screen deactivation.</summary>
	public class PropsTests : EngineTest {
		[Fact]
		public void RocksSoundAndDustMushroomsHoldMeatFleesAndGeneratorsEmit() {
			HeroController hero = StartLevel();
			Rigidbody rock = null, stuck = null;
			MeatMovement meat = null;
			Engine.Build(() => {
				// The rock falls from y 0 onto a Terrain-layer floor at y -6. Within 1.5 s its
				// impact must play Thud and spawn at least one Dust clone.
				var floor = Scenes.Obj("Floor", new Vector3(-10, -6, 0));
				floor.layer = LayerMask.NameToLayer("Terrain");
				Scenes.Add<BoxCollider>(floor).size = new Vector3(6, 1, 4);
				var r = Scenes.Obj("Rock", new Vector3(-10, 0, 0));
				r.tag = "Rock";
				var rockScript = Scenes.Add<Rock>(r);
				rockScript.impactSoundsLight = new[] { Scenes.Clip("Thud") };
				rockScript.dust = Scenes.Prefab("Dust", d => { });
				Scenes.Add<SphereCollider>(r);
				rock = Scenes.Add<Rigidbody>(r);

				Scenes.Add<Mushrooms>(Zone("Mushrooms", new Vector3(10, -6, 0), 1)).sounds = new[] { Scenes.Clip("Squish") };
				// A body moving down at 5 from y -3 reaches the mushroom zone at y -6. It must end
				// up holding a MushroomsBond and nearly at rest.
				stuck = Scenes.Body(Scenes.Obj("Stuck", new Vector3(10, -3, 0)), 1, 0);
				Scenes.Add<SphereCollider>(stuck.gameObject);
				stuck.velocity = new Vector3(0, -5, 0);

				// Meat starting at x 3 must be past x 5 after 1.5 s.
				var m = Scenes.Obj("Meat", new Vector3(3, 0, 0));
				m.tag = "Meat";
				meat = Scenes.Add<MeatMovement>(m);
				meat.idleSounds = new[] { Scenes.Clip("Squeak") };
				Scenes.Body(m, 1, 1);
			});
			Run(1.5f);
			Assert.Contains(AudioSource.playedAtPoint, c => c.name == "Thud");
			Assert.True(Count("Dust(Clone)") >= 1);
			Assert.NotNull(stuck.GetComponent<MushroomsBond>());
			Assert.True(stuck.velocity.magnitude < 0.01f);
			Assert.True(meat.transform.position.x > 5, "meat at " + meat.transform.position);

			Engine.Build(() => {
				// A 0.5 s interval must give at least one Pulse within the 0.7 s run.
				var kg = Scenes.Add<KnockbackGenerator>(Scenes.Obj("KnockbackGenerator", new Vector3(0, 8, 0)));
				kg.knockback = new C_Knockback { prefab = Scenes.Prefab("Pulse", p => { Scenes.Add<Knockback>(p); Scenes.Visual(p, "Pulse"); }), radius = 3, strength = 5 };
				kg.interval = 0.5f;
				// Bubbles come at 10 per second with a cap of 4, so 0.4 s is enough for all four.
				// With a 5 s lifetime none expire in 0.7 s, and by then the generator object
				// itself is gone.
				var bg = Scenes.Add<BubblesGenerator>(Scenes.Obj("Bubbles", new Vector3(0, -8, 0)));
				bg.bubble = Scenes.Prefab("Bubble", b => { });
				bg.objectsPerSecond = 10;
				bg.numObjectsToGenerate = 4;
				bg.bubbleLifetimeMin = bg.bubbleLifetimeMax = 5;
				// After 0.7 s a spark must have full red and be partly transparent, and 2 s later
				// it must be destroyed.
				var og = Scenes.Add<CustomObjectGenerator>(Scenes.Obj("Sparks", new Vector3(-8, 8, 0)));
				og.objects = new[] { Scenes.Prefab("Spark", s => { Scenes.Visual(s, "Spark"); Scenes.Add<BasicParticle>(s); }) };
				og.objectsPerSecond = 4;
				og.particlesColor = Color.red;
			});
			Run(0.7f);
			Assert.True(Count("Pulse(Clone)") >= 1);
			Assert.Equal(4, Count("Bubble(Clone)"));
			Assert.Null(GameObject.Find("Bubbles"));
			GameObject spark = GameObject.Find("Spark(Clone)");
			Assert.Equal(1, spark.renderer.material.color.r);
			Assert.True(spark.renderer.material.color.a < 1);
			Run(2);
			Assert.True(spark == null);
		}

		[Fact]
		public void SoundTriggersPlayOnEnterWhileInsideAndAsBattleMusicThatDucksTheAmbience() {
			HeroController hero = StartLevel();
			GlobalUpdater.instance.followersAttackingEnabled = false;
			GameObject once = null;
			SoundTrigger stay = null, battle = null;
			AudioSource ambient = null;
			Engine.Build(() => {
				var a = Scenes.Obj("Ambient", Vector3.zero);
				ambient = Scenes.Add<AudioSource>(a);
				ambient.clip = Scenes.Clip("Waves", 100);
				ambient.loop = true;
				Scenes.Add<AmbientSoundController>(a);
				once = Zone("Once", new Vector3(6, 0, 0), 1);
				Scenes.Add<SoundTrigger>(once).sounds = new[] { Scenes.Clip("Chord") };
				stay = Scenes.Add<SoundTrigger>(Zone("Stay", new Vector3(-6, 0, 0), 1));
				stay.triggerType = SoundTriggerType.onStay;
				stay.sounds = new[] { Scenes.Clip("Hum", 50) };
				stay.fadeDuration = 0.5f;
				battle = Scenes.Add<SoundTrigger>(Zone("Battle", Vector3.zero, 30));
				battle.triggerType = SoundTriggerType.battle;
				battle.sounds = new[] { Scenes.Clip("Drums", 50) };
				battle.fadeDuration = 1;
			});
			// The looping ambient source must be playing before any trigger fires.
			Run(0.2f);
			Assert.True(ambient.isPlaying);
			// Entering the Once zone plays Chord at a point and removes the zone.
			hero.transform.position = new Vector3(6, 0, 0);
			Run(0.1f);
			Assert.Contains(AudioSource.playedAtPoint, c => c.name == "Chord");
			Assert.True(once == null);
			// The onStay source plays while the hero is inside. It has stopped 1 s after the hero
			// leaves, longer than its 0.5 s fade.
			hero.transform.position = new Vector3(-6, 0, 0);
			Run(0.2f);
			Assert.True(stay.audio.isPlaying);
			hero.transform.position = new Vector3(0, 8, 0);
			Run(1);
			Assert.False(stay.audio.isPlaying);

			GlobalUpdater.instance.followersAttackingEnabled = true;
			FollowerController[] enemies = Build(() => new[] { 4, 5 }.Select(x => {
				FollowerController e = Scenes.Follower(new Vector3(x, 4, 0), FollowerType.antifollower);
				e.GetComponent<LevelController>().doNotOverrideHealth = true;
				e.GetComponent<HealthController>().startHealth = 1;
				return e;
			}).ToArray());
			// With two enemies inside the radius 30 battle zone, Drums must play and the ambient
			// loop must stop.
			Run(1.5f);
			Assert.True(battle.audio.isPlaying);
			Assert.False(ambient.isPlaying);
			// Frames are stepped until both enemies are destroyed, capped at 1200 so the loop
			// always ends. Six seconds later the battle music has stopped and the ambient loop is
			// back.
			for (int i = 0; i < 1200 && enemies.Any(e => e != null); ++i) Engine.Frame();
			Run(6);
			Assert.False(battle.audio.isPlaying);
			Assert.True(ambient.isPlaying);
		}

		[Fact]
		public void SwarmIdleLoopLabyrinthStartAndFadedSoundsPlay() {
			HeroController hero = StartLevel();
			SwarmSound swarm = null;
			AudioSource idle = null, loop = null, labyrinth = null;
			FadedSound faded = null;
			Engine.Build(() => {
				swarm = Scenes.Add<SwarmSound>(Scenes.Obj("Swarm", Vector3.zero));
				// Of three swim clips with a maximum swarm size of 12, the first is in use at the
				// start and the second after two followers are added.
				swarm.swarmSwimSounds = new[] { Scenes.Clip("Few"), Scenes.Clip("Some"), Scenes.Clip("Many") };
				swarm.maxSwarmSize = 12;
				var i = Scenes.Obj("Idle", Vector3.zero);
				idle = Scenes.Add<AudioSource>(i);
				var s = Scenes.Add<SytaroIdleSounds>(i);
				s.idleSounds = new[] { Scenes.Clip("Yawn", 5) };
				// With a fixed 0.5 s delay, the idle clip must be playing after 0.6 s, and again
				// 0.6 s after its object is switched off and on.
				s.idleSoundDelay = new Vector2(0.5f, 0.5f);
				var l = Scenes.Obj("Loop", Vector3.zero);
				Scenes.Add<LoopSound>(l).sound = Scenes.Clip("Drone", 0.3f);
				loop = l.audio;
				var lab = Scenes.Obj("Labyrinth", Vector3.zero);
				Scenes.Add<LabyrinthSound>(lab).rotateSound = Scenes.Clip("Grind", 5);
				labyrinth = lab.audio;
				Scenes.Body(lab, 1, 0);
				Scenes.Add<SoundOnStart>(Scenes.Obj("Start", Vector3.zero)).sounds = new[] { Scenes.Clip("Hello") };
				faded = Scenes.Add<FadedSound>(Scenes.Obj("Faded", Vector3.zero));
			});
			Run(0.1f);
			Assert.Equal("Few", swarm.audio.clip.name);
			Assert.False(labyrinth.isPlaying);
			// The labyrinth sound follows the body's turning: silent at rest, playing once
			// angularVelocity is set, silent 1 s after it stops, and playing again after
			// restarting.
			labyrinth.rigidbody.angularVelocity = new Vector3(0, 0, 1);
			Engine.Build(() => { for (int k = 0; k < 2; ++k) Scenes.Follower(new Vector3(2 + k, 2, 0), FollowerType.follower); });
			Run(0.5f);
			Assert.Equal("Some", swarm.audio.clip.name);
			Assert.True(idle.isPlaying);
			Assert.Equal("Drone", loop.clip.name);
			// A stopped LoopSound source must be playing again one frame later.
			loop.Stop();
			Engine.Frame();
			Assert.True(loop.isPlaying);
			Assert.True(labyrinth.isPlaying);
			// With playOnAwake cleared, re-activating the object does not start the source by
			// itself, so the later isPlaying check shows the idle script's own scheduling.
			idle.Stop();
			idle.playOnAwake = false;
			idle.gameObject.SetActive(false);
			idle.gameObject.SetActive(true);
			Run(0.6f);
			Assert.True(idle.isPlaying);
			labyrinth.rigidbody.angularVelocity = Vector3.zero;
			Run(1);
			Assert.False(labyrinth.isPlaying);
			labyrinth.rigidbody.angularVelocity = new Vector3(0, 0, 1);
			Engine.Run(0.5f, 1 / 120f);
			Assert.True(labyrinth.isPlaying);
			Assert.Contains(AudioSource.playedAtPoint, c => c.name == "Hello");
			// After 0.5 s the volume must lie between 0.3 and 0.7, and 2 s later the FadedSound
			// must be destroyed.
			faded.StartPlaying(Scenes.Clip("Swell", 2), 0, 1, 1);
			Run(0.5f);
			Assert.InRange(faded.audio.volume, 0.3f, 0.7f);
			Run(2);
			Assert.True(faded == null);
		}

		[Fact]
		public void MeshesTexturesAndTransformsAnimate() {
			StartLevel();
			Mesh uvMesh = null, vertexMesh = null;
			Renderer sheet = null, tiled = null, hidden = null;
			Transform spinner = null, fixedScale = null;
			ParticleSystem spiral = null;
			Rigidbody body = null;
			Engine.Build(() => {
				// Both animated objects share one quad. Reading mesh rather than sharedMesh gives
				// each object its own instance, so each animator's changes are checked separately.
				var quad = new Mesh { vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0) },
					uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) } };
				var u = Scenes.Obj("UV", new Vector3(2, 2, 0));
				Scenes.Add<MeshFilter>(u).sharedMesh = quad;
				Scenes.Visual(u, "Water");
				Scenes.Add<UV_anim>(u).animAmplitude = 0.1f;
				uvMesh = u.GetComponent<MeshFilter>().mesh;
				var v = Scenes.Obj("Vertex", new Vector3(-2, 2, 0));
				Scenes.Add<MeshFilter>(v).sharedMesh = quad;
				Scenes.Visual(v, "Jelly");
				Scenes.Add<Vertex_anim>(v).animAmplitude = 0.1f;
				vertexMesh = v.GetComponent<MeshFilter>().mesh;
				var a = Scenes.Obj("Sheet", new Vector3(0, 4, 0));
				sheet = Scenes.Visual(a, "Sheet");
				// Four tiles across must give a texture scale of (0.25, 1).
				Scenes.Add<AnimatedTexture>(a).uvAnimationTileX = 4;
				// The spinner must have turned about 4 degrees over the 0.4 s of running.
				spinner = Scenes.Add<Rorate>(Scenes.Obj("Spinner", Vector3.zero)).transform;
				var t = Scenes.Obj("Tiled", Vector3.zero);
				// A 100 by 50 object must get a tiling of (2, 1), after which its TextureTiling is
				// gone.
				t.transform.localScale = new Vector3(100, 50, 1);
				tiled = Scenes.Visual(t, "Tiles");
				Scenes.Add<TextureTiling>(t);
				var h = Scenes.Obj("Hidden", Vector3.zero);
				hidden = Scenes.Visual(h, "Hidden");
				Scenes.Add<DisableRendererOnStart>(h);
				Scenes.Add<DelayedDestroy>(Scenes.Obj("Temporary", Vector3.zero)).delay = 0.2f;
				var f = Scenes.Obj("Fixed", Vector3.zero);
				fixedScale = f.transform;
				Scenes.Add<FixedScale>(f).scale = new Vector3(2, Mathf.NegativeInfinity, Mathf.NegativeInfinity);
				var b = Scenes.Obj("Body", Vector3.zero);
				body = Scenes.Body(b, 1, 0);
				// The offset centre of mass (1, 1, 0) must be reset to zero.
				body.centerOfMass = new Vector3(1, 1, 0);
				Scenes.Add<AlignCenterOfMassToPivot>(b);
				var p = Scenes.Obj("Spiral", new Vector3(0, -4, 0));
				spiral = Scenes.Add<ParticleSystem>(p);
				spiral.emissionRate = 20;
				Scenes.Add<Particles_SpiralIn>(p).radius = 3;
			});
			Run(0.1f);
			Vector2 uv0 = uvMesh.uv[0];
			Vector3 v0 = vertexMesh.vertices[0];
			Vector2 frame = sheet.material.mainTextureOffset;
			Run(0.3f);
			Assert.NotEqual(uv0, uvMesh.uv[0]);
			Assert.NotEqual(v0, vertexMesh.vertices[0]);

			Assert.NotEqual(frame, sheet.material.mainTextureOffset);
			Assert.Equal(new Vector2(0.25f, 1), sheet.material.mainTextureScale);
			Assert.Equal(4, spinner.eulerAngles.z, 0);
			Assert.Equal(new Vector2(2, 1), tiled.sharedMaterial.mainTextureScale);
			Assert.Null(tiled.GetComponent<TextureTiling>());
			Assert.False(hidden.enabled);
			Assert.Null(GameObject.Find("Temporary"));
			Assert.Equal(2, fixedScale.localScale.x);
			Assert.Equal(Vector3.zero, body.centerOfMass);
			// Up to 10 particles are read. Each must have an xy magnitude of at most 3.2, the
			// radius 3 plus a margin.
			var particles = new ParticleSystem.Particle[10];
			int n = spiral.GetParticles(particles);
			Assert.True(n > 0);
			Assert.All(particles.Take(n), q => Assert.True(new Vector2(q.position.x, q.position.y).magnitude <= 3.2f));
			Run(2);
			// After 2 more seconds the first UV and vertex must still be within 0.15 of their
			// starting values, a little above the 0.1 amplitude.
			Assert.True(uvMesh.uv[0].magnitude <= 0.15f, "uv at " + uvMesh.uv[0]);
			Assert.True((vertexMesh.vertices[0] - new Vector3(-1, -1, 0)).magnitude <= 0.15f, "vertex at " + vertexMesh.vertices[0]);
		}

		[Fact]
		public void AGroupIsSwitchedOffWhileUnseenAndBackOnWhenSeen() {
			HeroController hero = StartLevel();
			GameObject part = null, plain = null;
			Engine.Build(() => {
				var group = Scenes.Obj("Group", new Vector3(10, 0, 0));
				Scenes.Add<HierarchyDeactivator>(group).deactivationDelay = 1;
				part = Scenes.Obj("Part", new Vector3(10, 0, 0), group.transform);
				Scenes.Visual(part, "Part");
				Scenes.Add<SphereCollider>(part);
				Scenes.Body(part, 1, 0);
				Scenes.Add<OnSpotMovement>(part);
				plain = Scenes.Obj("Plain", new Vector3(10, 0, 0), group.transform);
			});
			// The camera is freed and moved 70 units away from the group at x 10. With a 1 s
			// deactivation delay the part is still active at 0.5 s and switched off at 1.5 s.
			Run(0.2f);
			GlobalUpdater.instance.cameraFixed = false;
			Camera.main.transform.position = new Vector3(-60, 0, -10);
			Run(0.5f);
			Assert.True(part.GetComponent<OnSpotMovement>().enabled);
			Run(1);
			Assert.False(part.GetComponent<OnSpotMovement>().enabled);
			Assert.True(part.rigidbody.isKinematic);
			Assert.False(part.collider.enabled);
			Assert.False(plain.active);
			// Moving the camera back over the group must restore the movement script, physics,
			// collider and the plain child within 0.2 s.
			Camera.main.transform.position = new Vector3(10, 0, -10);
			Run(0.2f);
			Assert.True(part.GetComponent<OnSpotMovement>().enabled);
			Assert.False(part.rigidbody.isKinematic);
			Assert.True(part.collider.enabled);
			Assert.True(plain.active);
		}
	}
}
