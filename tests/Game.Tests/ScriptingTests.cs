/*
 * Drives ScriptedProcedure event lists and their activators (zones, periodic timers, blasts and
 * deaths) inside a started level. Event, Procedure and Spawn assemble the C_ScriptedEvent data and
 * procedure objects. Each test runs simulated time and checks the visible effect of every event:
 * active flags, named sound objects, clone counts, AI mode, door position and the order of loaded
 * scenes. CountingExternalEvent records how often a procedure calls it.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>An external event a procedure can call; it counts its calls.</summary>
	public class CountingExternalEvent : AbstractExternalEvent {
		/// <summary>
		/// Incremented once per Execute call.
		/// </summary>
		public int executed;
		public override void Execute() { executed++; }
	}

	/// <summary>Scripted procedures, trigger zones and level flow.</summary>
	public class ScriptingTests : EngineTest {
		static C_ScriptedEvent Event(ScriptingEventType type, params GameObject[] targets) {
			return new C_ScriptedEvent { eventType = type, multiTargetEventData = new C_MultiTargetEvent { targets = targets } };
		}

		static ScriptedProcedure Procedure(string name, Vector3 pos, params C_ScriptedEvent[] events) {
			var p = Scenes.Add<ScriptedProcedure>(Scenes.Obj(name, pos));
			p.events = events;
			return p;
		}

		/// <summary>
		/// An instantiateObject event that creates the prefab under the given parent.
		/// </summary>
		static C_ScriptedEvent Spawn(GameObject prefab, Transform parent) {
			return new C_ScriptedEvent { eventType = ScriptingEventType.instantiateObject,
				instantiateEventData = new C_InstantiateObjectEvent { prefab = prefab, parent = parent } };
		}

		[Fact]
		public void AProcedureStartedInAZoneRunsItsEventsInOrderAndItsDelayHoldsTheRestBack() {
			HeroController hero = StartLevel();
			GameObject target = null, zone = null, gateDoor = null, otherTarget = null, prefab = null;
			Transform spawnPoint = null;
			HeroController ally = null;
			CountingExternalEvent external = null;
			Vector3 doorStart = Vector3.zero;
			Engine.Build(() => {
				target = Scenes.Obj("Target", new Vector3(30, 30, 0));
				otherTarget = Scenes.Obj("OtherTarget", new Vector3(30, 35, 0));
				var gate = Scenes.Obj("Gate", new Vector3(40, 30, 0));
				gateDoor = Scenes.Obj("GateDoor", new Vector3(40, 30, 0), gate.transform);
				Scenes.Add<TransformChangeOverTime>(gateDoor);
				var opener = Scenes.Add<GateOpener>(gate);
				opener.doors = new[] { gateDoor.transform };
				opener.doorsTransformChange = new[] { new C_TransformChangeOverTime { transformDuration = 0.5f } };
				doorStart = gateDoor.transform.localPosition;
				ally = Scenes.Hero("Ally", "AllyHero", new Vector3(-30, 0, 0), false);
				prefab = Scenes.Prefab("Spawned", g => { });
				spawnPoint = Scenes.Obj("SpawnPoint", new Vector3(30, 40, 0)).transform;
				external = Scenes.Add<CountingExternalEvent>(Scenes.Obj("External", new Vector3(30, 45, 0)));
				ScriptedProcedure other = Procedure("Other", Vector3.zero, Event(ScriptingEventType.deactivateAll, otherTarget));
				zone = Zone("Zone", Vector3.zero, 3);
				ScriptedProcedure procedure = Procedure("Procedure", new Vector3(30, 50, 0),
					Event(ScriptingEventType.deactivateAll, target, zone),
					new C_ScriptedEvent { eventType = ScriptingEventType.delay, duration = 1 },
					Event(ScriptingEventType.activateAll, target),
					new C_ScriptedEvent { eventType = ScriptingEventType.playSound, eventLabel = "Chime", sound = Scenes.Clip("Chime", 5) },
					Event(ScriptingEventType.openGates, gate),
					new C_ScriptedEvent { eventType = ScriptingEventType.changeAIMode, eventValue = 2, singleTarget = ally.transform },
					Spawn(prefab, spawnPoint),
					new C_ScriptedEvent { eventType = ScriptingEventType.startScriptedProcedure,
						startScriptsEventData = new C_StartScriptedProcedureEvent { scriptedProceduresToExecute = new[] { other } } },
					new C_ScriptedEvent { eventType = ScriptingEventType.executeExternalEvent, singleTarget = external.transform });
				var activator = Scenes.Add<ProcedureActivator_OnTriggerStay>(zone);
				activator.targetProcedure = procedure;
				activator.subject = hero.collider;
			});
			// After 0.5 s only the events before the 1 s delay have run. Target and zone are off,
			// one Procedure_run object exists, and there is no chime object yet.
			Run(0.5f);
			Assert.False(target.active);
			Assert.False(zone.active);
			Assert.Equal(1, Count("Procedure_run"));
			Assert.Null(GameObject.Find("Zzz_sound_fromProcedure_CHIME"));
			// By 1.5 s everything after the delay has run: the chime plays from an object named
			// with its label upper-cased, and AI value 2 reads as follow. The clone sits under the
			// spawn point, the other procedure switched its target off, the external event ran
			// once, the door moved, and Procedure_run is gone.
			Run(1);
			Assert.True(target.active);
			Assert.True(GameObject.Find("Zzz_sound_fromProcedure_CHIME").audio.isPlaying);
			Assert.Equal(AIMode.follow, ally.aiMode);
			Assert.Same(spawnPoint, GameObject.Find("Spawned(Clone)").transform.parent);
			Assert.False(otherTarget.active);
			Assert.Equal(1, external.executed);
			Assert.True((gateDoor.transform.localPosition - doorStart).magnitude > 1.5f);
			Assert.Equal(0, Count("Procedure_run"));
		}

		[Fact]
		public void ProceduresStartPeriodicallyOnABlastAndOnADeath() {
			HeroController hero = StartLevel();
			GameObject tick = null;
			FollowerController victim = null;
			Engine.Build(() => {
				tick = Scenes.Prefab("Tick", g => { });
				Transform spawnPoint = Scenes.Obj("SpawnPoint", new Vector3(50, 50, 0)).transform;
				var periodic = Scenes.Add<ProcedureActivator_Periodic>(Scenes.Obj("Periodic", Vector3.zero));
				periodic.targetProcedure = Procedure("Every half second", Vector3.zero, Spawn(tick, spawnPoint));
				periodic.numRepetitions = 2;
				periodic.interval = new Vector2(0.5f, 0.5f);

				var blastTarget = Scenes.Obj("BlastTarget", new Vector3(4, 0, 0));
				Scenes.Add<BoxCollider>(blastTarget);
				Scenes.Add<ProcedureActivator_Blast>(blastTarget).scriptedProceduresToExecute =
					new[] { Procedure("On blast", Vector3.zero, Spawn(tick, spawnPoint)) };

				victim = Scenes.Follower(new Vector3(-40, 0, 0), FollowerType.antifollower);
				var assign = Scenes.Add<Trigger_AssignOnDeathProcedure>(Zone("AssignZone", Vector3.zero, 2));
				assign.targetHealthController = victim.GetComponent<HealthController>();
				assign.procedure = Procedure("On death", Vector3.zero, Spawn(tick, spawnPoint));
			});
			// Two repetitions at a fixed 0.5 s interval must give exactly 2 ticks in 2 s. The
			// blast next to the target must add a third, and the assigned victim's death a fourth.
			Run(2);
			Assert.Equal(2, Count("Tick(Clone)"));

			hero.KnockbackBlast();
			Run(1);
			Assert.Equal(3, Count("Tick(Clone)"));

			victim.GetComponent<HealthController>().ApplyDamage(float.PositiveInfinity, hero.transform, 0);
			Run(0.2f);
			Assert.Equal(4, Count("Tick(Clone)"));
		}

		[Fact]
		public void AFadeSoundEventFindsASoundPlayedUnderALowerCaseLabel() {
			StartLevel();
			Engine.Build(() => Procedure("Sounds", Vector3.zero,
				new C_ScriptedEvent { eventType = ScriptingEventType.playSound, eventLabel = "river", sound = Scenes.Clip("River", 30), eventValue = 1 },
				new C_ScriptedEvent { eventType = ScriptingEventType.fadeSound, eventLabel = "river", duration = 0.5f }).Execute(true));
			// Playing and then fading the label "river" yields an object named with RIVER and the
			// _fading suffix. Its volume has dropped after 0.1 s, and it is gone within 1 s of the
			// 0.5 s fade.
			Run(0.1f);
			AudioSource river = GameObject.Find("Zzz_sound_fromProcedure_RIVER_fading").audio;
			Assert.True(river.volume < 1);
			Run(1);
			Assert.True(river == null);
		}

		[Fact]
		public void EnteringATriggerZoneSwitchesItsTargetsAndDestroysTheZone() {
			HeroController hero = StartLevel();
			GameObject a = null, b = null, zone = null;
			Engine.Build(() => {
				a = Scenes.Obj("A", new Vector3(30, 0, 0));
				b = Scenes.Obj("B", new Vector3(30, 5, 0));
				zone = Zone("TriggerZone", new Vector3(8, 0, 0), 2);
				var trigger = Scenes.Add<Trigger>(zone);
				trigger.targets = new[] { a, b };
			});
			// The targets start switched off and the zone stays in place. Entering the zone at x 8
			// switches both targets on and destroys the zone.
			Run(0.1f);
			Assert.False(a.active || b.active);
			Assert.True(zone != null);
			hero.transform.position = new Vector3(8, 0, 0);
			Run(0.1f);
			Assert.True(a.active && b.active);
			Assert.True(zone == null);
		}

		[Fact]
		public void TheTunnelTakesTheHeroInAndLoadNextLevelUnlocksAndLoadsTheNextLevel() {
			HeroController hero = StartLevel();
			Engine.Build(() => {
				// The enterTunnel event takes the hero as its target and the tunnel object at x 5
				// as its singleTarget.
				C_ScriptedEvent enter = Event(ScriptingEventType.enterTunnel, hero.gameObject);
				enter.singleTarget = Scenes.Obj("Tunnel", new Vector3(5, 0, 0)).transform;
				Procedure("Tunnel", Vector3.zero, enter, Event(ScriptingEventType.loadNextLevel)).Execute(true);
			});
			// After 2 s the hero is in the tunnel, shrunk below half scale and moved past x 2, and
			// one level counts as finished.
			Run(2);
			Assert.True(hero.enteringTunnel);
			Assert.True(hero.transform.localScale.x < 0.5f);
			Assert.True(hero.transform.position.x > 2);
			Assert.Equal(1, PersistenceManager.GetNumLevelsFinished());
			var loads = new System.Collections.Generic.List<int>();
			// The sceneLoaded hook records each loaded index, which must be the loading scene
			// followed by the next level.
			Engine.sceneLoaded = loads.Add;
			Run(3);
			Assert.Equal(new[] { Scenes.LoadingScene, Scenes.FirstLevel + 1 }, loads);

			// From the last level, LoadNextLevel must pass through the loading scene, boot and the
			// loading scene again before reaching the menu.
			Engine.Start(Scenes.FirstLevel + Scenes.Levels - 1);
			loads.Clear();
			Camera.main.GetComponent<GUIController>().LoadNextLevel(true);
			Run(3);
			Assert.Equal(new[] { Scenes.LoadingScene, Scenes.Boot, Scenes.LoadingScene, Scenes.Menu }, loads);
		}
	}
}
