/*
 * Drives a three-screen start menu (main, levels, about), showing each screen by pinning the
 * camera target to a fixed point. FixedUpdate samples one pointer position per physics step and
 * passes it to the swipe, tap and scroll handlers. Only after that does it update the press-start
 * and last-position fields, so each handler still sees the previous step's press. Taps become
 * raycasts against menu objects, swipes switch screens, and the levels gallery scrolls a column of
 * preview objects with momentum and snapping. OnGUI handles the back key, the exit dialog fade and
 * the plain level list, and every launch goes through LoadLevel.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class MainMenu : MonoBehaviour {
	[DoNotSerialize]
	public Material[] levelPreviewMats;
	[DoNotSerialize]
	public Material unlocked;
	[DoNotSerialize]
	public Material locked;
	[DoNotSerialize]
	public GameObject basePreviewPrefab;
	[DoNotSerialize]
	public bool levelGallery = true;
	[DoNotSerialize]
	public float previewsSize = 5;
	[DoNotSerialize]
	public float previewsSpacing = 5;
	[DoNotSerialize]
	public float previewsEnlargeKoef;
	[DoNotSerialize]
	public Transform credits;
	[DoNotSerialize]
	public GameObject playButton;
	[DoNotSerialize]
	public GameObject levelsButton;
	[DoNotSerialize]
	public GameObject aboutButton;
	[DoNotSerialize]
	public GameObject rateButton;
	string rateButtonURL = "market://details?id=com.example.menugame";
	[DoNotSerialize]
	public GameObject facebookButton;
	[DoNotSerialize]
	public GameObject twitterButton;
	/// <summary>
	/// These are the camera target points for the main, levels and about screens; the levels point
	/// is also where the centred preview sits.
	/// </summary>
	[DoNotSerialize]
	public Vector2 camTargetTargetPos_default = new Vector2(42, 24);
	[DoNotSerialize]
	public Vector2 camTargetTargetPos_levels = new Vector2(73.5f, 30);
	[DoNotSerialize]
	public Vector2 camTargetTargetPos_about = new Vector2(-7.5f, 30);
	[DoNotSerialize]
	public CameraTargetMovement camTarget;
	[DoNotSerialize]
	public Texture backButtonTexture_about;
	[DoNotSerialize]
	public Texture backButtonTexture_levels;
	[DoNotSerialize]
	public Texture2D exit_yes;
	[DoNotSerialize]
	public Texture2D exit_no;
	Texture2D onePixBlackTexture;
	bool exitDialogVisible = false;
	/// <summary>
	/// Fade progress of the exit dialog, from 0 (hidden) to 1 (shown); OnGUI advances it by
	/// Time.deltaTime, so a full fade takes about a second.
	/// </summary>
	float exitDialogTimer;
	[DoNotSerialize]
	public GUIStyle menuGUIStyle;
	bool levelLoading;
	/// <summary>
	/// Display names indexed by build index, read in Start; only the non-gallery list uses them.
	/// </summary>
	string[] sceneNames;
	public static bool NorteZoCheatsEnabled;
	public static bool showFpsEnabled;
	/// <summary>
	/// List scroll state: menuTop eases toward menuTopTarget and menuTopSpeed carries fling
	/// momentum. In gallery mode these are world units and snapped values are 0 or negative
	/// multiples of previewsSpacing; otherwise they are pixels.
	/// </summary>
	float menuTopTarget;
	float menuTop;
	float menuTopSpeed;
	[DoNotSerialize]
	public float aboutYMin = 29.5f;
	[DoNotSerialize]
	public float aboutYMax = 82.75f;
	float aboutPosTarget = 29.5f;
	float aboutPos = 29.5f;
	/// <summary>
	/// Vector2.zero means no pointer, so a press at exactly (0,0) reads as no press. startTouchPos
	/// is where the press began, lastTouchPos the previous step's position and touchPosNow this
	/// step's.
	/// </summary>
	Vector2 startTouchPos = Vector2.zero;
	float startTouchTime = -100;
	bool touchIsDrag;
	Vector2 lastTouchPos = Vector2.zero;
	Vector2 touchPosNow = Vector2.zero;
	Texture2D onePixTransparentTexture;
	public MenuScreen actualScreen = MenuScreen.main;
	GameObject[] previews;
	Transform[] previewsT;
	Renderer[] previewsR;
	/// <summary>
	/// Set in Start so that tap raycasts only hit objects on the NoCollission layer.
	/// </summary>
	static int noCollisionsLayerMask;
	int numLevelsFinished;
	bool backButtonPressed;
	[DoNotSerialize]
	public string cheat = string.Empty;

	/// <summary>
	/// Each preview starts previewsSpacing below the previous one, e.g. with spacing 5 preview 2
	/// starts at y 30 - 10 = 20.
	/// </summary>
	public void Start () {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		onePixBlackTexture = new Texture2D(1, 1);
		onePixBlackTexture.SetPixel(0, 0, Color.black);
		onePixBlackTexture.Apply();

		// Progress is read before RefreshRateButton and the preview loop because both branch on
		// numLevelsFinished.
		numLevelsFinished = PersistenceManager.GetNumLevelsFinished();
		RefreshRateButton();
		
		noCollisionsLayerMask = 1 << LayerMask.NameToLayer("NoCollission");
		
		camTarget.player.position = camTargetTargetPos_default;
		previews = new GameObject[levelPreviewMats.Length];
		previewsT = new Transform[levelPreviewMats.Length];
		previewsR = new Renderer[levelPreviewMats.Length];
		for (int i = 0; i < levelPreviewMats.Length; i++) {
			previews[i] = (GameObject) Instantiate(basePreviewPrefab);
			previewsR[i] = previews[i].renderer;
			// With 3 levels finished, previews 0-2 show their own image, 3 gets the unlocked
			// material and 4 onward are locked. Locked ones use renderer.material, which gives
			// each renderer its own copy, so their alpha can be faded separately.
			if (i == numLevelsFinished) {
				previewsR[i].sharedMaterial = unlocked;
			}
			else if (i > numLevelsFinished) {
				previewsR[i].material = locked;		//locked
			}
			else {
				previewsR[i].sharedMaterial = levelPreviewMats[i];
			}
			previewsT[i] = previews[i].transform;
			previewsT[i].position = camTargetTargetPos_levels - Vector2.up * i * previewsSpacing;
		}

		onePixTransparentTexture = new Texture2D(1, 1);
		onePixTransparentTexture.SetPixel(0, 0, new Color(0, 0, 0, 0));
		onePixTransparentTexture.Apply();

		// Requires a ReadSceneNames component on the same GameObject.
		sceneNames = ((ReadSceneNames) GetComponent(typeof(ReadSceneNames))).scenes;
	}

	/// <summary>
	/// Shows the rate button only on the Android target and only after at least 13 finished levels;
	/// ResetPreviews calls it again when progress changes.
	/// </summary>
	public virtual void RefreshRateButton () {
		if (MySettings.targetPlatform == TargetPlatform.android) {
			rateButtonURL = "market://details?id=com.example.menugame";
			if (numLevelsFinished >= 13) {
				rateButton.SetActive(true);
			}
			else {
				rateButton.SetActive(false);
			}
		}
		else {
			rateButton.SetActive(false);
		}
	}

	public void FixedUpdate () {
		// While the exit dialog is up nothing runs, so taps and swipes behind it are ignored.
		if (exitDialogVisible) {
			return;
		}
		int i;
		touchPosNow = Vector2.zero;
		if (Input.touchCount >= 1) {
			touchPosNow = Input.GetTouch(0).position;
		}
		// Mouse input overrides touch; on the step the pointer is released, touchPosNow stays
		// zero, which the handlers treat as the release.
		if (Input.GetMouseButton(0)) {
			touchPosNow = Input.mousePosition;
		}
		// Runs before the per-screen logic and may change actualScreen within this same step.
		HandleHorizontalSwipe();
		if (actualScreen == MenuScreen.main) { // main
			if (HandleClick()) {
				Clicked_Main(startTouchPos);
			}
			camTarget.player.position = camTargetTargetPos_default;
		}
		else if (actualScreen == MenuScreen.about) { // About
			camTarget.player.position = camTargetTargetPos_about;
			if (HandleClick()) {
				Clicked_About(startTouchPos);
			}
			// With no drag the credits creep upward 0.05 per step until aboutYMax; a drag may
			// overshoot each limit by 0.5, and this clamp pulls it back after release.
			if (!HandleSwipe_Vertical_About()) {
				aboutPosTarget += 0.05f;
				aboutPosTarget = Mathf.Clamp(aboutPosTarget, aboutYMin, aboutYMax);
			}
			// Covers a fifth of the remaining gap per step, an exponential ease.
			aboutPos = Mathf.Lerp(aboutPos, aboutPosTarget, 0.2f);
			Vector3 creditsPosition = credits.position;
			creditsPosition.y = aboutPos;
			credits.position = creditsPosition;
		}
		else if (actualScreen == MenuScreen.levels) { // levels
			camTarget.player.position = camTargetTargetPos_levels;
			if (levelGallery) {
				if (HandleClick()) {
					Clicked_Levels(startTouchPos);
				}
				// The else below belongs to the speed test, not the drag test, so nothing happens
				// while dragging. After release, a speed above 0.1 keeps coasting and decays to
				// 0.9375 of itself per step; anything slower snaps.
				if (!HandleSwipe_Vertical_World()) if (Mathf.Abs(menuTopSpeed) > 0.1f) {
					menuTopTarget += menuTopSpeed;
					menuTopSpeed = Mathf.Lerp(menuTopSpeed, menuTopSpeed * 0.75f, 0.25f);
					// Coasting past either end stops the momentum; e.g. 4 finished and 10 scenes
					// in the build give min(5, 7) * 5 = 25, so the range is -25 to 5 with spacing
					// 5.
					if (menuTop < -Mathf.Min(numLevelsFinished + 1, Application.levelCount - 3) * previewsSpacing || menuTop > previewsSpacing) {
						menuTopSpeed = 0;
						menuTopTarget = Mathf.Clamp(menuTopTarget, -Mathf.Min(numLevelsFinished + 1, Application.levelCount - 3) * previewsSpacing, previewsSpacing);
					}
				}
				else {
					menuTopSpeed = 0;
					// Snaps to the nearest preview (e.g. -12.3 / 5 rounds to -2, giving -10), then
					// clamps to 0 down to -min(numLevelsFinished, levelCount - 4) * spacing, a
					// tighter range than while dragging.
					menuTopTarget = Mathf.RoundToInt(menuTopTarget / previewsSpacing) * previewsSpacing;
					menuTopTarget = Mathf.Clamp(menuTopTarget, -Mathf.Min(numLevelsFinished, Application.levelCount - 4) * previewsSpacing, 0);
				}
				menuTop = Mathf.Lerp(menuTop, menuTopTarget, 0.2f);
				float height = Camera.mainCamera.orthographicSize;
				for (i = 0; i < previewsT.Length; i++) {
					previewsT[i].position = camTargetTargetPos_levels - Vector2.up * (i * previewsSpacing + menuTop);
					// The ratio is the distance from the centre line in units of orthographicSize:
					// 0 at the centre, 1 half a screen height away.
					float posDiffRatio = Mathf.Abs(previewsT[i].position.y - camTargetTargetPos_levels.y) / height;
					// The z goes from -0.91 at the centre to -0.9 at ratio 1, separating
					// overlapping previews by distance from the centre.
					float posZ = -0.9f + (posDiffRatio - 1) * 0.01f;
					Vector3 previewPosition = previewsT[i].position;
					previewPosition.z = posZ;
					previewsT[i].position = previewPosition;
					// Alpha is 1 - ratio, so a preview half a screen away is invisible; for
					// finished and unlocked previews this writes to the shared material itself.
					if (i == numLevelsFinished) {
						float brightness = 1 - posDiffRatio;
						Color previewColor = previewsR[i].sharedMaterial.color;
						previewColor.a = brightness;
						previewsR[i].sharedMaterial.color = previewColor;
					}
					else if (i > numLevelsFinished) {
						float brightness = 1 - posDiffRatio;
						Color previewColor = previewsR[i].material.color;
						previewColor.a = brightness;
						previewsR[i].material.color = previewColor;
					}
					else {
						float brightness = 1 - posDiffRatio;
						Color previewColor = previewsR[i].sharedMaterial.color;
						previewColor.a = brightness;
						previewsR[i].sharedMaterial.color = previewColor;
					}
					// With size 5 and enlarge factor 0.2, a centred preview scales to 5 * 0.9 *
					// 1.3 = 5.85 and one at ratio 1 to 4.95.
					previewsT[i].localScale = Vector3.one * previewsSize * 0.9f * (1 + previewsEnlargeKoef * (1.5f - posDiffRatio));
				}
			}
			else {
				HandleSwipe_Vertical();
				menuTop = Mathf.Lerp(menuTop, menuTopTarget, 0.2f);
			}
		}
		// Press bookkeeping runs last so the handlers above still saw the old start. No pointer
		// ends the press, the first pointed step starts one, and moving beyond Screen.width / 40
		// pixels marks a drag, which stops it counting as a tap. That threshold uses integer
		// division: 20 px on an 800 px screen.
		if (touchPosNow == Vector2.zero) {
			startTouchPos = Vector2.zero;
		}
		else if (startTouchPos == Vector2.zero) {
			startTouchPos = touchPosNow;
			startTouchTime = Time.time;
			touchIsDrag = false;
		}
		else if (Vector2.SqrMagnitude(touchPosNow - startTouchPos) > Screen.width / 40 * (Screen.width / 40)) {
			touchIsDrag = true;
		}
		lastTouchPos = touchPosNow;
	}

	public virtual void OnGUI () {
		// OnGUI can run several times per frame while GetKeyDown stays true, so backButtonPressed
		// makes each Escape press act once. On main it toggles the exit dialog; elsewhere it
		// returns to main.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (!backButtonPressed) {
				backButtonPressed = true;
				if (actualScreen == MenuScreen.main) { // main
					exitDialogVisible = !exitDialogVisible;
				}
				else {
					SetActualScreen(MenuScreen.main);
				}
			}
		}
		else {
			backButtonPressed = false;
		}
		// The dialog is also drawn during fade-out, but its buttons act only while
		// exitDialogVisible is set.
		if (exitDialogTimer > 0) {
			float transparency = Mathf.Lerp(0, 0.6666f, exitDialogTimer);
			Color c = GUI.color;
			c.a = transparency;
			GUI.color = c;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), onePixBlackTexture, ScaleMode.StretchToFill, false);
			transparency = Mathf.Lerp(0, 1, exitDialogTimer);
			c = GUI.color;
			c.a = transparency;
			GUI.color = c;
			// Buttons are square and at most a fifth of the screen height. Yes starts 1.5 sizes
			// left of centre and No half a size right, leaving one button width between them.
			int buttonSize = Mathf.Min(exit_yes.height, Screen.height / 5);
			if (GUI.Button(new Rect(Screen.width / 2f - buttonSize * 1.5f, (Screen.height - (float) buttonSize) / 2, buttonSize, buttonSize), exit_yes, menuGUIStyle)) {
				if (exitDialogVisible) {
					Application.Quit();
				}
			}
			if (GUI.Button(new Rect((Screen.width + buttonSize) / 2f, (Screen.height - (float) buttonSize) / 2, buttonSize, buttonSize), exit_no, menuGUIStyle)) {
				if (exitDialogVisible) {
					exitDialogVisible = false;
				}
			}
		}
		if (exitDialogVisible) {
			exitDialogTimer = Mathf.Min(exitDialogTimer + Time.deltaTime, 1);
		}
		else {
			exitDialogTimer = Mathf.Max(exitDialogTimer - Time.deltaTime, 0);
			int i = 0;
			if (actualScreen == MenuScreen.main) { // main
				if (showFpsEnabled) {
					GUI.Label(new Rect(100, 10, 200, 30), "fps enabled");
				}
			}
			else if (actualScreen == MenuScreen.about) { // About
				if (GUI.Button(new Rect(Screen.width - 80, Screen.height - 80, 70, 70), backButtonTexture_about, menuGUIStyle)) {
					actualScreen = MenuScreen.main;
				}
			}
			else if (actualScreen == MenuScreen.levels) { // levels
				if (GUI.Button(new Rect(10, Screen.height - 80, 70, 70), backButtonTexture_levels, menuGUIStyle)) {
					SetActualScreen(MenuScreen.main);
				}
				if (levelGallery) {
				}
				else {
					// Lists build indices from 3 up, 50 px apart, offset by menuTop.
					for (i = 3; i < Application.levelCount; i++) {
						if (GUI.Button(new Rect(Screen.width / 2 - 150, menuTop + i * 50, 300, 40), sceneNames[i])) {
							StartCoroutine(LoadLevel(i));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Moving the finger up lowers the pixel offset. The clamp allows -(levelCount + 2) * 50 +
	/// Screen.height to 50, e.g. -120 to 50 for 10 scenes on a 480 px screen.
	/// </summary>
	public virtual void HandleSwipe_Vertical () {
		if (lastTouchPos != Vector2.zero && touchPosNow != Vector2.zero) {
			menuTopTarget += lastTouchPos.y - touchPosNow.y;
		}
		menuTopTarget = Mathf.Clamp(menuTopTarget, -(Application.levelCount + 2) * 50 + Screen.height, 50);
	}

	/// <summary>
	/// Converts pixels to world units by the visible height, e.g. 100 px on a 1000 px screen with
	/// orthographicSize 10 is 2 units. Speed is the average of the old speed and this delta.
	/// Returns true while the pointer is down; on release, speeds of 0.5 or less are zeroed so the
	/// list snaps.
	/// </summary>
	public virtual bool HandleSwipe_Vertical_World () {
		if (lastTouchPos != Vector2.zero && touchPosNow != Vector2.zero) {
			menuTopTarget += (lastTouchPos.y - touchPosNow.y) / Screen.height * (Camera.mainCamera.orthographicSize * 2);
			menuTopSpeed = (menuTopSpeed + (lastTouchPos.y - touchPosNow.y) / Screen.height * (Camera.mainCamera.orthographicSize * 2)) / 2;
		}
		menuTopTarget = Mathf.Clamp(menuTopTarget, -Mathf.Min(numLevelsFinished+1, Application.levelCount-3) * previewsSpacing, previewsSpacing);
		if (touchPosNow == Vector2.zero) {
			if (lastTouchPos != Vector2.zero) if (!(Mathf.Abs(menuTopSpeed) > 0.5f)) {
				menuTopSpeed = 0;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Uses the opposite sign to the world swipe so the credits follow the finger; returns whether
	/// the pointer is down.
	/// </summary>
	public virtual bool HandleSwipe_Vertical_About () {
		if (lastTouchPos != Vector2.zero && touchPosNow != Vector2.zero) {
			aboutPosTarget -= (lastTouchPos.y - touchPosNow.y) / Screen.height * (Camera.mainCamera.orthographicSize * 2);
		}
		aboutPosTarget = Mathf.Clamp(aboutPosTarget, aboutYMin - 0.5f, aboutYMax + 0.5f);
		if (touchPosNow == Vector2.zero) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// A tap means released this step, a recorded press, no drag, and held under 0.75 s;
	/// startTouchPos still holds the press because it is cleared only at the end of FixedUpdate.
	/// </summary>
	public virtual bool HandleClick () {
		return touchPosNow == Vector2.zero && startTouchPos != Vector2.zero && !touchIsDrag && !(Time.time - startTouchTime >= 0.75f);
	}

	/// <summary>
	/// Maps the tap to a 3x3 grid and appends one digit to cheat. Screen y grows upward, so the
	/// bottom third gives 7-9, the middle 4-6 and the top 1-3, left to right. Matches are tested
	/// against the whole accumulated string.
	/// </summary>
	public virtual void Clicked_About (Vector2 pos) {
		int d = 0;
		if ((pos.y) < (Screen.height / 3)) {
			if ((pos.x) < (Screen.width / 3)) {
				d = 7;
			}
			else if ((pos.x) < (Screen.width * 2 / 3)) {
				d = 8;
			}
			else {
				d = 9;
			}
		}
		else if ((pos.y) < (Screen.height * 2 / 3)) {
			if ((pos.x) < (Screen.width / 3)) {
				d = 4;
			}
			else if ((pos.x) < (Screen.width * 2 / 3)) {
				d = 5;
			}
			else {
				d = 6;
			}
		}
		else if ((pos.x) < (Screen.width * 1 / 3)) {
			d = 1;
		}
		else if ((pos.x) < (Screen.width * 2 / 3)) {
			d = 2;
		}
		else {
			d = 3;
		}
		cheat += d;
		if (cheat == "24328") {	//everything
			PersistenceManager.UnlockNextLevel(Application.levelCount - 1);
			ResetPreviews();
			SetActualScreen(MenuScreen.main);
		}
		if ((cheat == "335383") || (cheat == "25327")) {	//reset
			PlayerPrefs.DeleteAll();
			ResetPreviews();
			SetActualScreen(MenuScreen.main);
		}
		if (cheat == "52389") {	//show cheats
			NorteZoCheatsEnabled = !NorteZoCheatsEnabled;
			SetActualScreen(MenuScreen.main);
		}
		if (cheat == "7469377") {	//show fps
			showFpsEnabled = !showFpsEnabled;
			SetActualScreen(MenuScreen.main);
		}
	}

	/// <summary>
	/// Reapplies Start's material rule from fresh progress without moving any preview.
	/// </summary>
	public virtual void ResetPreviews () {
		numLevelsFinished = PersistenceManager.GetNumLevelsFinished();
		for (int i = 0; i < levelPreviewMats.Length; i++) {
			previewsR[i] = previews[i].renderer;
			if (i == numLevelsFinished) {
				previewsR[i].sharedMaterial = unlocked;
			}
			else if (i > numLevelsFinished) {
				previewsR[i].material = locked;
			}
			else {
				previewsR[i].sharedMaterial = levelPreviewMats[i];
			}
		}
		RefreshRateButton();
	}

	/// <summary>
	/// Only a tap on the centred preview starts its level, at build index i + 3; tapping another
	/// preview scrolls to it. For example, with menuTopTarget -10 and spacing 5, preview 2 is
	/// centred and tapping it loads build index 5.
	/// </summary>
	public virtual void Clicked_Levels (Vector2 pos) {
		Ray ray = Camera.main.ScreenPointToRay(pos);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity, noCollisionsLayerMask)) {
			GameObject go = hit.collider.gameObject;
			for (int i = 0; i < previews.Length; i++) {
				if (go == previews[i]) {
					if (i == Mathf.RoundToInt(Mathf.Abs(menuTopTarget) / previewsSpacing)) {
						StartCoroutine(LoadLevel(i + 3));
					}
					else {
						menuTopTarget = -i * previewsSpacing;
						menuTopSpeed = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Play resumes the last started level, or passes -1 when none is stored; Levels opens the
	/// gallery scrolled to the last played level.
	/// </summary>
	public virtual void Clicked_Main (Vector2 pos) {
		Ray ray = Camera.main.ScreenPointToRay(pos);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity, noCollisionsLayerMask)) {
			GameObject go = hit.collider.gameObject;
			if (go == playButton) {
				int lastLevel = PersistenceManager.GetLastStartedLevel_buildId();
				if (lastLevel < 0) {
					StartCoroutine(LoadLevel(-1));
				}
				else {
					StartCoroutine(LoadLevel(lastLevel));
				}
			}
			else if (go == levelsButton) {
				SetActualScreen(MenuScreen.levels);
				menuTopTarget = -PersistenceManager.GetLastPlayedLevel() * previewsSpacing;
			}
			else if (go == aboutButton) {
				SetActualScreen(MenuScreen.about);
			}
			else if (go == rateButton) {
				Application.OpenURL(rateButtonURL);
			}
			else if (go == facebookButton) {
				Application.OpenURL("http://www.facebook.com/examplegamepage");
			}
			else if (go == twitterButton) {
				Application.OpenURL("http://twitter.com/ExampleStudio");
			}
		}
	}

	public virtual void HandleHorizontalSwipe () {
		// Judged on release: the move must be more horizontal than vertical, at least a sixth of
		// the width (150 px of 900), and within 1 s. It uses lastTouchPos because touchPosNow is
		// already zero on the release step.
		if (((((touchPosNow == Vector2.zero && startTouchPos != Vector2.zero) && !(Mathf.Abs(lastTouchPos.x - startTouchPos.x) <= Mathf.Abs(lastTouchPos.y - startTouchPos.y))) && !(Mathf.Abs(lastTouchPos.x - startTouchPos.x) < Screen.width / 6)) && !(Time.time - startTouchTime >= 1))) {
			HorizontalFling(lastTouchPos.x - startTouchPos.x);
		}
	}

	/// <summary>
	/// A negative distX is a leftward swipe. On main, left opens about and right opens levels;
	/// about returns to main on a left swipe, levels on a right swipe.
	/// </summary>
	public virtual void HorizontalFling (float distX) {
		if (actualScreen == MenuScreen.main) { // main
			SetActualScreen(distX <= 0 ? MenuScreen.about : MenuScreen.levels);
			if (actualScreen == MenuScreen.levels) {
				menuTopTarget = -PersistenceManager.GetLastPlayedLevel() * previewsSpacing;
			}
		}
		else if (actualScreen == MenuScreen.about) { // About
			if (!(distX >= 0)) {
				SetActualScreen(MenuScreen.main);
			}
		}
		else if (actualScreen == MenuScreen.levels) { // levels
			if (!(distX <= 0)) {
				SetActualScreen(MenuScreen.main);
			}
		}
	}

	/// <summary>
	/// Every launch loads the scene at build index 1 and passes the chosen id through
	/// WhatToLoad.levelId. The last played level with no stored started level becomes -1.
	/// </summary>
	public virtual IEnumerator LoadLevel (int id) {
		if ((id == PersistenceManager.GetLastPlayedLevel_buildId()) && (PersistenceManager.GetLastStartedLevel_buildId() < 0)) {
			id = -1;
		}
		WhatToLoad.levelId = id;
		if (id >= 0) PersistenceManager.SetLastStartedLevel_buildId(id);
		if (levelLoading) {
			yield break;
		}
		levelLoading = true;
		CameraFade.StartAlphaFade(Color.black, false, 1);
		// Waits slightly less than the one-second fade before loading.
		yield return new WaitForSeconds(0.95f);
		Application.LoadLevel(1);
	}

	public virtual void Click (float x, float y) {
		RaycastHit hit = new RaycastHit();
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		if (Physics.Raycast(ray, out hit)) {
			if (hit.transform.tag == "LevelPreview") {
			}
		}
	}

	/// <summary>
	/// Entering about from another screen clears the tap digits and scrolls the credits to the top.
	/// </summary>
	public virtual void SetActualScreen (MenuScreen scr) {
		if (actualScreen != MenuScreen.about && scr == MenuScreen.about) {
			cheat = string.Empty;
			aboutPosTarget = aboutYMin;
		}
		actualScreen = scr;
	}

	public virtual void Main () {
	}
}
