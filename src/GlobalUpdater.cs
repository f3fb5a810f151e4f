using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's registry and switches: heroes, followers and the targets they fight, focus
/// points, the attack, control and camera flags, the fight timer, the tunnel, checkpoints, and the
/// per-frame steps the heroes and followers share. One sits in every level scene.
/// </summary>
[Serializable]
[AddComponentMenu("Hero/Global updater")]
public class GlobalUpdater : MonoBehaviour {
	[NonSerialized] public static GlobalUpdater instance;

	public bool followersAttackingEnabled = true;
	public bool antifollowersAttackingEnabled = true;
	public bool playerControlsEnabled = true;
	public bool cameraFixed = true;
	public bool showBlackStripesInCutscene = true;

	/// <summary>
	/// Seconds a fight goes on after the last enemy was spotted.
	/// </summary>
	[DoNotSerialize] public float fightDuration = 5;
	[DoNotSerialize] public ParticleSystem followersParticles;
	[DoNotSerialize] public ParticleSystem antifollowersParticles;

	[NonSerialized] public static readonly List<Transform> heroes = new List<Transform>();
	[NonSerialized] public static readonly List<Transform> antiheroes = new List<Transform>();
	[NonSerialized] public static readonly List<HeroController> heroes_hc = new List<HeroController>();
	[NonSerialized] public static readonly List<HeroController> antiheroes_hc = new List<HeroController>();
	[NonSerialized] public static readonly List<Transform> activeFollowers = new List<Transform>();
	[NonSerialized] public static readonly List<Transform> activeAntifollowers = new List<Transform>();
	[NonSerialized] public static readonly List<Transform> cocons = new List<Transform>();
	[NonSerialized] public static readonly List<Transform> eggs = new List<Transform>();
	[NonSerialized] public static readonly List<Transform> food = new List<Transform>();
	[NonSerialized] public static readonly List<Transform> webs = new List<Transform>();
	[NonSerialized] public static readonly List<Focuspoint> focuspoints = new List<Focuspoint>();
	[NonSerialized] public static readonly List<Focuspoint_Linear> linearFocuspoints = new List<Focuspoint_Linear>();

	/// <summary>
	/// What followers may attack, group by group: heroes first, so a follower that finds an enemy
	/// hero stops looking further.
	/// </summary>
	[NonSerialized] public static readonly List<List<Transform>> allEvilUnits = new List<List<Transform>> { antiheroes, activeAntifollowers, cocons, eggs, food, webs };
	[NonSerialized] public static readonly List<List<Transform>> allGoodUnits = new List<List<Transform>> { heroes, activeFollowers, eggs, food, webs };

	[NonSerialized] public static bool trailerBuild = false;
	[NonSerialized] public static bool appIsQuitting;
	[NonSerialized] public static bool enteringTunnel_nextLevel;
	[NonSerialized] public static Transform enteringTunnel_transform;
	[NonSerialized] public static int saveRequest;
	[NonSerialized] static float lastFightTime = float.NegativeInfinity;

	/// <summary>
	/// Followers in double-screen mode that are now within twice the screen.
	/// </summary>
	readonly HashSet<FollowerDeactivator> nearScreen = new HashSet<FollowerDeactivator>();

	public virtual void Awake() {
		instance = this;
		enteringTunnel_nextLevel = false;
		enteringTunnel_transform = null;
		saveRequest = 0;
		lastFightTime = float.NegativeInfinity;
		FollowersGeneratorManager.ResetGlobalFollowers();
	}

	public virtual void Update() {
		FollowerController.UpdateActUpdateFrame();
		HeroController.UpdateActUpdateFrame();
		UpdateDoubleScreen();
	}

	/// <summary>
	/// Wakes double-screen followers as they come within 0.45 of a screen beyond its edges (as
	/// Follower_editHelper's double-screen test), and lets them go as they leave it.
	/// </summary>
	void UpdateDoubleScreen() {
		Camera cam = Camera.main;
		if (cam == null) return;
		foreach (FollowerDeactivator fd in (FollowerDeactivator[])FindObjectsOfType(typeof(FollowerDeactivator))) {
			Vector3 v = cam.WorldToViewportPoint(fd.transform.position);
			bool near = v.x >= -0.45f && v.x <= 1.45f && v.y >= -0.45f && v.y <= 1.45f;
			if (near && nearScreen.Add(fd)) fd.DoubleScreenActivate();
			else if (!near && nearScreen.Remove(fd)) fd.DoubleScreenDeactivate();
		}
	}

	public virtual void OnApplicationQuit() {
		appIsQuitting = true;
	}

	public virtual void OnDestroy() {
		if (instance == this) instance = null;
		foreach (List<Transform> list in new List<Transform>[] { heroes, antiheroes, activeFollowers, activeAntifollowers, cocons, eggs, food, webs })
			list.Clear();
		heroes_hc.Clear();
		antiheroes_hc.Clear();
		focuspoints.Clear();
		linearFocuspoints.Clear();
	}

	static void Add<T>(List<T> list, T item) {
		if (!list.Contains(item)) list.Add(item);
	}

	public static void RegisterHero(Transform hero, HeroController hc, bool isEvil) {
		Add(isEvil ? antiheroes : heroes, hero);
		Add(isEvil ? antiheroes_hc : heroes_hc, hc);
	}

	public static void UnregisterHero(Transform hero, HeroController hc) {
		heroes.Remove(hero);
		antiheroes.Remove(hero);
		heroes_hc.Remove(hc);
		antiheroes_hc.Remove(hc);
	}

	public static void RegisterFollower(Transform follower, bool isEvil) {
		Add(isEvil ? activeAntifollowers : activeFollowers, follower);
	}

	public static void UnregisterFollower(Transform follower) {
		activeFollowers.Remove(follower);
		activeAntifollowers.Remove(follower);
	}

	public static void RegisterCocon(Transform t) { Add(cocons, t); }
	public static void UnregisterCocon(Transform t) { cocons.Remove(t); }
	public static void RegisterEgg(Transform t) { Add(eggs, t); }
	public static void UnregisterEgg(Transform t) { eggs.Remove(t); }
	public static void RegisterFood(Transform t) { Add(food, t); }
	public static void UnregisterFood(Transform t) { food.Remove(t); }
	public static void RegisterWeb(Transform t) { Add(webs, t); }
	public static void UnregisterWeb(Transform t) { webs.Remove(t); }
	public static void RegisterFocuspoint(Focuspoint f) { Add(focuspoints, f); }
	public static void UnregisterFocuspoint(Focuspoint f) { focuspoints.Remove(f); }
	public static void RegisterLinearFocuspoint(Focuspoint_Linear f) { Add(linearFocuspoints, f); }
	public static void UnregisterLinearFocuspoint(Focuspoint_Linear f) { linearFocuspoints.Remove(f); }

	public static bool FollowersAttackingEnabled() { return instance.followersAttackingEnabled; }
	public static bool AntifollowersAttackingEnabled() { return instance.antifollowersAttackingEnabled; }
	public static bool PlayerControlsEnabled() { return instance.playerControlsEnabled; }
	public static bool CameraFixed() { return instance.cameraFixed; }

	public static void ResetFightTimer() {
		lastFightTime = Time.time;
	}

	public static bool FightIsOn() {
		return Time.time - lastFightTime < instance.fightDuration;
	}

	public static void EmitFollowersParticle(Vector3 pos) {
		Emit(instance.followersParticles, pos);
	}

	public static void EmitAntifollowersParticle(Vector3 pos) {
		Emit(instance.antifollowersParticles, pos);
	}

	static void Emit(ParticleSystem particles, Vector3 pos) {
		if (particles == null) return;
		particles.transform.position = pos;
		particles.Emit(1);
	}

	/// <summary>
	/// Asks for a checkpoint save, made at the end of the frame, when what was destroyed in it
	/// is gone; GUIController shows its overlay while one is pending.
	/// </summary>
	public static void RequestSave() {
		++saveRequest;
		instance.StartCoroutine(instance.SaveCheckpoint());
	}

	public virtual IEnumerator SaveCheckpoint() {
		yield return new WaitForEndOfFrame();
		LevelSerializer.SerializeLevelToFile("lastCheckpoint.sav");
		// The level now goes on from the checkpoint: Play and Rewind load it.
		PersistenceManager.SetLastStartedLevel_buildId(-1);
		--saveRequest;
	}

	/// <summary>
	/// Goes back to the last checkpoint through the loading scene.
	/// </summary>
	public static void Load() {
		WhatToLoad.levelId = -1;
		Application.LoadLevel(1);
	}
}
