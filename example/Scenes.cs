// The host's part: the scenes that the Unity editor would have stored, built here in code with
// the objects, components and field values the game's scripts read. Art is blank placeholders.
using System;
using UnityEngine;

namespace Example {

/// <summary>Scene 0 holds no game script that starts the loading; this is that start. It leads to
/// the main menu, as on a fresh start, also when the last level wraps round to scene 0.</summary>
public class StartLoading : MonoBehaviour {
	/// <summary>
	/// Sets the level id to the main menu, then switches to scene 1, the loading scene.
	/// </summary>
	void Start() {
		WhatToLoad.levelId = Scenes.Menu;
		Application.LoadLevel(1);
	}
}

public static class Scenes {
	/// <summary>
	/// The first three numbers match the order Register uses. Levels counts the level scenes and
	/// FirstLevel is the first one's number, so the levels are scenes 3, 4 and 5.
	/// </summary>
	public const int Boot = 0, LoadingScene = 1, Menu = 2, FirstLevel = 3, Levels = 3;

	public static void Register() {
		Engine.RegisterScene(Boot, "Boot", BuildBoot);
		Engine.RegisterScene(LoadingScene, "Loading", BuildLoading);
		Engine.RegisterScene(Menu, "MainMenu", BuildMenu);
		// Every level scene is built by the same BuildLevel; only the names differ, Level1 to
		// Level3.
		for (int i = 0; i < Levels; ++i) Engine.RegisterScene(FirstLevel + i, "Level" + (i + 1), BuildLevel);
	}

	// ------------------------------------------------------------ helpers
	public static Texture2D Tex(string name, int w = 64, int h = 64) {
		var t = new Texture2D(w, h);
		t.name = name;
		return t;
	}

	public static Material Mat(string name) {
		var m = new Material();
		m.name = name;
		return m;
	}

	public static GameObject Obj(string name, Vector3 pos, Transform parent = null) {
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.position = pos;
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component {
		// An existing component of the type is returned instead of adding a second one, so helpers
		// can be layered on one object, e.g. Visual after Add<MeshRenderer>.
		return go.GetComponent<T>() ?? (T)go.AddComponent(typeof(T));
	}

	public static AudioClip Clip(string name, float length = 1) {
		return new AudioClip { name = name, length = length };
	}

	/// <summary>A visible placeholder: a unit quad's renderer with its own material.</summary>
	public static MeshRenderer Visual(GameObject go, string material) {
		var r = Add<MeshRenderer>(go);
		// The renderer may be reused, but it gets a new material on each call.
		r.sharedMaterial = Mat(material);
		return r;
	}

	public static Camera MainCamera(Vector3 pos, float size) {
		var go = Obj("Main Camera", pos);
		// Unity's Camera.main finds the camera by this tag.
		go.tag = "MainCamera";
		var cam = Add<Camera>(go);
		cam.orthographicSize = size;
		return cam;
	}

	/// <summary>A menu button: a box on the "NoCollission" layer that the menu's ray hits.</summary>
	static GameObject Button(string name, Vector3 pos) {
		var go = Obj(name, pos);
		go.layer = LayerMask.NameToLayer("NoCollission");
		Visual(go, name);
		// The collider box is 4 by 3 by 1 units around the button's position.
		Add<BoxCollider>(go).size = new Vector3(4, 3, 1);
		go.transform.localScale = Vector3.one;
		return go;
	}

	// ------------------------------------------------------------ scene 0: boot
	static void BuildBoot() {
		MainCamera(new Vector3(0, 0, -10), 5);
		var go = Obj("WhatToLoad", Vector3.zero);
		// Both go on one object; StartLoading's Start sets the level id on WhatToLoad and leaves
		// scene 0.
		Add<WhatToLoad>(go);
		Add<StartLoading>(go);
	}

	// ------------------------------------------------------------ scene 1: loading
	static void BuildLoading() {
		MainCamera(new Vector3(0, 0, -10), 5);
		// The loading scene has only a camera and the Loading component with its icon.
		Add<Loading>(Obj("Loading", Vector3.zero)).loadingIco = Tex("LoadingIcon", 96, 96);
	}

	// ------------------------------------------------------------ scene 2: main menu
	public static readonly Vector2 MenuCenter = new Vector2(42, 24);
	/// <summary>
	/// Three buttons sit at y 24, About at x 34, Play at 42 and Levels at 50; Rate, Facebook and
	/// Twitter sit below them at y 17 with the same x values.
	/// </summary>
	public static readonly Vector3 PlayPos = new Vector3(42, 24, 0), LevelsPos = new Vector3(50, 24, 0),
		AboutPos = new Vector3(34, 24, 0), RatePos = new Vector3(42, 17, 0), FacebookPos = new Vector3(34, 17, 0),
		TwitterPos = new Vector3(50, 17, 0);

	static void BuildMenu() {
		Camera cam = MainCamera(new Vector3(MenuCenter.x, MenuCenter.y, -10), 10);
		var target = Obj("CameraTarget", new Vector3(MenuCenter.x, MenuCenter.y, 0));
		// The camera's CameraTargetMovement eases it toward the target's x and y.
		Add<CameraTargetMovement>(cam.gameObject).player = target.transform;

		var preview = Obj("LevelPreview", Vector3.zero);
		preview.tag = "LevelPreview";
		preview.layer = LayerMask.NameToLayer("NoCollission");
		Visual(preview, "Preview");
		Add<BoxCollider>(preview);
		// The preview is turned into a prefab and taken out of the scene; the menu gets it as
		// basePreviewPrefab below.
		Engine.MakePrefab(preview);

		var menuGO = Obj("MainMenu", Vector3.zero);
		var menu = Add<MainMenu>(menuGO);
		Add<ReadSceneNames>(menuGO).scenes = Engine.sceneNames;
		// One preview material for each level, so the array length equals Levels.
		menu.levelPreviewMats = new Material[Levels];
		for (int i = 0; i < Levels; ++i) menu.levelPreviewMats[i] = Mat("Level" + (i + 1) + "Preview");
		menu.unlocked = Mat("Unlocked");
		menu.locked = Mat("Locked");
		menu.basePreviewPrefab = preview;
		menu.previewsEnlargeKoef = 0.2f;
		// The component added to the camera earlier in this method, fetched again from the camera.
		menu.camTarget = cam.GetComponent<CameraTargetMovement>();
		menu.credits = Obj("Credits", new Vector3(-7.5f, 29.5f, 0)).transform;
		menu.playButton = Button("Play", PlayPos);
		menu.levelsButton = Button("Levels", LevelsPos);
		menu.aboutButton = Button("About", AboutPos);
		menu.rateButton = Button("Rate", RatePos);
		menu.facebookButton = Button("Facebook", FacebookPos);
		menu.twitterButton = Button("Twitter", TwitterPos);
		menu.backButtonTexture_about = Tex("BackAbout", 70, 70);
		menu.backButtonTexture_levels = Tex("BackLevels", 70, 70);
		menu.exit_yes = Tex("ExitYes", 128, 128);
		menu.exit_no = Tex("ExitNo", 128, 128);
		menu.menuGUIStyle = new GUIStyle();
	}

	// ------------------------------------------------------------ scenes 3 and on: levels
	/// <summary>A prefab: built like a scene object, then taken out of the scene.</summary>
	public static GameObject Prefab(string name, Action<GameObject> build) {
		// The build action runs while the object is still an ordinary scene object; only
		// afterwards is it made a prefab.
		var go = new GameObject(name);
		build(go);
		return Engine.MakePrefab(go);
	}

	public static Rigidbody Body(GameObject go, float mass, float drag) {
		var rb = Add<Rigidbody>(go);
		rb.mass = mass;
		rb.drag = drag;
		rb.useGravity = false;
		// No gravity, and the body can move only in the z = 0 plane and turn only about z.
		rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		return rb;
	}

	/// <summary>
	/// A blast prefab holds the component T and a trigger sphere of radius 1.
	/// </summary>
	static GameObject Blast<T>(string name) where T : Component {
		return Prefab(name, go => {
			Add<T>(go);
			Visual(go, name);
			var c = Add<SphereCollider>(go);
			c.isTrigger = true;
			c.radius = 1;
		});
	}

	static GameObject Cell(string name) {
		return Prefab(name, go => {
			Add<HeroHeadCell>(go);
			// Cells are light bodies: mass 0.1 and drag 1.
			Body(go, 0.1f, 1);
			Visual(go, name);
		});
	}

	public static C_BlastProperties BlastProperties(GameObject prefab, GameObject restored, float radius, float strength, float delay) {
		// Each call makes its own Restored clip.
		return new C_BlastProperties { prefab = prefab, restoredVisual = restored, restoredSound = Clip("Restored"),
			radius = radius, strength = strength, delay = delay };
	}

	/// <summary>A hero as HeroController, HeroMovement and HealthController need it.</summary>
	public static HeroController Hero(string name, string tag, Vector3 pos, bool player) {
		var go = Obj(name, pos);
		go.tag = tag;
		// Only the player hero goes on the Player layer; the tag is set for every hero.
		if (player) go.layer = LayerMask.NameToLayer("Player");
		var hero = Add<HeroController>(go);
		hero.player = player;
		var movement = Add<HeroMovement>(go);
		movement.acceleration = 1800;
		var health = Add<HealthController>(go);
		health.maxHealth = 10;
		health.startHealth = 6;
		// Mass 20 and drag 2, on the same plane-locked body that Body sets up for every moving
		// object.
		Body(go, 20, 2);
		var capsule = Add<CapsuleCollider>(go);
		capsule.radius = 0.8f;
		capsule.height = 1.6f;
		Add<AudioSource>(go);
		var fade = Add<FadeSound>(go);
		fade.fadeOnStart = false;
		fade.destroyAfter = false;
		Add<ScriptedMovementController>(go);
		Visual(go, name);
		var influence = Obj("Influence", pos, go.transform);
		Add<MeshRenderer>(influence).sharedMaterial = new Material("_TintColor") { name = "Influence" };

		// One restored-visual prefab is shared by all three blasts.
		GameObject restored = Prefab("RestoredVisual", r => Add<DelayedDestroy>(r));
		// All three blasts reach a radius of 15; they differ in strength (25, 10, 6) and delay (3,
		// 3, 5).
		hero.knockback = BlastProperties(Blast<Knockback>("Knockback"), restored, 15, 25, 3);
		hero.callback = BlastProperties(Blast<Callback>("Callback"), restored, 15, 10, 3);
		hero.payback = BlastProperties(Blast<Payback>("Payback"), restored, 15, 6, 5);
		hero.paybackChannelingSound = Clip("PaybackChanneling", 2);
		hero.cells = new C_HeroCells {
			whiteCellPrefab = Cell("WhiteCell"), blackCellPrefab = Cell("BlackCell"), redCellPrefab = Cell("RedCell"),
			greenCellPrefab = Cell("GreenCell"), blueCellPrefab = Cell("BlueCell"),
			whiteCells = new[] { new Vector3(0, 0, 10), new Vector3(0, 0, 12), new Vector3(0, 0, 14) },
			blackCells = new Vector3[0],
			redCells = new[] { new Vector3(0, 0, 5) }, greenCells = new[] { new Vector3(0, 0, 6) }, blueCells = new[] { new Vector3(0, 0, 7) }
		};
		return hero;
	}

	/// <summary>
	/// Built once by FollowerPrefab and then reused; LevelCore clears it, so each level build makes
	/// its own.
	/// </summary>
	static GameObject followerPrefab;

	/// <summary>A follower prefab with everything FollowerController needs.</summary>
	public static GameObject FollowerPrefab() {
		if (followerPrefab != null) return followerPrefab;
		// Six head-model prefabs, each with a FollowerModelUpdater, are handed to the follower as
		// models_head.
		GameObject[] heads = new GameObject[6];
		for (int i = 0; i < 6; ++i)
			heads[i] = Prefab("HeadModel" + (i + 1), h => { Add<FollowerModelUpdater>(h); Visual(h, "Head"); });
		followerPrefab = Prefab("Follower", go => {
			go.tag = "Follower";
			var fc = Add<FollowerController>(go);
			Add<FollowerTail2>(go);
			Add<FollowerDeactivator>(go);
			Add<FollowersGenerator_informer_destroy>(go);
			Body(go, 1, 2);
			Add<SphereCollider>(go).radius = 0.4f;
			Obj("Head", Vector3.zero, go.transform);
			Obj("Misc", Vector3.zero, go.transform);
			fc.materials = new[] { Mat("Follower"), Mat("Antifollower") };
			fc.finMaterials = new[] { Mat("FollowerFin"), Mat("AntifollowerFin") };
			fc.glowMaterials = new[] { Mat("FollowerGlow"), Mat("AntifollowerGlow") };
			fc.particleColors = new[] { Color.white, Color.black };
			fc.biteSounds = new[] { Clip("Bite") };
			fc.newFollowerSounds = new[] { Clip("NewFollower") };
			fc.idleSoundsFollowers = new[] { Clip("FollowerIdle") };
			fc.idleSoundsAntifollowers = new[] { Clip("AntifollowerIdle") };
			fc.enemySpottedSoundsFollowers = new[] { Clip("EnemySpotted") };
			fc.enemySpottedSoundsAntifollowers = new[] { Clip("EnemySpottedEvil") };
			go.GetComponent<LevelController>().models_head = heads;
		});
		// Registered under this path, so code that loads Prefabs/Follower through Resources gets
		// the same prefab.
		Resources.Add("Prefabs/Follower", followerPrefab);
		return followerPrefab;
	}

	/// <summary>A creature the player steers directly.</summary>
	public static FollowerController_Player PlayerCreature(Vector3 pos) {
		var go = Obj("PlayerCreature", pos);
		go.tag = "Follower";
		var fc = Add<FollowerController_Player>(go);
		Body(go, 1, 2);
		Add<SphereCollider>(go).radius = 0.4f;
		Visual(go, "PlayerCreature");
		Obj("Head", pos, go.transform);
		Obj("Misc", pos, go.transform);
		fc.materials = new[] { Mat("Follower"), Mat("Antifollower") };
		fc.finMaterials = new[] { Mat("FollowerFin"), Mat("AntifollowerFin") };
		fc.glowMaterials = new[] { Mat("FollowerGlow"), Mat("AntifollowerGlow") };
		fc.particleColors = new[] { Color.white, Color.black };
		fc.biteSounds = new[] { Clip("Bite") };
		// The player creature shares the follower prefab's head models; calling FollowerPrefab
		// here builds that prefab if this level has not built it yet.
		go.GetComponent<LevelController>().models_head = FollowerPrefab().GetComponent<LevelController>().models_head;
		return fc;
	}

	public static FollowerController Follower(Vector3 pos, FollowerType type) {
		// Each follower is a clone of the prefab; its type and tag are set on the clone, so the
		// prefab keeps its own.
		var go = (GameObject)UnityEngine.Object.Instantiate(FollowerPrefab(), pos, Quaternion.identity);
		var fc = go.GetComponent<FollowerController>();
		fc.followerType = type;
		// The tag follows the type: Follower for followers, Antifollower for everything else.
		go.tag = type == FollowerType.follower ? "Follower" : "Antifollower";
		return fc;
	}

	/// <summary>The level's camera (CameraMovement and GUIController), GlobalUpdater and player hero.</summary>
	public static HeroController LevelCore() {
		// Cleared first, so the first follower built in this level makes a new prefab instead of
		// reusing the one from an earlier scene build.
		followerPrefab = null;
		Add<GlobalUpdater>(Obj("GlobalUpdater", Vector3.zero));
		Camera cam = MainCamera(new Vector3(0, 0, -10), 10);
		var gui = Add<GUIController>(cam.gameObject);
		gui.pauseMenuButtonTexture = Tex("Pause");
		gui.rewindMenuButtonTexture = Tex("Rewind");
		gui.restartMenuButtonTexture = Tex("Restart");
		gui.exitMenuButtonTexture = Tex("Exit");
		gui.cutsceneIco = Tex("CutsceneIcon");
		gui.loadingIco = Tex("LoadingIcon");
		gui.menuGUIStyle = new GUIStyle();
		// The menu's own flag, set true here for every level.
		gui.pauseGameWhileMenuOpened = true;
		// The player hero starts at the origin with the tag Hero.
		return Hero("Hero", "Hero", Vector3.zero, true);
	}

	public static Rope Rope(Vector3 start, Vector3 end, bool gravity) {
		var go = Obj("Rope", start);
		var rope = Add<Rope>(go);
		Add<RopeDeactivator>(go);
		Visual(go, "Rope");
		// The end point is a separate root object, not a child of the rope.
		rope.endPoint = Obj("RopeEnd", end).transform;
		rope.gravityEnabled = gravity;
		rope.collisionsEnabled = true;
		var rub = Add<Rope_rubSoundController>(go);
		rub.sounds = new[] { Clip("Rub") };
		rub.sensitivityTreshold = 1;
		return rope;
	}

	public static Tentacle Tentacle(Vector3 start, Vector3 end) {
		var go = Obj("Tentacle", start);
		var tentacle = Add<Tentacle>(go);
		Add<RopeDeactivator>(go);
		Visual(go, "Tentacle");
		tentacle.endPoint = Obj("TentacleEnd", end).transform;
		return tentacle;
	}

	public static Barrier Barrier(Vector3 start, Vector3 end) {
		var go = Obj("Barrier", start);
		var barrier = Add<Barrier>(go);
		Add<RopeDeactivator>(go);
		// The renderer from Visual gets a 256 by 64 texture on its new material.
		Visual(go, "Barrier").sharedMaterial.mainTexture = Tex("BarrierTexture", 256, 64);
		barrier.endPoint = Obj("BarrierEnd", end).transform;
		// Three width keys spread from start to end, so the strip is full width at both ends and
		// half width at its middle point.
		barrier.width = new float[] { 1, 0.5f, 1 };
		// Barrier.Start copies this value to the joints of its segments.
		barrier.breakForce = 1500;
		return barrier;
	}

	public static Snake Snake(Vector3 pos, int segments) {
		var go = Obj("Snake", pos);
		var snake = Add<Snake>(go);
		Add<CustomLineRenderer>(go);
		Visual(go, "Snake");
		snake.numSegments = segments;
		snake.segmentsRadius = 0.1f;
		// The head is a child of the snake and carries its own body (mass 50, drag 1) and sphere
		// collider.
		var head = Obj("SnakeHead", pos, go.transform);
		Add<SnakeHeadMovement>(head).rotateLerpKoef = 0.1f;
		Body(head, 50, 1);
		Add<SphereCollider>(head);
		Add<RotateAccordingToDirection>(head);
		Visual(head, "SnakeHead");
		snake.head = head;
		return snake;
	}

	public static Current Current(Vector3 pos, Vector2 size, float intensity) {
		var go = Obj("Current", pos);
		var current = Add<Current>(go);
		// Only intensityA is set, so durationA keeps its default and the current stays at this
		// intensity.
		current.intensityA = intensity;
		var box = Add<BoxCollider>(go);
		box.isTrigger = true;
		// The trigger box is 4 units deep, with the given width and height.
		box.size = new Vector3(size.x, size.y, 4);
		var sound = Add<CurrentSound>(go);
		sound.weakCurrentSound = Clip("WeakCurrent");
		sound.mediumCurrentSound = Clip("MediumCurrent");
		sound.strongCurrentSound = Clip("StrongCurrent");
		Add<CurrentParticles>(Obj("CurrentParticles", pos, go.transform));
		return current;
	}

	/// <summary>A plain body the current can carry: a rigidbody with a CurrentHandler.</summary>
	public static Rigidbody Drifter(Vector3 pos) {
		var go = Obj("Drifter", pos);
		Add<CurrentHandler>(go);
		Add<SphereCollider>(go);
		// Zero drag, so a drifter keeps moving once the current has pushed it.
		return Body(go, 1, 0);
	}

	static void BuildLevel() {
		// Three followers start near the player hero at the origin, with one antifollower farther
		// off at x 40.
		LevelCore();
		Follower(new Vector3(3, 2, 0), FollowerType.follower);
		Follower(new Vector3(-3, 2, 0), FollowerType.follower);
		Follower(new Vector3(2, -3, 0), FollowerType.follower);
		Follower(new Vector3(40, 0, 0), FollowerType.antifollower);
		Rope(new Vector3(60, 10, 0), new Vector3(60, 0, 0), true);
		Tentacle(new Vector3(70, -10, 0), new Vector3(70, -2, 0));
		// The rope, tentacle, barrier and snake are placed one after another along the x axis,
		// from x 60 to 100.
		Barrier(new Vector3(80, 5, 0), new Vector3(80, -5, 0));
		Snake(new Vector3(100, 0, 0), 8);
		Current(new Vector3(0, 40, 0), new Vector2(20, 10), 20);
		// The current's box spans x -10 to 10 and y 35 to 45, so the drifter at (-5, 40) starts
		// inside it.
		Drifter(new Vector3(-5, 40, 0));
	}
}
}
