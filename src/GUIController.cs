/*
 * Draws the in-game overlay: a pause menu whose buttons slide in with pauseMenuTimer, cutscene
 * black bars with a tap icon, a dimmed busy screen with a loading icon, cross-fading tutorial
 * pictures and an optional FPS label. Update eases the bars, manages screen sleep and lets a tap
 * away from the buttons close the menu. OnGUI advances the menu timer, draws everything and
 * handles the buttons and the Escape or Menu key. Every level change goes through LoadLevel, which
 * sets the static anotherLevelLoading flag; the menu actions refuse to run while that flag or
 * processingTimer is set, and Awake clears the flag.
 */
using System;
using System.Collections;
using UnityEngine;
[Serializable]
[RequireComponent(typeof(CameraMovement))]
[AddComponentMenu("Hero/GUI controller")]
public class GUIController : MonoBehaviour
{
	[DoNotSerialize]
	public Texture pauseMenuButtonTexture = null;
	[DoNotSerialize]
	public Texture rewindMenuButtonTexture = null;
	[DoNotSerialize]
	public Texture restartMenuButtonTexture = null;
	[DoNotSerialize]
	public Texture exitMenuButtonTexture = null;
	[DoNotSerialize]
	public GUIStyle menuGUIStyle = null;
	[DoNotSerialize]
	public Texture cutsceneIco = null;
	[DoNotSerialize]
	public Texture loadingIco = null;
	/// <summary>
	/// Tutorial state is static, shared by all instances and driven through ShowTutorialTexture and
	/// HideTutorialTexture; tutorialPrev is the replaced picture, drawn with the inverse alpha
	/// during a cross-fade.
	/// </summary>
	[NonSerialized]
	[DoNotSerialize]
	public static Texture tutorialTexture;
	[NonSerialized]
	[DoNotSerialize]
	public static Texture tutorialPrev;
	/// <summary>
	/// Rises from 0 to 1 in steps of deltaTime/5 per OnGUI call while showing, and falls back while
	/// hidden.
	/// </summary>
	[NonSerialized]
	[DoNotSerialize]
	public static float tutorialTextureAlpha = 0f;
	[NonSerialized]
	[DoNotSerialize]
	public static bool showingTutorialTexture = false;
	[DoNotSerialize]
	public bool pauseGameWhileMenuOpened = false;
	/// <summary>
	/// Bar easing is a per-Update Lerp with factor speed/90, so at 1 each frame covers 1/90 of the
	/// remaining distance, whatever the frame time.
	/// </summary>
	[DoNotSerialize]
	public float blackStripesSpeedIn = 1f;
	[DoNotSerialize]
	public float blackStripesSpeedOut = 1f;
	/// <summary>
	/// Fraction of screen height per bar at full slide; 0.125 on a 1080-pixel screen gives 135
	/// pixels.
	/// </summary>
	[DoNotSerialize]
	public float blackStripeHeight = 0.125f;
	[NonSerialized]
	private static float lastLoad;
	private float updateInterval = 0.5f;
	private double lastInterval;
	private int frames;
	private float fps;
	[NonSerialized]
	private static bool justReloaded = false;
	[NonSerialized]
	[DoNotSerialize]
	[HideInInspector]
	public static bool anotherLevelLoading;
	/// <summary>
	/// Built in Start and stretched for the dimming layers and the bars.
	/// </summary>
	private Texture2D onePixBlackTexture;
	/// <summary>
	/// Bar slide amount, eased toward 1.25 while controls are disabled and toward -0.25 otherwise,
	/// stopping once past 1 or 0, so it ends slightly beyond either bound; bars draw only while it
	/// is above 0.
	/// </summary>
	private float blackStripesPos;
	/// <summary>
	/// Menu openness from 0 to 1; OnGUI moves it toward the target and Update clamps it back into
	/// range.
	/// </summary>
	private float pauseMenuTimer = 0f;
	/// <summary>
	/// Set to 1.1 to open and -0.1 to close; lying outside 0..1, the tests target &gt;= 1 and
	/// target &lt;= 0 pick the direction until the timer reaches its bound. With both at their
	/// initial 0 nothing moves.
	/// </summary>
	private float pauseMenuTimerTarget = 0f;
	/// <summary>
	/// Real time of the previous OnGUI call, giving an unscaled delta so the menu can animate while
	/// Time.timeScale is 0.
	/// </summary>
	private float myDeltaTimeHelper;
	/// <summary>
	/// Latch so one key press toggles the menu once, even though OnGUI runs several times in the
	/// frame the key goes down and the key may stay held.
	/// </summary>
	private bool backButtonPressed = false;
	/// <summary>
	/// Button edge in pixels; Update also treats taps with x at or below 10 + 64 + 10 = 84 as being
	/// on the button column.
	/// </summary>
	private int pauseButtonsSize = 64;
	/// <summary>
	/// Counts down once per OnGUI call, not per second; while above 0 the busy overlay shows, menu
	/// actions and pause toggles are refused, and Update keeps the screen awake.
	/// </summary>
	private int processingTimer;
	/// <summary>
	/// After NeverSleep is set, the system sleep timeout is not restored for at least this many
	/// real seconds.
	/// </summary>
	private float minStayAwakeSecs = 20f;
	private float lastTimeNeverSleepSet;
	/// <summary>
	/// Seconds left of the cutscene icon's fade, from 3 down to 0; cutsceneIco_touching keeps a
	/// held press from restarting it.
	/// </summary>
	private float cutsceneIco_touchTime;
	private bool cutsceneIco_touching;
	/// <summary>
	/// Pointer state from the previous Update, so only a fresh tap closes the menu.
	/// </summary>
	private bool alreadyTouching;
	public virtual void Awake()
	{
		anotherLevelLoading = false;
	}
	/// <summary>
	/// Starts the fps window, builds the black texture and sets processingTimer, so the busy
	/// overlay shows and menu actions are refused for the first 20 OnGUI calls.
	/// </summary>
	public virtual void Start()
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
		onePixBlackTexture = new Texture2D(1, 1);
		onePixBlackTexture.SetPixel(0, 0, Color.black);
		onePixBlackTexture.Apply();
		processingTimer = 20;
	}
	/// <summary>
	/// Repeats Start's 20-call busy period after deserialization.
	/// </summary>
	public virtual void OnDeserialized()
	{
		processingTimer = 20;
	}
	public virtual void Update()
	{
		// Sleep handling runs every 50th frame. Any check with controls off, the camera not fixed
		// or processing running sets NeverSleep and restarts the hold; e.g. if it was last set at
		// 100 s, the system timeout returns on the first check after 120 s of normal play.
		if ((Time.frameCount % 50) == 0)
		{
			if (GlobalUpdater.PlayerControlsEnabled() && GlobalUpdater.CameraFixed() && processingTimer <= 0)
			{
				if (!(lastTimeNeverSleepSet + minStayAwakeSecs >= Time.realtimeSinceStartup))
				{
					// The device's own sleep setting applies again; below, the screen is kept on
					// while cutscenes, camera moves or processing run.
					Screen.sleepTimeout = SleepTimeout.SystemSetting;
				}
			}
			else
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				lastTimeNeverSleepSet = Time.realtimeSinceStartup;
			}
		}
		// Touch 0 or mouse button 0 gives the pointer position, the mouse winning when both are
		// present; zero stands for no pointer.
		Vector2 touchPosition = Vector2.zero;
		if (Input.touchCount >= 1)
		{
			touchPosition = Input.GetTouch(0).position;
		}
		if (Input.GetMouseButton(0))
		{
			touchPosition = Input.mousePosition;
		}
		if (!GlobalUpdater.PlayerControlsEnabled())
		{
			if (!(blackStripesPos >= 1))
			{
				blackStripesPos = Mathf.Lerp(blackStripesPos, 1.25f, (blackStripesSpeedIn / 90f));
			}
		}
		else
		{
			if (!(blackStripesPos <= 0))
			{
				blackStripesPos = Mathf.Lerp(blackStripesPos, -0.25f, (blackStripesSpeedOut / 90f));
			}
		}
		if (MainMenu.showFpsEnabled)
		{
			FPSUpdate();
		}
		// A fresh tap right of the button column while the menu is open or opening, e.g. at x =
		// 300, toggles it shut; taps over the column are left to the pause button itself.
		if (!(pauseMenuTimer <= 0) && !(pauseMenuTimerTarget <= 0) && !alreadyTouching && !(touchPosition.x <= 10 + pauseButtonsSize + 10))
		{
			PauseMenuButtonPressed();
		}
		// Stored after the check, so the check above sees the previous frame's state.
		if (touchPosition != Vector2.zero)
		{
			alreadyTouching = true;
		}
		else
		{
			alreadyTouching = false;
		}
		// OnGUI steps the timer by a whole delta, which can pass 0 or 1; this keeps it in range.
		pauseMenuTimer = Mathf.Clamp(pauseMenuTimer, 0, 1);
	}
	public virtual void OnGUI()
	{
		// With MainMenu.NorteZoCheatsEnabled, a double click becomes a world point for
		// HeroController; GUI y grows downward, so it is flipped before ScreenToWorldPoint and z
		// is zeroed.
		if (MainMenu.NorteZoCheatsEnabled)
		{
			Event e = Event.current;
			if (e.clickCount == 2)
			{
				HeroController.lastDoubleclickTime = Time.time;
				HeroController.lastDoubleclickWorldPos = Camera.main.ScreenToWorldPoint(new Vector2(e.mousePosition.x, Screen.height - e.mousePosition.y));
				HeroController.lastDoubleclickWorldPos.z = 0;
			}
		}
		GUI.depth = 3;
		// Trailer builds return here, so no overlay, menu, key handling or FPS label runs, though
		// the double-click capture above still does.
		if (GlobalUpdater.trailerBuild)
		{
			return;
		}
		// The dim layer's alpha follows the menu: a pauseMenuTimer of 0.5 gives 0.25. GUI.color
		// persists across draws, which is why alpha is reset to opaque further down.
		if (!(pauseMenuTimer <= 0))
		{
			Color color = GUI.color;
			color.a = Mathf.Lerp(0f, 0.5f, pauseMenuTimer);
			GUI.color = color;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), onePixBlackTexture, ScaleMode.StretchToFill, false);
		}
		// Each OnGUI call during a pending save reloads the timer, so the busy overlay stays up
		// for 10 calls after the last request.
		if (GlobalUpdater.saveRequest > 0)
		{
			processingTimer = 10;
		}
		if (processingTimer > 0)
		{
			processingTimer--;
			Color color = GUI.color;
			color.a = 0.5f;
			GUI.color = color;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), onePixBlackTexture, ScaleMode.StretchToFill, false);
			color = GUI.color;
			color.a = 1f;
			GUI.color = color;
			GUI.depth = 0;
			GUI.DrawTexture(new Rect(Screen.width - 70, Screen.height - 70, 60, 60), loadingIco, ScaleMode.ScaleToFit);
			GUI.depth = 3;
		}
		Color opaque = GUI.color;
		opaque.a = 1f;
		GUI.color = opaque;
		// Runs while a picture is showing or still fading out; both pictures are placed against
		// the bottom right corner.
		if (tutorialTextureAlpha > 0 || showingTutorialTexture)
		{
			int width = default(int);
			int h = default(int);
			int size = default(int);
			float scale = default(float);
			if (tutorialPrev != null)
			{
				width = tutorialPrev.width;
				h = tutorialPrev.height;
				// Square pictures are capped by a quarter of each screen side, then by the smaller
				// of the two: 512x512 on 1920x1080 gives min(480, 270) = 270.
				if (h == width)
				{
					width = Mathf.Min((Screen.width / 4), tutorialPrev.width);
					h = Mathf.Min((Screen.height / 4), tutorialPrev.height);
					size = Mathf.Min(width, h);
					width = size;
					h = size;
				}
				else
				{
					// Landscape pictures scale so their height is at most a quarter of screen
					// height: 1024x512 on a 1080 screen gives factor 270/512, so 540x270.
					if (h < width)
					{
						scale = Mathf.Min(Screen.height / 4f, tutorialPrev.height) / tutorialPrev.height;
						width = (int)(width * scale);
						h = (int)(h * scale);
					}
					else
					{
						// Portrait images are scaled to at most a quarter of screen height wide, keeping
						// aspect; a 500x1000 image on a 1080 high screen gives 270x540.
						size = Mathf.Min(Screen.height / 4, tutorialPrev.width);
						h = h * size / tutorialPrev.width;
						width = size;
					}
				}
				Color color = GUI.color;
				// The old picture fades out as the new one fades in.
				color.a = 1 - tutorialTextureAlpha;
				GUI.color = color;
				GUI.DrawTexture(new Rect(Screen.width - width, Screen.height - h, width, h), tutorialPrev, ScaleMode.ScaleToFit);
			}
			if (tutorialTexture != null)
			{
				width = tutorialTexture.width;
				h = tutorialTexture.height;
				if (h == width)
				{
					width = Mathf.Min((Screen.width / 4), tutorialTexture.width);
					h = Mathf.Min((Screen.height / 4), tutorialTexture.height);
					size = Mathf.Min(width, h);
					width = size;
					h = size;
				}
				else
				{
					if (h < width)
					{
						scale = Mathf.Min(Screen.height / 4f, tutorialTexture.height) / tutorialTexture.height;
						width = (int)(width * scale);
						h = (int)(h * scale);
					}
					else
					{
						// Portrait images are scaled to at most a quarter of screen height wide, keeping
						// aspect; a 500x1000 image on a 1080 high screen gives 270x540.
						size = Mathf.Min(Screen.height / 4, tutorialTexture.width);
						h = h * size / tutorialTexture.width;
						width = size;
					}
				}
				// Drawn after tutorialPrev, so the new picture lies on top.
				Color color = GUI.color;
				color.a = tutorialTextureAlpha;
				GUI.color = color;
				GUI.DrawTexture(new Rect(Screen.width - width, Screen.height - h, width, h), tutorialTexture, ScaleMode.ScaleToFit);
			}
			// A fade from 0 to 1 takes 5 seconds of scaled time; once fully shown the previous
			// picture is dropped, and once fully hidden both are cleared, which ends this block.
			if (showingTutorialTexture)
			{
				tutorialTextureAlpha = Mathf.Min(1f, tutorialTextureAlpha + (Time.deltaTime / 5));
				if (tutorialTextureAlpha == 1f)
				{
					tutorialPrev = null;
				}
			}
			else
			{
				tutorialTextureAlpha = Mathf.Max(0, tutorialTextureAlpha - (Time.deltaTime / 5));
				if (tutorialTextureAlpha == 0)
				{
					tutorialTexture = null;
					tutorialPrev = null;
				}
			}
		}
		// The top bar grows down by blackStripesPos * height * blackStripeHeight; the bottom one
		// starts that far above the bottom edge and is 1.1 bar heights tall, so it reaches past
		// the edge. At pos 1 on 1080 pixels the top bar is 135 pixels and the bottom bar starts at
		// y 945.
		if (!(blackStripesPos <= 0))
		{
			if (GlobalUpdater.instance.showBlackStripesInCutscene)
			{
				GUI.DrawTexture(new Rect(0, 0, Screen.width, blackStripesPos * Screen.height * blackStripeHeight), onePixBlackTexture, ScaleMode.StretchToFill, false);
				GUI.DrawTexture(new Rect(0, Screen.height - blackStripesPos * Screen.height * blackStripeHeight, Screen.width, Screen.height * blackStripeHeight * 1.1f), onePixBlackTexture, ScaleMode.StretchToFill, false);
				// A new press once the bars are more than 0.75 in starts a 3-second icon fade; it
				// cannot restart until the fade ends and the press is released.
				if (Input.touchCount > 0 || Input.GetMouseButton(0))
				{
					if (!cutsceneIco_touching && !(cutsceneIco_touchTime > 0) && !(blackStripesPos <= 0.75f))
					{
						cutsceneIco_touchTime = 3;
						cutsceneIco_touching = true;
					}
				}
				else
				{
					cutsceneIco_touching = false;
				}
				if (!(cutsceneIco_touchTime <= 0))
				{
					cutsceneIco_touchTime -= Time.deltaTime;
					GUI.depth = 0;
					Color color = GUI.color;
					// Alpha falls from 0.5 to 0 over the 3 seconds; the icon is centred and capped
					// at 20% of screen height, e.g. 216 pixels on 1080.
					color.a = Mathf.Lerp(0f, 0.5f, cutsceneIco_touchTime / 3);
					GUI.color = color;
					int size = (int)Mathf.Min(cutsceneIco.height, Screen.height * 0.2f);
					GUI.DrawTexture(new Rect((Screen.width - size) * 0.5f, (Screen.height - size) * 0.5f, size, size), cutsceneIco, ScaleMode.ScaleToFit);
					color = GUI.color;
					color.a = 1f;
					GUI.color = color;
				}
			}
		}
		// Unscaled seconds since the previous OnGUI call, used in paused mode because
		// Time.deltaTime is then 0.
		float deltaTime = Time.realtimeSinceStartup - myDeltaTimeHelper;
		myDeltaTimeHelper = Time.realtimeSinceStartup;
		// Opens while the target is 1.1 and the timer is below 1, and closes while the target is
		// -0.1 and the timer is above 0.
		if (!(pauseMenuTimerTarget < 1) && !(pauseMenuTimer >= 1))
		{
			if (pauseGameWhileMenuOpened)
			{
				pauseMenuTimer += deltaTime;
			}
			else
			{
				pauseMenuTimer += Time.deltaTime;
			}
		}
		else
		{
			if (!(pauseMenuTimerTarget > 0) && !(pauseMenuTimer <= 0))
			{
				if (pauseGameWhileMenuOpened)
				{
					pauseMenuTimer -= deltaTime;
				}
				else
				{
					pauseMenuTimer -= Time.deltaTime;
				}
			}
		}
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			if (!backButtonPressed)
			{
				backButtonPressed = true;
				PauseMenuButtonPressed();
			}
		}
		else
		{
			backButtonPressed = false;
		}
		// Button slide amount: a double SmoothStep minus a sine term that lifts the curve past 1
		// before it settles; e.g. eased 0.25 gives 0, 0.9 gives about 1.05, and 1 gives 1. The
		// result is then scaled by 64/50 = 1.28.
		float buttonsSizeMod = pauseMenuTimer;
		if (!(buttonsSizeMod <= 0))
		{
			buttonsSizeMod = Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, pauseMenuTimer));
			buttonsSizeMod = buttonsSizeMod - ((Mathf.Sin(buttonsSizeMod * Mathf.PI * 2)) * 0.25f);
		}
		buttonsSizeMod = buttonsSizeMod * (pauseButtonsSize / 50f);
		// Fully open, the pause button sits at y = 10 + 1.28 * 1.75 * 160 = 368.4, while rewind,
		// restart and exit come down from above the screen to about 12.8, 120 and 243.2.
		if (GUI.Button(new Rect(10, 10 + buttonsSizeMod * 1.75f * 160, pauseButtonsSize, pauseButtonsSize), pauseMenuButtonTexture, menuGUIStyle))
		{
			PauseMenuButtonPressed();
		}
		// Action buttons react only while the menu is at least partly open; pressing any of them
		// closes it, even when the action itself is refused, and in paused mode time and audio
		// resume as in PauseMenuButtonPressed.
		if (!(pauseMenuTimer <= 0))
		{
			bool close = false;
			if (GUI.Button(new Rect(10, -pauseButtonsSize * 2f + buttonsSizeMod * 110, pauseButtonsSize, pauseButtonsSize), rewindMenuButtonTexture, menuGUIStyle))
			{
				RewindLevel(false);
				close = true;
			}
			if (GUI.Button(new Rect(10, -pauseButtonsSize * 1.5f + buttonsSizeMod * 1.25f * 135, pauseButtonsSize, pauseButtonsSize), restartMenuButtonTexture, menuGUIStyle))
			{
				ReloadLevel(false);
				close = true;
			}
			if (GUI.Button(new Rect(10, -pauseButtonsSize + buttonsSizeMod * 1.5f * 160, pauseButtonsSize, pauseButtonsSize), exitMenuButtonTexture, menuGUIStyle))
			{
				LoadMainMenu();
				close = true;
			}
			if (close)
			{
				pauseMenuTimerTarget = -0.1f;
				if (pauseGameWhileMenuOpened)
				{
					Time.timeScale = 1;
					int i = 0;
					AudioSource[] sources = (AudioSource[])GameObject.FindObjectsOfType(typeof(AudioSource));
					for (int count = sources.Length; i < count; i++)
					{
						if (!(sources[i].time <= 0))
						{
							sources[i].Play();
						}
					}
				}
			}
		}
		if (MainMenu.showFpsEnabled)
		{
			GUI.Label(new Rect(100, 10, 150, 30), string.Empty + fps);
		}
	}
	/// <summary>
	/// Toggles the target between open and closed. HeroController.lastFlingStartTime is set before
	/// the guard, so even a refused press changes it. In paused mode, opening sets timeScale to 0
	/// and pauses every AudioSource; closing sets it to 1 and calls Play on sources whose time is
	/// above 0.
	/// </summary>
	public virtual void PauseMenuButtonPressed()
	{
		HeroController.lastFlingStartTime = -10;
		if (processingTimer > 0 || anotherLevelLoading)
		{
			return;
		}
		pauseMenuTimerTarget = (pauseMenuTimerTarget > 0) ? -0.1f : 1.1f;
		if (pauseGameWhileMenuOpened)
		{
			if (!(pauseMenuTimerTarget > 0))
			{
				Time.timeScale = 1;
				int i = 0;
				AudioSource[] sources = (AudioSource[])GameObject.FindObjectsOfType(typeof(AudioSource));
				for (int count = sources.Length; i < count; i++)
				{
					if (!(sources[i].time <= 0))
					{
						sources[i].Play();
					}
				}
			}
			else
			{
				Time.timeScale = 0;
				int j = 0;
				AudioSource[] sources2 = (AudioSource[])GameObject.FindObjectsOfType(typeof(AudioSource));
				for (int count = sources2.Length; j < count; j++)
				{
					sources2[j].Pause();
				}
			}
		}
	}
	/// <summary>
	/// Loads build index 2 with a 1-second fade.
	/// </summary>
	public virtual void LoadMainMenu()
	{
		if (processingTimer > 0 || anotherLevelLoading)
		{
			return;
		}
		StartCoroutine_Auto(LoadLevel(2, false, 1));
	}
	/// <summary>
	/// Reloads the current build index and records it as the last started level.
	/// </summary>
	public virtual void ReloadLevel(bool immediate)
	{
		if (processingTimer > 0 || anotherLevelLoading)
		{
			return;
		}
		StartCoroutine_Auto(LoadLevel(Application.loadedLevel, immediate, 1));
		PersistenceManager.SetLastStartedLevel_buildId(Application.loadedLevel);
	}
	/// <summary>
	/// Loads the last started level from PersistenceManager; any negative stored id is passed on as
	/// -1.
	/// </summary>
	public virtual void RewindLevel(bool immediate)
	{
		if (processingTimer > 0 || anotherLevelLoading)
		{
			return;
		}
		int lastLevelId = PersistenceManager.GetLastStartedLevel_buildId();
		if (lastLevelId < 0)
		{
			StartCoroutine_Auto(LoadLevel(-1, immediate, 1));
		}
		else
		{
			StartCoroutine_Auto(LoadLevel(lastLevelId, immediate, 1));
		}
	}
	/// <summary>
	/// Unlocks and records the next level, then loads it with a 4-second fade; the index wraps, so
	/// with 10 levels index 9 loads 0. Only LoadLevel's own flag check applies here.
	/// </summary>
	public virtual void LoadNextLevel(bool immediate)
	{
		PersistenceManager.UnlockNextLevel();
		PersistenceManager.SetLastStartedLevel_buildId(Application.loadedLevel + 1);
		StartCoroutine_Auto(LoadLevel((Application.loadedLevel + 1) % Application.levelCount, immediate, 4));
	}
	public virtual IEnumerator LoadLevel(int lvlId, bool immediate, float fadeTime)
	{
		// The id is written after the guard, so a rejected call leaves the target of the load
		// already in progress.
		if (anotherLevelLoading)
		{
			yield break;
		}
		WhatToLoad.levelId = lvlId;
		// Ambient sound fades 0.25 seconds faster than the screen, never below 0: a 1-second fade
		// gives 0.75.
		AmbientSoundController asc = (AmbientSoundController)GameObject.FindObjectOfType(typeof(AmbientSoundController));
		if (asc != null)
		{
			asc.FadeOutAndPause(Mathf.Max(fadeTime - 0.25f, 0));
		}
		// Set before the wait, so a second request made during the fade is refused.
		anotherLevelLoading = true;
		if (!immediate)
		{
			CameraFade.StartAlphaFade(Color.black, false, fadeTime);
			yield return new WaitForSeconds(fadeTime - 0.05f);
		}
		// Whatever the requested level, build index 1 is loaded; the target travels in
		// WhatToLoad.levelId.
		Application.LoadLevel(1);
	}
	/// <summary>
	/// Counts Update calls; once more than updateInterval real seconds have passed, fps = frames /
	/// elapsed, e.g. 31 frames in 0.52 s gives about 59.6.
	/// </summary>
	public virtual void FPSUpdate()
	{
		frames++;
		float timeNow = Time.realtimeSinceStartup;
		if (!(timeNow <= lastInterval + updateInterval))
		{
			fps = (float)(frames / (timeNow - lastInterval));
			frames = 0;
			lastInterval = timeNow;
		}
	}
	/// <summary>
	/// If a picture is visible, it becomes tutorialPrev and alpha restarts at 0.1, so the new one
	/// cross-fades over it; otherwise alpha carries on from its current value.
	/// </summary>
	public static void ShowTutorialTexture(Texture tex)
	{
		if (!(tutorialTextureAlpha <= 0) && (tutorialTexture != null))
		{
			tutorialPrev = tutorialTexture;
			tutorialTextureAlpha = 0.1f;
		}
		tutorialTexture = tex;
		showingTutorialTexture = true;
	}
	/// <summary>
	/// Only clears the flag; OnGUI fades the picture out over up to 5 seconds and then drops it.
	/// </summary>
	public static void HideTutorialTexture()
	{
		showingTutorialTexture = false;
	}
	public virtual void Main() { }
}
