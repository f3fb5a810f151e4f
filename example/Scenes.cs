// The host's part: the scenes that the Unity editor would have stored, built here in code with
// the objects, components and field values the game's scripts read. Art is blank placeholders.
using System;
using UnityEngine;

namespace Example {

/// <summary>Scene 0 holds no game script that starts the loading; this is that start.</summary>
public class StartLoading : MonoBehaviour {
	void Start() { Application.LoadLevel(1); }
}

public static class Scenes {
	public const int Boot = 0, LoadingScene = 1, Menu = 2, FirstLevel = 3, Levels = 3;

	public static void Register() {
		Engine.RegisterScene(Boot, "Boot", BuildBoot);
		Engine.RegisterScene(LoadingScene, "Loading", BuildLoading);
		Engine.RegisterScene(Menu, "MainMenu", BuildMenu);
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
		return go.GetComponent<T>() ?? (T)go.AddComponent(typeof(T));
	}

	public static AudioClip Clip(string name, float length = 1) {
		return new AudioClip { name = name, length = length };
	}

	/// <summary>A visible placeholder: a unit quad's renderer with its own material.</summary>
	public static MeshRenderer Visual(GameObject go, string material) {
		var r = Add<MeshRenderer>(go);
		r.sharedMaterial = Mat(material);
		return r;
	}

	public static Camera MainCamera(Vector3 pos, float size) {
		var go = Obj("Main Camera", pos);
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
		Add<BoxCollider>(go).size = new Vector3(4, 3, 1);
		go.transform.localScale = Vector3.one;
		return go;
	}

	// ------------------------------------------------------------ scene 0: boot
	static void BuildBoot() {
		MainCamera(new Vector3(0, 0, -10), 5);
		var go = Obj("WhatToLoad", Vector3.zero);
		Add<WhatToLoad>(go);
		Add<StartLoading>(go);
	}

	// ------------------------------------------------------------ scene 1: loading
	static void BuildLoading() {
		MainCamera(new Vector3(0, 0, -10), 5);
		Add<Loading>(Obj("Loading", Vector3.zero)).loadingIco = Tex("LoadingIcon", 96, 96);
	}

	// ------------------------------------------------------------ scene 2: main menu
	public static readonly Vector2 MenuCenter = new Vector2(42, 24);
	public static readonly Vector3 PlayPos = new Vector3(42, 24, 0), LevelsPos = new Vector3(50, 24, 0),
		AboutPos = new Vector3(34, 24, 0), RatePos = new Vector3(42, 17, 0), FacebookPos = new Vector3(34, 17, 0),
		TwitterPos = new Vector3(50, 17, 0);

	static void BuildMenu() {
		Camera cam = MainCamera(new Vector3(MenuCenter.x, MenuCenter.y, -10), 10);
		var target = Obj("CameraTarget", new Vector3(MenuCenter.x, MenuCenter.y, 0));
		Add<CameraTargetMovement>(cam.gameObject).player = target.transform;

		var preview = Obj("LevelPreview", Vector3.zero);
		preview.tag = "LevelPreview";
		preview.layer = LayerMask.NameToLayer("NoCollission");
		Visual(preview, "Preview");
		Add<BoxCollider>(preview);
		Engine.MakePrefab(preview);

		var menuGO = Obj("MainMenu", Vector3.zero);
		var menu = Add<MainMenu>(menuGO);
		Add<ReadSceneNames>(menuGO).scenes = Engine.sceneNames;
		menu.levelPreviewMats = new Material[Levels];
		for (int i = 0; i < Levels; ++i) menu.levelPreviewMats[i] = Mat("Level" + (i + 1) + "Preview");
		menu.unlocked = Mat("Unlocked");
		menu.locked = Mat("Locked");
		menu.basePreviewPrefab = preview;
		menu.previewsEnlargeKoef = 0.2f;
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
	static void BuildLevel() {
		MainCamera(new Vector3(0, 0, -10), 10);
	}
}
}
