/*
 * Drives the level scene through the test engine. Each test starts a level, feeds simulated mouse
 * input or builds extra objects inside Engine.Build, and advances time with Run or Engine.Frame.
 * It then checks the hero, the main camera and a parallax layer. Every mouse hold ends with the
 * button released, so later runs start with no button down.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>The level scene: hero steering and the level camera.</summary>
	public class LevelTests : EngineTest {
		/// <summary>How far the hero goes in half a second while the mouse is held at a world point.</summary>
		static float PullToward(Vector3 offset) {
			HeroController hero = StartLevel();
			Vector3 start = hero.transform.position;
			Input.SetMouse(ScreenOf(start + offset), true);
			Run(0.5f);
			Input.SetMouse(Vector2.zero, false);
			// Only the x change is returned, so callers pass offsets along x.
			return hero.transform.position.x - start.x;
		}

		/// <summary>Steers the player hero to the right for a second and lets it settle.</summary>
		static void SteerRight(HeroController hero) {
			Input.SetMouse(ScreenOf(hero.transform.position + new Vector3(12, 0, 0)), true);
			Run(1);
			Input.SetMouse(Vector2.zero, false);
			Run(3);
		}

		[Fact]
		public void AHeldPointPullsThePlayerHeroFasterWhenFartherAndReleaseLeavesItHovering() {
			float near = PullToward(new Vector3(2, 0, 0));
			float far = PullToward(new Vector3(15, 0, 0));
			// With offsets of 2 and 15 units, the far pull must beat the near one by half again: a
			// near move of 0.4 needs a far move above 0.6.
			Assert.True(near > 0.3f, "near " + near);
			Assert.True(far > near * 1.5f, "near " + near + " far " + far);

			// After the second pull the mouse is already up. Two seconds let the hero settle, and
			// over the next 3 s it must stay within 3 units and move slower than 4.
			Transform hero = HeroController.playerHero;
			Run(2);
			Vector3 settled = hero.position;
			Run(3);
			Assert.True((hero.position - settled).magnitude < 3, "drifted to " + hero.position);
			Assert.True(hero.rigidbody.velocity.magnitude < 4);
		}

		[Fact]
		public void TheCameraFollowsTheHeroIsDrawnByFocusPointsZoomsAndShakes() {
			HeroController hero = StartLevel();
			Transform cam = Camera.main.transform;
			SteerRight(hero);
			Assert.True(cam.position.x > 5);
			Assert.True(Mathf.Abs(cam.position.x - hero.transform.position.x) < 1.5f, "camera at " + cam.position + ", hero at " + hero.transform.position);

			Engine.Build(() => {
				var point = Scenes.Add<Focuspoint>(Scenes.Obj("Focuspoint", hero.transform.position + new Vector3(0, 6, 0)));
				point.dragStrength = 50;
				point.dragRadius = 20;
				point.zoomRadius = 100;
				point.zoomStrength = 50;
				point.bonusCamHeight = 2;
			});
			Run(3);
			// A focus point 6 units above the hero must lift the camera more than 1.5 above it and
			// widen the orthographic size past 11.5.
			Assert.True(cam.position.y - hero.transform.position.y > 1.5f, "camera at " + cam.position);
			Assert.True(Camera.main.orthographicSize > 11.5f);

			ScriptedProcedure zoom = Build(() => Scenes.Add<ScriptedProcedure>(Scenes.Obj("Zoom", Vector3.zero)));
			zoom.events = new[] { new C_ScriptedEvent { eventType = ScriptingEventType.rezoom, eventValue = 300, duration = 0.5f } };
			zoom.Execute(false);
			Run(4);
			Assert.True(Camera.main.orthographicSize > 14.5f, "size " + Camera.main.orthographicSize);

			// With cameraFixed cleared, the largest offset over 30 frames after a blast must lie
			// between 0.02 and 0.18. Another 0.1 s later the camera must be back within 1e-4 of
			// its resting spot.
			GlobalUpdater.instance.cameraFixed = false;
			Run(0.1f);
			Vector3 still = cam.position;
			hero.KnockbackBlast();
			float most = 0;
			for (int i = 0; i < 30; ++i) { Engine.Frame(); most = Mathf.Max(most, (cam.position - still).magnitude); }
			Assert.InRange(most, 0.02f, 0.18f);
			Run(0.1f);
			Assert.True((cam.position - still).magnitude < 1e-4f, "camera left at " + cam.position);
		}

		[Fact]
		public void ParallaxLayersFollowTheCameraByTheirDistance() {
			HeroController hero = StartLevel();
			Transform layer = null;
			Engine.Build(() => {
				layer = Scenes.Obj("Layer", new Vector3(0, 0, 5)).transform;
				var paralax = Scenes.Add<Paralax>(Camera.main.gameObject);
				paralax.layers = new[] { layer };
				paralax.pseudoDistance = new[] { 5f };
			});
			Run(0.1f);
			SteerRight(hero);
			float camX = Camera.main.transform.position.x;
			Assert.True(camX > 5);
			// For a layer at pseudo distance 5 the layer x must be half the camera x, checked to
			// whole units: a camera at 8 puts it at 4. Its scale must be 0.5.
			Assert.Equal(camX / 2, layer.position.x, 0);
			Assert.Equal(0.5f, layer.localScale.x, 3);
		}
	}
}
