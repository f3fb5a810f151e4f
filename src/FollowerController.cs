/*
 * Controls one follower or antifollower unit. Update picks a target enemy and a hero to follow.
 * FixedUpdate then turns that state into a target position, speed factor and state for
 * FollowerMovement, checking in this order: tunnel entry, stink area, hero commands (fling,
 * double-click, multitouch), attack, follow, and free or scripted movement. Static counters shared
 * by all units spread enemy searches over updateFreq frames and limit how many sounds and blood
 * effects can fire. Init must run before any behavior, and Start, OnDeserialized and SetType each
 * call it. Collisions become bites that apply damage through HealthController.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds per-unit state. It reads sibling components for movement, health, level and audio, and it
/// reads the global unit and hero lists kept by GlobalUpdater.
/// </summary>
[Serializable]
[RequireComponent(typeof(ScriptedMovementController))]
[RequireComponent(typeof(FollowerMovement))]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Hero/Follower controller")]
[RequireComponent(typeof(HealthController))]
[RequireComponent(typeof(LevelController))]
public class FollowerController : MonoBehaviour {
	/// <summary>
	/// Chooses the material index, tags, enemy list and global lists. Only the follower and
	/// antifollower cases are handled in the switches below.
	/// </summary>
	public FollowerType followerType = FollowerType.follower;

	/// <summary>
	/// A worker never targets enemies, is tagged Untagged and uses workerIdleSounds. SetMyHero
	/// clears the flag, and so does SetType when it converts the unit to an antifollower.
	/// </summary>
	[SerializeThis]
	public bool worker;
	/// <summary>
	/// SetMyHero switches this to onlyOnScreen when the adopted hero is the player.
	/// </summary>
	public UpdateMode updateMode = UpdateMode.onlyOnScreen;

	/// <summary>
	/// Awake fetches health and buddy info only when this flag is already set. Buddies are not
	/// destroyed in tunnels, can jump along the hero's path, and stop seeking enemies at low
	/// health.
	/// </summary>
	[DoNotSerialize]
	public bool buddy;

	/// <summary>
	/// In this array and the four after it, index 0 holds the follower look and index 1 the
	/// antifollower look, as picked in UpdateMaterial.
	/// </summary>
	[DoNotSerialize] 	public Material[] materials = new Material[2];
	[DoNotSerialize] 	public Material[] finMaterials = new Material[2];
	[DoNotSerialize] 	public Material[] glowMaterials = new Material[2];
	[DoNotSerialize] 	public Renderer glowRenderer_ForMaterialUpdate;
	[DoNotSerialize] 	public Color[] particleColors = new Color[2];

	[DoNotSerialize] 	public AudioClip[] biteSounds;
	[DoNotSerialize] 	public AudioClip[] newFollowerSounds;

	[DoNotSerialize] 	public AudioClip[] idleSoundsFollowers;
	[DoNotSerialize] 	public AudioClip[] idleSoundsAntifollowers;
	[DoNotSerialize] 	public AudioClip[] workerIdleSounds;

	/// <summary>
	/// x is the minimum delay and y the maximum, in seconds. The first timer after Start is drawn
	/// from 0..y so units don't all sound together.
	/// </summary>
	[DoNotSerialize] 	public Vector2 idleSoundDelayFollowers = new Vector2(10, 25);
	[DoNotSerialize] 	public Vector2 idleSoundDelayAntifollowers = new Vector2(10, 25);
	[DoNotSerialize] 	public Vector2 workerIdleSoundDelay = new Vector2(5, 10);

	[DoNotSerialize] 	public AudioClip[] enemySpottedSoundsFollowers;
	[DoNotSerialize] 	public AudioClip[] enemySpottedSoundsAntifollowers;
	[DoNotSerialize] 	public GameObject workerDiggingPrefab;

	/// <summary>
	/// Used both for the box prefilter and the drop-out distance. The static attackRadiusSq is
	/// computed once, from the first instance that runs Start.
	/// </summary>
	[DoNotSerialize]
	public float attackRadius = 8;

	/// <summary>
	/// Lets SetMyHero space "new follower" sounds at least maxTimeWithoutHero*2 = 3.2 s apart for
	/// this unit.
	/// </summary>
	private float lastTimeNewFollowerSoundPlayed;
	
	[NonSerialized]
	private static float attackRadiusSq;

	/// <summary>
	/// Bite cooldown: at most one damaging bite every 0.75 s.
	/// </summary>
	private float minTimeBetweenAttacks = 0.75f;
	private float lastAttackTime;
	private int damage = 1;

	[DoNotSerialize]
	public Transform myHero;

	/// <summary>
	/// Set together with myHero in SetMyHero and cleared together in LostHero.
	/// </summary>
	private HeroController myHeroController;
    private HeroMovement myHeroMovement;

	private FollowerMovement followerMovement;
	private ScriptedMovementController scriptedMovement;
	/// <summary>
	/// Refreshed from ScriptedMovementController.IsAvailable. SetMyHero and SetType turn it off,
	/// and FreeBehavior reads it.
	/// </summary>
	private bool isScriptedMovementEnabled = true;

	/// <summary>
	/// Multiplies a hero's influence radius to get the distance at which CheckForMyNearbyHero
	/// adopts that hero.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public static float heroSightedRadius = 1;
	
	[NonSerialized]
	private static float tooCloseToAccelerate = 2.0f;
	
	/// <summary>
	/// Equals 4. FollowBehavior keeps its old target while the squared distance is at or below
	/// min(4, 0.15 * influenceSq).
	/// </summary>
	[NonSerialized]
	private static float tooCloseToAccelerateSq = tooCloseToAccelerate * tooCloseToAccelerate;

	/// <summary>
	/// -1 marks "not built yet". Start builds it once as the Terrain and Rocks layer bits, and
	/// raycasts use it to test line of sight.
	/// </summary>
	[NonSerialized]
	private static int terrainLayerMask = -1;
	/// <summary>
	/// Cleared when it drifts beyond attackRadius. Another follower can also set it when that
	/// follower targets this one first.
	/// </summary>
	[HideInInspector]
	[DoNotSerialize]
	public Transform nearestEnemy;

	/// <summary>
	/// Reset to infinity at the start of each search so the first visible candidate is always
	/// accepted.
	/// </summary>
	private float nearestEnemyDistSq = float.PositiveInfinity;
	private float distFromHeroSq = float.PositiveInfinity;

	private string[] enemyTags;
	private string friendlyHeroTag;


	/// <summary>
	/// Cycles 0..22. Ids go 0, 1, ..., 22, and then the 24th unit initialized gets id 0 again.
	/// </summary>
	[NonSerialized]
	private static int lastFollowerId;
	
	[NonSerialized]
	private static int updateFreq = 23;
	
	/// <summary>
	/// Advanced modulo updateFreq by UpdateActUpdateFrame.
	/// </summary>
	[NonSerialized]
	private static int actUpdateFrame = 0;
	private int followerId;


	/// <summary>
	/// Counts down in Update only while the unit is visible, has no target and no fight is on.
	/// </summary>
	private float idleSoundTimer;

	/// <summary>
	/// SetStinkArea sets this and the next FixedUpdate consumes it, so the area must set it again
	/// every physics step to keep pushing the unit away.
	/// </summary>
	private StinkArea stinkAreaImIn = null;

	/// <summary>
	/// Collision with this hero collider is re-enabled and the field cleared once the unit has no
	/// hero, is farther than 1.5 units, or is outside influence.
	/// </summary>
	[HideInInspector]
	[DoNotSerialize]
	public Collider ignoredHeroCollider;

	/// <summary>
	/// Refreshed by hero commands, Callback and time spent inside influence. FollowBehavior drops
	/// the hero 1.6 s after the last refresh, and attacks need a refresh within the last 0.4 s.
	/// </summary>
	private float lastTimeInsideInfluence;

	/// <summary>
	/// A quarter of this (0.4 s) is the window in which a fling or double-click still commands the
	/// unit.
	/// </summary>
	[NonSerialized]
	public static float maxTimeWithoutHero = 1.6f;

	[NonSerialized]
	private static float minAttackRadiusFromHero = 3.5f;
	
	/// <summary>
	/// Squared 3.5 = 12.25. It is the lower clamp for the hero distance within which an attack is
	/// allowed.
	/// </summary>
	[NonSerialized]
	private static float minAttackRadiusFromHeroSq = minAttackRadiusFromHero*minAttackRadiusFromHero;
	
	[NonSerialized]
	private static float maxAttackRadiusFromHero = 10.0f;
	
	/// <summary>
	/// Squared 10 = 100, the upper clamp. For a pure influence radius of 2 (4 squared), the clamp
	/// gives 12.25, so the unit attacks only within 3.5 units of its hero.
	/// </summary>
	[NonSerialized]
	private static float maxAttackRadiusFromHeroSq = maxAttackRadiusFromHero*maxAttackRadiusFromHero;

	/// <summary>
	/// A percentage. Each call rolls 0..100, so 20 gives a 20% chance per search to scan with the
	/// "hero first" rule.
	/// </summary>
	[NonSerialized]
	public static float attackHeroFirstProbability = 20;

	private AudioSource myAudio;
	[DoNotSerialize]
	[HideInInspector]
	public Transform myTransform;

	private Collider myCollider;
	private Renderer myRenderer;

	private HealthController myHealthController;
	private BuddyInfo myBuddyInfo;

    /// <summary>
    /// A budget shared by all units. Each played sound adds 1 and UpdateActUpdateFrame takes it
    /// back down. Starting from 0, three sounds can start (0→1→2→3), and a fourth waits until the
    /// value falls below 2.75.
    /// </summary>
    [NonSerialized]
	public static float followerSoundsTimer;

    /// <summary>
    /// A shared limit on blood effects. From 0, two bites show blood (0→0.75→1.5), and blood
    /// returns once the value decays below 1.
    /// </summary>
    [NonSerialized]
	public static float bloodTimer;

	/// <summary>
	/// While set, FixedUpdate drives the unit into the tunnel and shrinks it, skipping all other
	/// behavior.
	/// </summary>
	[DoNotSerialize]
	[HideInInspector]
	public bool enteringTunnel = false;

	// _Init_ function __________________________________________________________________________________________________

	void Awake() {
		// Caches the components that per-frame code reads.
		myAudio = audio;
		myTransform = transform;
		myCollider = collider;
        myRenderer = renderer;

		// Health and buddy info are fetched only for buddies. Update and LostHero read them only
		// behind the buddy flag.
		if (buddy) {
			myHealthController = (HealthController)GetComponent(typeof(HealthController));
			myBuddyInfo = (BuddyInfo)GetComponent(typeof(BuddyInfo));
		}

	}

	void Start() {
		// The first Start in a run builds the shared mask and squared radius. NameToLayer returns
		// -1 for an unknown layer, and &31 keeps every shift in 0..31.
		if (terrainLayerMask < 0) {
			terrainLayerMask = (1 << (LayerMask.NameToLayer("Terrain")&31)) | (1 << (LayerMask.NameToLayer("Rocks")&31));
			attackRadiusSq = attackRadius * attackRadius;
		}
		
		Init(false);
		
		// During deserialization OnDeserialized does the registration and timer setup instead, so
		// it isn't done twice.
		if (!LevelSerializer.IsDeserializing) {
			if (followerType == FollowerType.follower)
				FollowersGeneratorManager.RegisterFollower_Global(myTransform);

			if (worker)
				idleSoundTimer = UnityEngine.Random.Range(0, workerIdleSoundDelay.y);
			else
				idleSoundTimer = UnityEngine.Random.Range(0,
					(followerType != FollowerType.follower)
						? idleSoundDelayAntifollowers.y
						: idleSoundDelayFollowers.y);
		}
	}

	/// <summary>
	/// Repeats Start's setup for units restored by LevelSerializer, without checking
	/// IsDeserializing.
	/// </summary>
	public void OnDeserialized(){
		Init(false);
		if (followerType == FollowerType.follower)
			FollowersGeneratorManager.RegisterFollower_Global(myTransform);

		if (worker)
			idleSoundTimer = UnityEngine.Random.Range(0, workerIdleSoundDelay.y);
		else
			idleSoundTimer = UnityEngine.Random.Range(0,
				(followerType != FollowerType.follower)
					? idleSoundDelayAntifollowers.y
					: idleSoundDelayFollowers.y);
	}

	/// <summary>
	/// Removes the unit from the global lists so searches stop returning its transform.
	/// </summary>
	void OnDestroy() {
		GlobalUpdater.UnregisterFollower(myTransform);
		if (followerType == FollowerType.follower)
			FollowersGeneratorManager.UnregisterFollower_Global(myTransform);
	}

	/// <summary>
	/// evilizing=true skips the random initial rotation. Each call also takes the next followerId
	/// slot.
	/// </summary>
	public void Init(bool evilizing){

		SetAppropriateTag();

		followerMovement = (FollowerMovement)GetComponent(typeof(FollowerMovement));

		scriptedMovement = (ScriptedMovementController)GetComponent(typeof(ScriptedMovementController));
		// Refreshes whether scripted waypoints are available. FreeBehavior relies on this.
		isScriptedMovementEnabled = scriptedMovement.IsAvailable();

		UpdateMaterial(this.gameObject);

		// Gives each unit a slightly different generator rate (0.5..0.75) and particle rate (±10%)
		// with a 0..2 s start delay, so effects don't pulse in sync.
		CustomObjectGenerator generator = (CustomObjectGenerator)GetComponentInChildren(typeof(CustomObjectGenerator));
		if (generator != null)
			generator.objectsPerSecond = UnityEngine.Random.Range(0.5f, 0.75f);

		ParticleSystem particleEmitter = (ParticleSystem)GetComponentInChildren(typeof(ParticleSystem));
		if (particleEmitter != null){
			particleEmitter.emissionRate = UnityEngine.Random.Range (particleEmitter.emissionRate * 0.9f, particleEmitter.emissionRate * 1.1f);
			particleEmitter.startDelay = UnityEngine.Random.Range(0, 2.0f);
		}
		// Gives the unit a random facing in the xy plane, but only in play mode and not during
		// conversion.
		if (Application.isPlaying && !evilizing)
			myTransform.up = new Vector3(UnityEngine.Random.Range(-2.0f, 2.0f), UnityEngine.Random.Range(-2.0f, 2.0f), 0);
		// Hands out slots round-robin so each unit searches on its own frame of every 23.
		followerId = lastFollowerId;
		lastFollowerId = (++lastFollowerId) % updateFreq;
	}

	/// <summary>
	/// Runs Init on demand if it hasn't run yet, so this can be called before Start.
	/// </summary>
	public void UpdateScriptedMovement(){
		if (scriptedMovement == null) Init(false);
		isScriptedMovementEnabled = scriptedMovement.IsAvailable();
	}



	//Follower finding functions_________________________________________________________________________________________

	public void FindNearestEnemy() {

		// Workers never hold a target.
		if (worker) {
			nearestEnemy = null;
			return;
		}

		//Update if current target is beyond the attack range every frame
		if (nearestEnemy != null)
			if ((nearestEnemy.position - myTransform.position).sqrMagnitude > (attackRadiusSq))
				nearestEnemy = null;

		//Wake up every %updateFreq% frames and search for new target
		{
			// Rolled on every call, even when this frame's search is skipped.
			bool attackingHeroNow = 
				UnityEngine.Random.Range (0, 100f) < attackHeroFirstProbability;

			// Remembers whether a target existed before this call, so reactions fire only on a new
			// acquisition.
			bool nearestEnemyIsAlreadyThere = nearestEnemy != null;

			// The hero's target overrides the unit's own choice every frame and sets full
			// adrenaline.
			if (myHeroController != null && myHeroController.nearestEnemy != null){
				nearestEnemy = myHeroController.nearestEnemy;
				followerMovement.SetAdrenaline(1f);
			}else{
				// Without a hero target, the unit searches only in its slot. For example, id 5
				// searches on frames 5, 28, 51 and so on.
				if ((Time.frameCount % updateFreq) != followerId) return;
				if (nearestEnemy == null || attackingHeroNow ||
					//If enemy is hero, but we're not the followers of that hero
                    (nearestEnemy.tag == "Hero" || nearestEnemy.tag == "Untagged")){

					// A new scan starts. Any target carried over is kept unless a visible
					// candidate replaces it.
					nearestEnemyDistSq = float.PositiveInfinity;

					if (enemyTags == null) return;
					
					// Followers scan evil units and antifollowers scan good ones. Groups are
					// visited in list order.
					List<List<Transform>> enemyGroup = (followerType == FollowerType.follower) ?
							GlobalUpdater.allEvilUnits : GlobalUpdater.allGoodUnits;
					
					int I = 0;
					
					foreach (var enemyGroupMember in enemyGroup){
                        I++;
						foreach (var curEnemy in enemyGroupMember){
							// A cheap per-axis box test rejects far units before the squared
							// distance is computed.
							if (Mathf.Abs(curEnemy.position.x - myTransform.position.x) > attackRadius) continue;
							if (Mathf.Abs(curEnemy.position.y - myTransform.position.y) > attackRadius) continue;

							var distSq = (curEnemy.position - myTransform.position).sqrMagnitude;
							// Normally only closer candidates pass. On a hero-first roll every
							// visible candidate overwrites, so the last visible unit in iteration
							// order wins.
							if (!attackingHeroNow && distSq >= nearestEnemyDistSq) continue;

							// The candidate is skipped when terrain or rocks block the straight
							// line to it.
							if (Physics.Raycast(myTransform.position, curEnemy.position - myTransform.position,
								Mathf.Sqrt(distSq), terrainLayerMask)) continue;

							nearestEnemyDistSq = distSq;
							nearestEnemy = curEnemy;
						}

						// The scan stops after the first group that yields a target, so earlier
						// groups take priority.
						if (nearestEnemy != null)
							if (I == 0 && attackingHeroNow){
							}else break;
					}

					// Only unit and hero tags reset the fight timer and trigger the reactions
					// below. Targets with other tags are kept silently.
					if (nearestEnemy != null)
						if (nearestEnemy.tag == "Antifollower" ||
						    nearestEnemy.tag == "Antihero" ||
						    nearestEnemy.tag == "Follower" ||
						    nearestEnemy.tag == "Hero"){
							GlobalUpdater.ResetFightTimer();
							// On a fresh acquisition, an idle opposing follower is made to target
							// this unit back, and a spotted sound is tried.
							if (!nearestEnemyIsAlreadyThere){
								if (nearestEnemy.tag == "Antifollower" ||
								    nearestEnemy.tag == "Follower"){
									FollowerController otherFollower = (FollowerController)nearestEnemy.GetComponent(typeof(FollowerController));
									if (otherFollower != null)
										if (otherFollower.nearestEnemy == null)
											otherFollower.nearestEnemy = myTransform;
								}
								if (!myAudio.isPlaying){
									AudioClip[] spottedSounds = (followerType != FollowerType.follower) ?
										enemySpottedSoundsAntifollowers : enemySpottedSoundsFollowers;
									// Picks a clip at random from the side's spotted set.
									AudioClip snd = spottedSounds[UnityEngine.Random.Range(0, spottedSounds.Length)];
									PlaySound(snd);
								}
							}
					}
				}
			}
		}
	}

	/// <summary>
	/// Skips the sound when the shared budget is spent, this source is busy, the unit is
	/// off-screen, or the clip is null.
	/// </summary>
	public void PlaySound(AudioClip snd) {
		if (followerSoundsTimer >= 2.75f || myAudio.isPlaying ||
			!this.renderer.isVisible || snd == null) return;
		myAudio.clip = snd;
		myAudio.Play();
		followerSoundsTimer += 1;
	}

	// _FixedUpdate logic part_ ______________________________________________________________________________________________________

	public void FixedUpdate () {
		// Each step scales by 0.985. Going from 1 to below 0.1 takes about 153 steps, about 3 s at
		// the default 0.02 s fixed step.
		if (enteringTunnel && GlobalUpdater.enteringTunnel_transform != null){
			followerMovement.SetTargetPos(GlobalUpdater.enteringTunnel_transform.position);
			followerMovement.SetSpeedKoef(0.5f);
			myTransform.localScale = Vector3.Lerp(myTransform.localScale, Vector3.zero, 0.015f);
			if (!buddy){
				if (myTransform.localScale.x < 0.1f){
					Destroy(this.gameObject);
				}
			}
		}else{
			//External commands follow
			//stink area - only now
			if (stinkAreaImIn != null) {
				// Targets a point one unit directly away from the area's centre, at the area's
				// intensity as speed factor. Clearing the field means the next step reverts to
				// normal behavior unless the area sets it again.
				followerMovement.SetTargetPos(myTransform.position + Vector3.Normalize(
					myTransform.position - stinkAreaImIn.transform.position));
				followerMovement.SetState(FollowerState.unknown);
				followerMovement.SetSpeedKoef(stinkAreaImIn.stinkIntensity);
				stinkAreaImIn = null;
				return;
			}

			//Hero-specific commands
			bool heroCommand = false;
			// Commands apply only to followers of the player hero while controls are enabled, and
			// only within 0.4 s of the gesture.
			if (myHeroController != null && myHeroController.player &&
				GlobalUpdater.PlayerControlsEnabled()){
				if (Time.time - HeroController.lastFlingTime < maxTimeWithoutHero / 4.0f){
					if (!(Application.loadedLevel == 3 && Application.levelCount >= 7)){
					    lastTimeInsideInfluence = Time.time;
					    FlingBehavior();
					    heroCommand = true;
					}
				}
				// Double-click is checked before multitouch, so multitouch applies only when no
				// recent double-click exists.
				if (MainMenu.NorteZoCheatsEnabled){
				    if (Time.time - HeroController.lastDoubleclickTime < maxTimeWithoutHero / 4.0f){
	 			        lastTimeInsideInfluence = Time.time;
			            DoubleclickBehavior();
						heroCommand = true;
				    }else if (myHeroController.numTouches >= 2){
				        lastTimeInsideInfluence = Time.time;
						MultitouchBehavior();
						heroCommand = true;
				    }
				}
			}

			if (heroCommand) return;
			
			// Computed once per step. FollowBehavior reuses it.
			distFromHeroSq = (myHero != null) ? Vector3.SqrMagnitude(myTransform.position - myHero.position) :
				float.PositiveInfinity;
			
			// An attack needs a target, zero adrenaline and attacking enabled for this side. A
			// follower with a hero must also have been inside influence within the last 0.4 s and
			// be within the clamped radius described above.
			if (nearestEnemy != null && followerMovement.adrenaline <= 0 && AttackingEnabled())
				if (myHero == null || ((lastTimeInsideInfluence + maxTimeWithoutHero * 0.25f > Time.time) && 
				    (distFromHeroSq < Mathf.Clamp(myHeroController.GetPureInfluenceRadiusSq(),
				    	minAttackRadiusFromHeroSq, maxAttackRadiusFromHeroSq)))){
						AttackBehavior();
						return;
				}
					
			// Units with a hero follow it. Others idle or run scripted waypoints.
			if (myHero != null) FollowBehavior();
				else FreeBehavior();
		}
	}

	public void Update(){
		// A buddy that is more than 1.5 viewport widths off centre jumps to the first point in the
		// hero's movement history lying just outside the visible area (0.55 from centre).
		if (buddy && myBuddyInfo.buddyportEnabled && myHeroController != null){
			Vector3 pos = Camera.main.WorldToViewportPoint(myTransform.position);
			if (Mathf.Abs(pos.x - 0.5f) >= 1.5f || Mathf.Abs(pos.y - 0.5f) >= 1.5f)
			if (myHeroController.movementHistory != null){
				for (int i = 0; i < myHeroController.movementHistory.Length; i++){
					pos = Camera.main.WorldToViewportPoint(myHeroController.movementHistory[i]);
					if (Mathf.Abs(pos.x - 0.5f) >= 0.55f || Mathf.Abs(pos.y - 0.5f) >= 0.55f){
						myTransform.position = myHeroController.movementHistory[i];
						break;
					}
				}
			}
		}

		// About a 0.5% chance per visible frame, roughly once every 200 frames, to emit an ambient
		// particle for the unit's side.
		if (renderer.isVisible){
			if (UnityEngine.Random.value < 0.005f)
				if (followerType == FollowerType.follower)
					GlobalUpdater.EmitFollowersParticle(myTransform.position);
				else GlobalUpdater.EmitAntifollowersParticle(myTransform.position);
		}

		// Enemy search is skipped when ignoring enemies or everything, when off-screen, or for a
		// buddy at or below a third of max health (for example 3 of 9).
		if (scriptedMovement.preferedBehavior == PreferedBehavior.ignoreEnemies || !myRenderer.isVisible ||
			scriptedMovement.preferedBehavior == PreferedBehavior.ignoreEverything ||
			(buddy && myHealthController.actualHealth <= myHealthController.maxHealth/3))
				nearestEnemy = null;
		else FindNearestEnemy();

		// Ignoring allies drops the hero. Otherwise a hero-less buddy set to always follow takes
		// the player hero, and other units look for a nearby hero.
		if (scriptedMovement.preferedBehavior == PreferedBehavior.ignoreEverything ||
			scriptedMovement.preferedBehavior == PreferedBehavior.ignoreAllyHeroes) LostHero();
		else  if (myHero == null){
				if (buddy && myBuddyInfo.alwaysFollowPlayer && HeroController.playerHero != null)
					SetMyHero((HeroController)HeroController.playerHero.GetComponent(typeof(HeroController)));
				else CheckForMyNearbyHero();
			}

		// With no hero, collision with a previously ignored hero collider is turned back on.
		if (myHero == null && ignoredHeroCollider != null)
			if (ignoredHeroCollider.active && myCollider.active){ // bug fix: sometimes
																    //hero doesn't get non-hero colliders
				Physics.IgnoreCollision(ignoredHeroCollider, myCollider, false);
				ignoredHeroCollider = null;
			}

		//if not sighted hero, not in possesEnemy state and fight isn't on now
		if (renderer.isVisible && nearestEnemy == null && !GlobalUpdater.FightIsOn()){
			idleSoundTimer -= Time.deltaTime;
			if (idleSoundTimer < 0){
				AudioClip[] idleSounds = null;
				if (worker) idleSounds = workerIdleSounds;
				else idleSounds = (followerType != FollowerType.follower) ?
					idleSoundsAntifollowers : idleSoundsFollowers;

				// The timer is redrawn after every attempt, even when the source was busy. A
				// worker also spawns its digging effect 0.4 units along its up vector.
				if (idleSounds.Length > 0){
					if (!myAudio.isPlaying){
						AudioClip snd = idleSounds[UnityEngine.Random.Range(0, idleSounds.Length)];
						PlaySound(snd);

						if (worker && workerDiggingPrefab != null){
							Instantiate(workerDiggingPrefab, myTransform.position + myTransform.up * 0.4f,
								myTransform.rotation);
						}

					}
					if (worker)
						idleSoundTimer = UnityEngine.Random.Range(workerIdleSoundDelay.x, workerIdleSoundDelay.y);
					else
						idleSoundTimer =
							UnityEngine.Random.Range((followerType != FollowerType.follower)
							                        	? idleSoundDelayAntifollowers.x
							                        	: idleSoundDelayFollowers.x,
							                        (followerType != FollowerType.follower)
							                        	? idleSoundDelayAntifollowers.y
							                        	: idleSoundDelayFollowers.y);
				}
			}
		}
	}

	//Follower behaviors_________________________________________________________________________________________________

	public bool AttackingEnabled(){
		// Returns the global attack switch for this unit's side. Any other type gets false.
		bool res = followerType == FollowerType.follower;
		if (res){
			res = GlobalUpdater.FollowersAttackingEnabled();
		}
		if (!res){
			res = followerType == FollowerType.antifollower;
			if (res){
				res = GlobalUpdater.AntifollowersAttackingEnabled();
			}
		}
		return res;
	}

	/// <summary>
	/// Every hero within its scaled influence radius and in clear sight is passed to SetMyHero. The
	/// loop doesn't stop, so the last qualifying hero in the list is the one kept.
	/// </summary>
	public void CheckForMyNearbyHero() {
		List<HeroController> possGroup = (followerType == FollowerType.follower) ?
				GlobalUpdater.heroes_hc : GlobalUpdater.antiheroes_hc;
		foreach (HeroController hc in possGroup){
			Transform curHero = hc.myTransform;
			float maxDist = hc.GetInfluenceRadius() * heroSightedRadius;

			if (Mathf.Abs(curHero.position.x - myTransform.position.x) > maxDist) continue;
			if (Mathf.Abs(curHero.position.y - myTransform.position.y) > maxDist) continue;

			var dist = UnityEngine.Vector3.Distance(myTransform.position, curHero.position);

			if (dist > maxDist) continue;
			if (Physics.Raycast(myTransform.position, curHero.position - myTransform.position,
				dist, terrainLayerMask)) continue;

			SetMyHero(hc);
		}
	}

	public void SetMyHero(HeroController hCtr){
		// The join sound plays only when the unit has no hero yet, is visible, and is past the 3.2
		// s spacing.
		if (scriptedMovement.preferedBehavior == PreferedBehavior.ignoreEverything) return;
		if (renderer.isVisible)
			if (myHero == null)
				if (lastTimeNewFollowerSoundPlayed + maxTimeWithoutHero*2 < Time.time){
					PlaySound(newFollowerSounds[UnityEngine.Random.Range(0, newFollowerSounds.Length)]);
					lastTimeNewFollowerSoundPlayed = Time.time;
				}

		// A worker becomes a normal follower once a hero adopts it. The tag is refreshed only when
		// visible, since invisible units stay Untagged.
		if (worker) {
			worker = false;
			if (renderer.isVisible) SetAppropriateTag();
		}

		if (hCtr.IsPlayer())
			updateMode = UpdateMode.onlyOnScreen;

		myHero = hCtr.transform;
		myHeroController = hCtr;
        myHeroMovement = hCtr.heroMovement;
		// Following a hero overrides scripted movement, guard areas and any ignore behavior.
		isScriptedMovementEnabled = false;

		followerMovement.guardArea = null;
		scriptedMovement.preferedBehavior = PreferedBehavior.standardBehavior;
	}

	/// <summary>
	/// Ignores heroes of the other side and units set to ignore allies. Otherwise it adopts the
	/// hero and sets a velocity of magnitude cStr toward it.
	/// </summary>
	public void Callback(HeroController hCtr, float cStr){
		if (scriptedMovement == null) return;
		if (hCtr.tag != friendlyHeroTag ||
			scriptedMovement.preferedBehavior == PreferedBehavior.ignoreEverything ||
			scriptedMovement.preferedBehavior == PreferedBehavior.ignoreAllyHeroes) return;
		followerMovement.SetAdrenaline(0.25f);
		SetMyHero(hCtr);
		rigidbody.velocity = Vector3.Normalize(hCtr.transform.position - myTransform.position) * cStr;
		lastTimeInsideInfluence = Time.time;
	}

	/// <summary>
	/// A buddy set to always follow the player never loses its hero.
	/// </summary>
	public void LostHero() {
        if (buddy && myBuddyInfo.alwaysFollowPlayer) return;
		myHero = null;
		myHeroController = null;
        myHeroMovement = null;
	}

	public HeroController GetMyHero() {
		return myHeroController;
	}

	/// <summary>
	/// Scales the influence radius by 20/(infl+20). For example infl 0 keeps the full radius, and
	/// infl 20 halves it.
	/// </summary>
	public float FollowHeroAtAnyCostRadius(float infl) {
		return myHeroController.GetInfluenceRadius() * (20.0f / (infl + 20.0f));
	}

	public void FollowBehavior() {
		// A hero whose tag no longer matches this side is dropped.
		if (myHero.tag != friendlyHeroTag){
			LostHero();
			return;
		}

		// The unit counts as inside when within the hero's influence radius. An always-following
		// buddy always counts as inside.
		if (distFromHeroSq <= myHeroController.GetInfluenceRadiusSq() ||
			(buddy && myBuddyInfo.alwaysFollowPlayer)){

			lastTimeInsideInfluence = Time.time;

			//Moving along with hero
            if (ignoredHeroCollider != null){
                //Just protection against rapid accelerating
                rigidbody.velocity = rigidbody.velocity * 0.75f;
                // While the hero collider is ignored, velocity is damped by 25% each step and the
                // target is 3 units behind the hero, opposite the hero's heading.
                followerMovement.SetTargetPos(myHero.position - (myHeroMovement.GetTargetPos() - myHero.position).normalized * 3);
            }else if (distFromHeroSq > Mathf.Min(tooCloseToAccelerateSq, myHeroController.GetInfluenceRadiusSq()*0.15f)){
                // Formation targets apply when the hero is accelerating, the unit is within 7
                // units, and the unit sits less than 90° from the hero's heading.
                if (myHeroMovement.IsAccelerating() && distFromHeroSq < 7 * 7 &&
                    Vector3.Angle(myHeroMovement.GetTargetPos() - myHero.position,
                    myTransform.position - myHero.position) < 90){
                        //Following straightly forward
                        Vector3 shift = new Vector3();

                        // The cross product's magnitude divided by the heading length gives the
                        // unit's perpendicular distance from the hero's heading line. The
                        // condition is true when that distance is under 3.
                        bool isParallelSpeedAlmostZero =
                            (Mathf.Abs(Vector3.Cross(myTransform.position - myHero.position,
                                       myHeroMovement.GetTargetPos() - myHero.position).z)
                            / Vector3.Magnitude(myHeroMovement.GetTargetPos() - myHero.transform.position)) < 3.0f;

                        // The sign tells which side of the heading line the unit is on. The
                        // offsets below rotate the heading 90° toward that same side, so each unit
                        // keeps its side.
                        bool crossPositive =
                            Vector3.Cross(myTransform.position - myHero.position,
                                          myHeroMovement.GetTargetPos() - myHero.position).z < 0;

                        // Near the line with a slow hero (under a fifth of max speed), the target
                        // is infl/6 ahead and infl/3 to the side. With infl 6 that is 1 ahead and
                        // 2 aside. Otherwise the target is 2 units to the side of the hero.
                        if (isParallelSpeedAlmostZero &&
                            myHero.rigidbody.velocity.magnitude < myHeroMovement.maxSpeed / 5.0f){
                                //Moving in forward direction
                                shift = myHero.position +
                                        myHeroController.GetInfluenceRadius() / 6.0f *
                                        Vector3.Normalize(myHeroMovement.GetTargetPos() - myHero.position);

                                if (crossPositive){
                                    shift.x -= myHeroController.GetInfluenceRadius() / 3.0f *
                                               Vector3.Normalize(myHeroMovement.GetTargetPos() - myHero.position).y;
                                    shift.y += myHeroController.GetInfluenceRadius() / 3.0f *
                                               Vector3.Normalize(myHeroMovement.GetTargetPos() - myHero.position).x;
                                }else{
                                    shift.x += myHeroController.GetInfluenceRadius() / 3.0f *
                                               Vector3.Normalize(myHeroMovement.GetTargetPos() - myHero.position).y;
                                    shift.y -= myHeroController.GetInfluenceRadius() / 3.0f *
                                               Vector3.Normalize(myHeroMovement.GetTargetPos() - myHero.position).x;
                                }
                            }else{
                                shift = myHero.position;
                                if (crossPositive){
                                    shift.x -= 2.0f * Vector3.Normalize(myHeroMovement.GetTargetPos() - myHero.position).y;
                                    shift.y += 2.0f * Vector3.Normalize(myHeroMovement.GetTargetPos() - myHero.position).x;
                                }else{
                                    shift.x += 2.0f * Vector3.Normalize(myHeroMovement.GetTargetPos() - myHero.position).y;
                                    shift.y -= 2.0f * Vector3.Normalize(myHeroMovement.GetTargetPos() - myHero.position).x;
                                }

                            }

                        followerMovement.SetTargetPos(shift);
                }else followerMovement.SetTargetPos(myHero.position);
                followerMovement.SetState(FollowerState.followingHero);
            }

            // Ignored collision is restored once the unit is more than 1.5 units from the hero.
            if (ignoredHeroCollider != null && distFromHeroSq > 1.5f*1.5f)
                if (ignoredHeroCollider.active && myCollider.active){ // bug fix: sometimes
                    //hero doesn't get non-hero colliders
                    Physics.IgnoreCollision(ignoredHeroCollider, myCollider, false);
                    ignoredHeroCollider = null;
                }
		}else{
			if(ignoredHeroCollider != null)
				if (ignoredHeroCollider.active && myCollider.active){ // bug fix: sometimes
																    //hero doesn't get non-hero colliders
				    Physics.IgnoreCollision(ignoredHeroCollider, myCollider, false);
				    ignoredHeroCollider = null;
				}
			// Outside influence, the hero is dropped after 1.6 s. From 0.96 s to 1.6 s the unit
			// chases with minimal adrenaline, and before 0.96 s it follows normally.
			if (lastTimeInsideInfluence + maxTimeWithoutHero < Time.time)
				LostHero();
			else if (lastTimeInsideInfluence + maxTimeWithoutHero * 0.6f < Time.time){
				    followerMovement.SetTargetPos(myHero.position);
				    followerMovement.SetAdrenaline(0.01f);
			}else{
				followerMovement.SetTargetPos(myHero.position);
				followerMovement.SetState(FollowerState.followingHero);
			}
		}
	}

	public void FlingBehavior() {
		followerMovement.SetAdrenaline(0.01f);
		followerMovement.SetState(FollowerState.attacking);
		// Targets the fling offset relative to the hero, in attacking state.
		followerMovement.SetTargetPos(myHero.position + (Vector3)HeroController.relativeFlingPosition_World);
	}

	public void DoubleclickBehavior() {
		followerMovement.SetAdrenaline(0.01f);
		followerMovement.SetState(FollowerState.attacking);
		followerMovement.SetTargetPos(HeroController.lastDoubleclickWorldPos);
	}

	/// <summary>
	/// Spreads units across the touches by id. With id 12 and 3 touches, 12/23*3 ≈ 1.565, which
	/// lerps from touch 1 to touch 2 at 0.565. The last segment wraps to touch 0 via the modulo.
	/// </summary>
	public void MultitouchBehavior() {
		followerMovement.SetState(FollowerState.attacking);
		
		float touchId = (float)followerId / updateFreq;
		touchId *= myHeroController.numTouches;
		
		followerMovement.SetTargetPos(Vector3.Lerp(myHeroController.touchesWorldPos[Mathf.FloorToInt(touchId)],
		                                           myHeroController.touchesWorldPos[Mathf.CeilToInt(touchId) % myHeroController.numTouches],
		                                           touchId % 1.0f));
	}

	public void AttackBehavior() {
		followerMovement.SetState(FollowerState.attacking);
		// A 10% chance per step to target the point one second back along the current velocity,
		// which breaks off the charge. Otherwise the unit heads for the enemy.
		if (UnityEngine.Random.value < 0.1f)
			followerMovement.SetTargetPos(myTransform.position - rigidbody.velocity);
			else followerMovement.SetTargetPos(nearestEnemy.position);
	}

	public void FreeBehavior() {
		// With no hero and no scripts the unit idles. Scripted movement clears any guard area
		// first.
		if (isScriptedMovementEnabled){
			if (followerMovement.guardArea != null)
				followerMovement.guardArea = null;
			ScriptedBehavior();
		}else followerMovement.SetState(FollowerState.idle);
	}

	public void ScriptedBehavior() {
		// Each step, the target and speed factor come from the scripted controller's current
		// waypoint.
		Vector3 nextWaypoint = scriptedMovement.GetTargetPos();
		if (nextWaypoint == null) isScriptedMovementEnabled = false;
		else {
			followerMovement.SetTargetPos(nextWaypoint);
			followerMovement.SetSpeedKoef(scriptedMovement.GetWaypointSpeedKoef());
		}
		followerMovement.SetState(FollowerState.scriptedMovement);
	}

	//Procedural generation, other features______________________________________________________________________________

	public void UpdateMaterial(GameObject targObj) {
		// Other follower types leave these null and the colour default.
		Material matForBody = null;
		Material matForFins = null;
		Material matForGlow = null;
		Color colorForParticles = new Color();

		switch (followerType) {
			case FollowerType.follower:
				matForBody = materials[0];
				matForFins = finMaterials[0];
				matForGlow = glowMaterials[0];
				colorForParticles = particleColors[0];
				break;
			case FollowerType.antifollower:
				matForBody = materials[1];
				matForFins = finMaterials[1];
				matForGlow = glowMaterials[1];
				colorForParticles = particleColors[1];
				break;
		}

		((FollowerModelUpdater)targObj.GetComponentInChildren(typeof(FollowerModelUpdater)))
			.UpdateMaterial(matForBody, matForFins);

		// Assigns the shared asset, so no per-unit material copy is created.
		renderer.sharedMaterial = matForBody;

		if (glowRenderer_ForMaterialUpdate != null)
			if (matForGlow != null)
				glowRenderer_ForMaterialUpdate.sharedMaterial = matForGlow;


		// The generator and emitter are found on this object's children, not on targObj's.
		CustomObjectGenerator generator = (CustomObjectGenerator)GetComponentInChildren(typeof(CustomObjectGenerator));
		if (generator != null)
			generator.particlesColor = colorForParticles;

		ParticleSystem particleEmitter = (ParticleSystem)GetComponentInChildren(typeof(ParticleSystem));
		if (particleEmitter != null){
			particleEmitter.startColor = colorForParticles;
		}

		((HealthController)GetComponent(typeof(HealthController))).SetParticlesColor(colorForParticles);
		((LevelController)GetComponent(typeof(LevelController))).SetParticlesColor(colorForParticles);
	}

	/// <summary>
	/// Re-tags on enable, since visibility and worker status decide the tag.
	/// </summary>
	public void OnEnable() {
		SetAppropriateTag();
	}

	/// <summary>
	/// Sets this unit's tag, its friendly hero tag and its enemy list. Units that are invisible or
	/// workers get Untagged, which makes them replaceable as targets in FindNearestEnemy. Workers
	/// also get no enemy list, so they never bite.
	/// </summary>
	public void SetAppropriateTag() {
		switch (followerType ){
			case FollowerType.follower:
				this.tag = "Follower";
				friendlyHeroTag = "Hero";
				enemyTags = new string[] {"Antifollower", "Cocon", "Antihero", "Egg", "Food", "Web"};
				break;
			case FollowerType.antifollower:
				this.tag = "Antifollower";
				friendlyHeroTag = "Antihero";
				enemyTags = new string[] { "Follower", "Hero", "Egg", "Food", "Web" };
				break;
		}
        //Fix for untagged
        if (!this.renderer.isVisible || worker) this.tag = "Untagged";
		if (worker) enemyTags = null;
	}

	// Attack logic part_ ______________________________________________________________________________________________________

	public void OnCollisionEnter(Collision collision) {
		// Every collision is offered to Bite, which filters by tag.
		Bite(collision.transform);	
	}

	public void Bite(Transform colTransform) {
		// Nothing happens while the component is disabled, while attacking is off for this side,
		// or during the 0.75 s cooldown.
		if (!enabled || !AttackingEnabled() || (lastAttackTime + minTimeBetweenAttacks > Time.time)) return;

        bool enemyFound = false;

		if (enemyTags == null) return;

		// Only colliders whose tag is in this side's enemy list can be bitten.
		foreach (var etag in enemyTags)
			if (colTransform.tag == etag){
				enemyFound = true;
				break;
			}

		if (enemyFound){
			HealthController hpController = (HealthController)colTransform.GetComponent(typeof(HealthController));
			if (hpController != null)
				if (Vector3.Angle(myTransform.up, colTransform.position - myTransform.position) <= 90){
					lastAttackTime = Time.time;
					if (!this.myAudio.isPlaying){
						AudioClip snd = biteSounds[UnityEngine.Random.Range(0, biteSounds.Length)];
						PlaySound(snd);
					}
					// Blood shows only while the shared budget is under 1. Further bites still
					// damage, just without it.
					if (bloodTimer < 1){
						hpController.ApplyDamage(damage, myTransform, 0.42f, true);
						bloodTimer += 0.75f;
					}else hpController.ApplyDamage(damage, myTransform, 0.42f, false);
				}else{
					hpController.ApplyDamage(0, myTransform, 0.175f, false);
					myTransform.up = Vector3.Lerp(myTransform.up, colTransform.position - myTransform.position, 0.3f);
                }
			}
	}

	/// <summary>
	/// Replaces the per-bite damage passed to ApplyDamage.
	/// </summary>
	public void SetDamage(int dmg) {
		damage = dmg;
	}

	//Static functions___________________________________________________________________________________________________

	public static void UpdateActUpdateFrame () {
		// Each call subtracts Time.deltaTime from both shared timers, floored at 0. The timers
		// decay only through this method.
		actUpdateFrame = (++actUpdateFrame) % updateFreq;
		followerSoundsTimer = Mathf.Max(followerSoundsTimer - Time.deltaTime, 0);
		bloodTimer = Mathf.Max(bloodTimer - Time.deltaTime, 0);
	}

	// Serialization functions__________________________________________________________________________________________

	public void SetType(FollowerType fType, bool isEvilizing) {
		// The unit is unregistered under its old type before the type changes, because the lists
		// depend on it.
		GlobalUpdater.UnregisterFollower(myTransform);
		if (followerType == FollowerType.follower){
			FollowersGeneratorManager.UnregisterFollower_Global(myTransform);
		}

		FollowersGenerator_informer_destroy fDestr =
			(FollowersGenerator_informer_destroy)GetComponent(typeof(FollowersGenerator_informer_destroy));
		// When evilizing, the generator responsible for this unit is told it died. The unit is
		// re-registered with that generator's manager at the end.
		if (isEvilizing && fDestr != null)
			if (fDestr.responsibleScript != null){
				fDestr.responsibleScript.FollowerDied(myTransform);
			}

		followerType = fType;
		if (followerType == FollowerType.antifollower){
			// An antifollower cannot be a worker.
			worker = false;
		}
		// Init(true) re-tags, re-skins and takes a new slot. The line after it still gives the
		// unit a random facing.
		Init (true);
		isScriptedMovementEnabled = false;
		myTransform.up = new Vector3(UnityEngine.Random.Range(-2.0f, 2.0f), UnityEngine.Random.Range(-2.0f, 2.0f), 0);
		// The unit is re-registered globally only while visible.
		if (renderer.isVisible){
			GlobalUpdater.RegisterFollower(myTransform, followerType == FollowerType.antifollower);
		}

		if (isEvilizing)
			if (fDestr != null)
				if (fDestr.responsibleScript != null)
					if (fDestr.responsibleScript.generatorManager != null)
					fDestr.responsibleScript.generatorManager.RegisterFollower(myTransform, followerType == FollowerType.antifollower);
	}

	public void SetStinkArea(StinkArea sArea){
		// The area must call this every physics step, because FixedUpdate clears the field after
		// one use.
		this.stinkAreaImIn = sArea;
	}

	public void SetGuardArea(GuardArea ga){
		// Fetches the movement component on demand, so this works before Init has run.
		if (followerMovement == null) followerMovement = (FollowerMovement)GetComponent(typeof(FollowerMovement));
		followerMovement.SetGuardArea(ga);
	}
}
