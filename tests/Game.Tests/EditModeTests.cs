/*
 * Covers two kinds of scene objects: the *_editHelper components, which preview objects while
 * Application.isPlaying is false, and scene settings objects that cap frame rate, resolution and
 * follower level. The first test builds every helper in edit mode, runs one frame and reads what
 * each preview set. It then resets into play mode to see the helpers turn themselves off. The
 * second test starts a level with the settings objects, checks what they changed, then loads the
 * next scene to see the settings object kept.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>Edit-mode helpers and scene settings.</summary>
	public class EditModeTests : EngineTest {
		/// <summary>
		/// Gives each line-based object (rope, barrier, tentacle) the LineRenderer that its
		/// helper's preview is read from.
		/// </summary>
		static GameObject Line(string name, Vector3 pos) {
			var go = Scenes.Obj(name, pos);
			Scenes.Add<LineRenderer>(go);
			return go;
		}

		[Fact]
		public void InEditModeTheHelpersPreviewLinesSizesAndFollowerLevelsAndInPlayTheyGo() {
			// Set before Engine.Build so every helper built below meets edit mode from its first
			// frame.
			Application.isPlaying = false;
			Rope rope = null;
			Waypoint waypoint = null;
			Focuspoint focus = null;
			LevelController follower = null;
			Mesh level3 = new Mesh { name = "Level3Preview" };
			Barrier barrier = null;
			Tentacle tentacle = null;
			Engine.Build(() => {
				rope = Scenes.Add<Rope>(Line("Rope", new Vector3(0, 5, 0)));
				rope.endPoint = Scenes.Obj("RopeEnd", new Vector3(0, -5, 0)).transform;
				rope.startWidth = 2;
				Scenes.Add<Rope_editHelper>(rope.gameObject);
				barrier = Scenes.Add<Barrier>(Line("Barrier", new Vector3(-5, 0, 0)));
				barrier.endPoint = Scenes.Obj("BarrierEnd", new Vector3(5, 0, 0)).transform;
				barrier.width = new float[] { 1, 3, 5 };
				Scenes.Add<Barrier_editHelper>(barrier.gameObject);
				tentacle = Scenes.Add<Tentacle>(Line("Tentacle", new Vector3(3, 3, 0)));
				tentacle.endPoint = Scenes.Obj("TentacleEnd", new Vector3(3, 9, 0)).transform;
				Scenes.Add<Tentacle_editHelper>(tentacle.gameObject);
				waypoint = Scenes.Add<Waypoint>(Scenes.Obj("Waypoint", Vector3.zero));
				waypoint.distToMoveOn = 3;
				Scenes.Add<Waypoint_editHelper>(waypoint.gameObject);
				focus = Scenes.Add<Focuspoint>(Scenes.Obj("Focus", Vector3.zero));
				focus.zoomRadius = 40;
				focus.dragRadius = 60;
				Scenes.Add<Focuspoint_editHelper>(focus.gameObject);
				var go = (GameObject)Object.Instantiate(Scenes.FollowerPrefab());
				var head = Scenes.Obj("HeadModel", Vector3.zero, go.transform.Find("Head"));
				Scenes.Add<FollowerModelUpdater>(head);
				Scenes.Visual(head, "Head");
				Scenes.Add<MeshFilter>(head);
				follower = go.GetComponent<LevelController>();
				// Six preview meshes, one per level. With actualLevel 3 the test expects the third
				// mesh, at index 2, on the head model, so the array is read from level 1.
				follower.model_previewMesh = new[] { new Mesh(), new Mesh(), level3, new Mesh(), new Mesh(), new Mesh() };
				follower.actualLevel = 3;
				Scenes.Add<Follower_editHelper>(go);
			});
			Engine.Frame();
			LineRenderer line = rope.GetComponent<LineRenderer>();
			Assert.Equal(new Vector3(0, -5, 0), line.positions[1]);
			Assert.Equal(2, line.startWidth);
			Assert.Equal(2, barrier.GetComponent<LineRenderer>().startWidth);
			// From widths 1, 3 and 5 the barrier preview is expected to draw 2 at its start and 4
			// at its end.
			Assert.Equal(4, barrier.GetComponent<LineRenderer>().endWidth);
			Assert.Equal(new Vector3(3, 9, 0), tentacle.GetComponent<LineRenderer>().positions[1]);
			Assert.Equal(Vector3.one * 3, waypoint.transform.localScale);
			Assert.Equal(Vector3.one * 18, focus.transform.localScale);
			Assert.Same(level3, follower.transform.Find("Head/HeadModel").GetComponent<MeshFilter>().sharedMesh);
			Assert.Equal(0.5f, follower.GetComponent<SphereCollider>().radius);
			Assert.Empty(rope.GetComponent<CustomLineRenderer>().GetMesh().vertices);

			Application.isPlaying = true;
			Engine.Reset();
			Start(Scenes.FirstLevel);
			Engine.Build(() => {
				waypoint = Scenes.Add<Waypoint>(Scenes.Obj("Waypoint", new Vector3(30, 30, 0)));
				Scenes.Add<Waypoint_editHelper>(waypoint.gameObject);
				rope = Scenes.Rope(new Vector3(5, 5, 0), new Vector3(5, -5, 0), false);
				Scenes.Add<Rope_editHelper>(rope.gameObject);
			});
			Engine.Frame();
			// One frame is enough for the waypoint helper to disable itself, while the rope helper
			// is expected to be off the object only by the second frame.
			Assert.False(waypoint.GetComponent<Waypoint_editHelper>().enabled);
			Engine.Frame();
			Assert.Null(rope.GetComponent<Rope_editHelper>());
		}

		[Fact]
		public void SettingsCapFrameRateResolutionAndFollowerLevelsAndKeepTheirObjectAcrossLoads() {
			Start(Scenes.FirstLevel);
			GameObject kept = null;
			Engine.Build(() => {
				Scenes.Add<SceneSettings>(Scenes.Obj("Settings", Vector3.zero)).maxFollowerLevel = 2;
				kept = Scenes.Obj("References", Vector3.zero);
				Scenes.Add<Script_ObjectWithAllReferences>(kept);
				Scenes.Add<FPSLimitter>(kept);
				Scenes.Add<LimitResolution>(Scenes.Obj("Resolution", Vector3.zero));
			});
			Run(0.1f);
			Assert.Equal(30, Application.targetFrameRate);
			Assert.Equal(320, Screen.width);
			Assert.Equal(240, Screen.height);
			// Puts the screen back to 1280 by 720 after LimitResolution shrank it to 320 by 240.
			Screen.SetResolution(1280, 720, false);
			Assert.Equal(2, LevelController.maxLevel);
			FollowerController follower = (FollowerController)Object.FindObjectOfType(typeof(FollowerController));
			// A large experience gain stops at level 2, the cap set through SceneSettings.
			follower.GetComponent<LevelController>().IncreaseExp(100);
			Assert.Equal(2, follower.GetComponent<LevelController>().actualLevel);

			// Clearing the cap before the load means the 30 checked after it must have been set
			// again once the next scene ran.
			Application.targetFrameRate = -1;
			Application.LoadLevel(Scenes.FirstLevel + 1);
			Run(0.1f);
			Assert.True(kept != null);
			Assert.Equal(30, Application.targetFrameRate);
		}
	}
}
