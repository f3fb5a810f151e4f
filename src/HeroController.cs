/*
 * Runs one hero: a player hero steers HeroMovement from mouse, touch and keys and fires three
 * cooldown blasts (knockback, callback, payback), while any other hero is driven by the AI routine
 * chosen by aiMode. Awake caches components and gives the instance an update slot. Start works out
 * squared radii, finds the player hero into static fields shared by every instance, registers with
 * GlobalUpdater and spawns the ring of head cells. Each frame, Update handles sounds, the foam
 * timer and keyboard abilities. Each physics step, FixedUpdate handles tunnel entry, touch
 * gestures or AI, then animates the influence ring, whose radius UpdateInfluenceRadius derives
 * from health.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// RequireComponent makes Unity add a HeroMovement, so the GetComponent call in Start can use it
/// without a null check; an AudioSource and a child named "Influence" are also used unchecked.
/// </summary>
[System.Serializable]
[AddComponentMenu("Hero/Hero controller")]
[RequireComponent (typeof (HeroMovement))]
public class HeroController : MonoBehaviour {
	//////////////////////////////////////////////////
	// common
	//////////////////////////////////////////////////
	// public
	[DoNotSerialize] public bool isLookingForNearbyEnemies = false;
	/// <summary>
	/// Not read anywhere in this class; the squared form below is set only from the default of 10.
	/// </summary>
	[DoNotSerialize] public float enemiesLookupDistance = 10.0f;
	/// <summary>
	/// Squared default lookup distance, 10 * 10 = 100, so distance checks can skip a square root.
	/// </summary>
	private float enemiesLookupDistanceSq = 10.0f * 10.0f;

	/// <summary>
	/// Static, so every instance shares one mask; each Start rewrites it with the same Terrain and
	/// Rocks bits, and OnDeserialized uses it for line-of-sight raycasts.
	/// </summary>
	[System.NonSerialized] private static int terrainLayerMask;
	
	//----------------------------------------------
	[DoNotSerialize] public C_BlastProperties knockback;
	/// <summary>
	/// Only set for the player: the last green cell spawned, which KnockbackBlastCoroutine hides
	/// for the length of the cooldown.
	/// </summary>
	private Transform knockbackHeadCell;

	/// <summary>
	/// Callback settings; for the player the matching head cell is the last blue cell spawned.
	/// </summary>
	[DoNotSerialize] public C_BlastProperties callback;
	/// <summary>
	/// The head cell hidden by CallbackBlastCoroutine during the cooldown.
	/// </summary>
	private Transform callbackHeadCell;
	
	/// <summary>
	/// Payback fires only after a hold of holdTime seconds, by keyboard or by touch, unlike the
	/// other two blasts.
	/// </summary>
	[DoNotSerialize] public C_BlastProperties payback;
	/// <summary>
	/// Plays while a payback hold is building up, and is faded out through FadeSound when the hold
	/// ends or fires.
	/// </summary>
	[DoNotSerialize] public AudioClip paybackChannelingSound;
	/// <summary>
	/// Only set for the player: the last red cell spawned, hidden by PaybackBlastCoroutine during
	/// the cooldown.
	/// </summary>
	private Transform paybackHeadCell;
	
	//----------------------------------------------
	[DoNotSerialize] public float minHeroInfluenceRadius = 5.0f;
	/// <summary>
	/// Kept equal to minHeroInfluenceRadius squared (5 * 5 = 25); Start recomputes it from whatever
	/// value the radius has then.
	/// </summary>
	private float minHeroInfluenceRadiusSq = 25.0f;
	/// <summary>
	/// Influence radius is health * healthToInfluenceMultiplier + baseInfluence; for example health
	/// 20 gives 20 * 0.5 + 5 = 15.
	/// </summary>
	[DoNotSerialize] public float baseInfluence = 5.0f;
	/// <summary>
	/// Each point of health adds this many units to the influence radius.
	/// </summary>
	[DoNotSerialize] public float healthToInfluenceMultiplier = 0.5f;
	/// <summary>
	/// Prefab for the ring that grows out when the radius rises; without it, UpdateInfluenceRadius
	/// clones the influence child instead.
	/// </summary>
	[DoNotSerialize] public Transform influenceChangeEffect;
	
	//----------------------------------------------
	[DoNotSerialize] public AudioClip[] idleSounds;
	/// <summary>
	/// x and y are the minimum and maximum seconds fed to Random.Range between idle clips.
	/// </summary>
	[DoNotSerialize] public Vector2 idleSoundDelay = new Vector2(4, 8);
	/// <summary>
	/// Ticks down only while idle clips exist, no fight is on and nothing is playing.
	/// </summary>
	private float idleSoundTimer;
	[DoNotSerialize] public AudioClip[] fightSounds;
	/// <summary>
	/// x and y are the minimum and maximum seconds between fight clips.
	/// </summary>
	[DoNotSerialize] public Vector2 fightSoundDelay = new Vector2(4, 8);
	/// <summary>
	/// Ticks down only during a fight and while the AudioSource is silent.
	/// </summary>
	private float fightSoundTimer;

	//////////////////////////////////////////////////
	// private
	[HideInInspector][DoNotSerialize] public float influenceRadius = 10.0f;
	/// <summary>
	/// Every write to influenceRadius in this class is followed by a write of its square here.
	/// </summary>
	private float influenceRadiusSq = 100.0f;
	/// <summary>
	/// The child named "Influence"; UpdateInfluence scales and tints it on every physics step, so
	/// it must exist.
	/// </summary>
	private Transform influence;
	/// <summary>
	/// Its alpha starts at 1 when the radius grows and fades toward 0 in UpdateInfluence.
	/// </summary>
	private Color secondaryInfluenceActualColor = new Color (1, 1, 1, 1);
	/// <summary>
	/// Its alpha drops when the radius shrinks and eases back toward 0.5 in UpdateInfluence.
	/// </summary>
	private Color influenceActualColor = new Color (1, 1, 1, 1);
	/// <summary>
	/// Short-lived ring shown while the radius grows; UpdateInfluence destroys it and sets this
	/// back to null once its scale comes within 0.2 of the radius.
	/// </summary>
	private Transform secondaryInfluence;
	[HideInInspector][DoNotSerialize] public HeroMovement heroMovement;
	/// <summary>
	/// Optional waypoint source; when it is missing, ScriptedMovement returns false and the AI
	/// falls back to other targets.
	/// </summary>
	private ScriptedMovementController scriptedMovement;
	
	//----------------------------------------------
	[DoNotSerialize] public bool player;
	/// <summary>
	/// Copied into heroMovement.isCaptain in Start; changing it later has no effect on
	/// HeroMovement.
	/// </summary>
	[DoNotSerialize] public bool captain;
	/// <summary>
	/// Five arrays of Vector3, one per cell colour: z sets the cell's depth offset, and when y is
	/// above 0 the pair (x, y) becomes that cell's scale range.
	/// </summary>
	[DoNotSerialize] public C_HeroCells cells;
	/// <summary>
	/// -1 means idle; LeftFoam sets 5, and Update counts down once per frame, restoring the tag and
	/// the registration when the count reaches 0.
	/// </summary>
	private int foamTimer = -1;
	/// <summary>
	/// Captured in Start so the tag can be restored after InFoam sets it to "Untagged".
	/// </summary>
	private string defaultTag = "Untagged";
	
	//----------------------------------------------
	private bool pinching;
	/// <summary>
	/// Squared pixel distance between the two touches when the pinch began; pinchNowDistSq holds
	/// the latest value.
	/// </summary>
	private float pinchStartDistSq;
	private float pinchNowDistSq;
	private float pinchStartTime;
	/// <summary>
	/// A pinch counts only if all fingers lift within this many seconds of the start.
	/// </summary>
	private float pinchGestureMaxTime = 0.75f;
	/// <summary>
	/// Touch hold toward payback; it starts only when a new touch lands near the hero on screen.
	/// </summary>
	private bool holding;
	/// <summary>
	/// Seconds a hold must last before payback fires; shared by the touch and keyboard paths.
	/// </summary>
	private float holdTime = 1.0f;
	private float holdStartTime;
	/// <summary>
	/// The keyboard version of the payback hold, with its own start time.
	/// </summary>
	private bool holding_B;
	private float holdStartTime_B;
	private Vector2 holdStartPos;
	/// <summary>
	/// Pixel window around the hero's screen position where a touch may start a hold; set in Start
	/// to a fifth of the screen height, e.g. 216 on a 1080 px screen.
	/// </summary>
	private float holdStartDist;
	/// <summary>
	/// A hold is cancelled when the finger drifts more than this on either axis; a tenth of the
	/// screen height, e.g. 108 on a 1080 px screen.
	/// </summary>
	private float holdCancelDist;
	/// <summary>
	/// Every spawned head cell, in spawn order: white, black, red, green, blue, then any cells
	/// added by ActivateAbility.
	/// </summary>
	[DoNotSerialize][HideInInspector] public Transform[] allCells;

	//----------------------------------------------
	public AIMode aiMode = AIMode.none;
	/// <summary>
	/// Seconds until the AI picks a new sub-behaviour and speed.
	/// </summary>
	private float ai_timer;
	/// <summary>
	/// Random index that picks a movement pattern inside the inner radius; each routine reduces it
	/// modulo its own variant count.
	/// </summary>
	private int ai_subBehavior;
	private float ai_speedKoef = .5f;
	/// <summary>
	/// Inner and outer AI distances; Start squares them once, so changes made after Start do not
	/// reach the squared copies.
	/// </summary>
	[DoNotSerialize] public float AI_innerRadius = 10.0f;
	[DoNotSerialize] public float AI_outerRadius = 25.0f;
	/// <summary>
	/// Squared copies of the AI radii, compared against sqrMagnitude values.
	/// </summary>
	private float AI_innerRadiusSq;
	private float AI_outerRadiusSq;
	/// <summary>
	/// Static and shared: the first Start that finds it null fills it, and every AI routine and
	/// HealAI targets it.
	/// </summary>
	[System.NonSerialized]
	public static Transform playerHero;
	/// <summary>
	/// Health of the player hero, read by HealAI to decide whether healing is needed.
	/// </summary>
	[System.NonSerialized]
	public static HealthController playerHeroHealthController;
	
	//----------------------------------------------
	private float startVolume = 1.0f;
	
	//----------------------------------------------
	[System.NonSerialized] private static int updateFreq = 10;
	/// <summary>
	/// Slot counter advanced by UpdateActUpdateFrame, cycling from 0 to updateFreq - 1.
	/// </summary>
	[System.NonSerialized] private static int actUpdateFrame;
	/// <summary>
	/// This instance's slot: with lastUpdateId starting at 0, the first hero to wake gets 1, the
	/// ninth gets 9 and the tenth gets 0.
	/// </summary>
	private int updateId;
	[System.NonSerialized] private static int lastUpdateId;
	/// <summary>
	/// Static fling state, shared by all instances, though only the player path writes it.
	/// </summary>
	[DoNotSerialize][System.NonSerialized] public static Vector3 lastDoubleclickWorldPos = Vector3.zero;
	[DoNotSerialize][System.NonSerialized] public static float lastDoubleclickTime = -10;
	/// <summary>
	/// Time of the last accepted fling; -10 means none yet.
	/// </summary>
	[System.NonSerialized] public static float lastFlingTime = -10;
	/// <summary>
	/// Time the current press began; a negative value means no press is being tracked.
	/// </summary>
	[System.NonSerialized] public static float lastFlingStartTime = -10;
	[System.NonSerialized] public static Vector2 flingStartTouchPosition = Vector2.zero;
	[System.NonSerialized] public static Vector2 flingLastTouchPos = Vector2.zero;
	/// <summary>
	/// The last fling's direction, scaled to a length of 6.
	/// </summary>
	[System.NonSerialized] public static Vector2 relativeFlingPosition_World = Vector2.zero;
	/// <summary>
	/// Full turn in radians, used to fold Atan2 output into the range 0 to 2π.
	/// </summary>
	[System.NonSerialized] public static float PI2 = 2 * Mathf.PI;
	[DoNotSerialize][HideInInspector] public Transform myTransform;
	private AudioSource myAudio;
	

	//------------------------------------------
	[DoNotSerialize] public Transform nearestEnemy;
	/// <summary>
	/// Counts down once per physics step while nearestEnemy is set; at 0 the enemy is cleared.
	/// </summary>
	[DoNotSerialize] public int biteTime;
	/// <summary>
	/// Player only: five past positions, newest first, each at least 12 units from the one recorded
	/// before it; FollowAI routines use them to place stragglers.
	/// </summary>
	[HideInInspector][DoNotSerialize] public Vector3[] movementHistory;
	/// <summary>
	/// Fixed in Awake from the tag; later tag changes do not update it.
	/// </summary>
	private bool isEvil = false;
	/// <summary>
	/// When set, FixedUpdate steers into the tunnel and skips input, AI and the influence update.
	/// </summary>
	[DoNotSerialize] public bool enteringTunnel = false;
	[HideInInspector][DoNotSerialize] public int numTouches;
	/// <summary>
	/// Upper bound on the number of touches converted in the cheat path, matching the size of
	/// touchesWorldPos.
	/// </summary>
	private int numTouchesMax = 4;
	[HideInInspector][DoNotSerialize] public Vector3[] touchesWorldPos = new Vector3[4];
	[DoNotSerialize] public AudioClip[] flingSounds;

	//----------------------------------------------
	private string lastLGKey = string.Empty;
	/// <summary>
	/// Seconds left to show that label; LGKeyPressed sets it to 3.
	/// </summary>
	private float LGKeyTime = 0;



	//--------------------------------------------
	[DoNotSerialize]
	private HealOnContact myHealOnContact;

	/// <summary>
	/// HealAI phase timer; at 0 or below, a new phase of 4 to 8 seconds begins.
	/// </summary>
	[DoNotSerialize]
	private float ai_heal_helper = -1;

	//////////////////////////////////////////////////
	// public
	//////////////////////////////////////////////////
	//----------------------------------------------
	public virtual void Awake () {
		// Any tag other than "Hero" or "AllyHero" marks the hero as evil, including "Untagged".
		isEvil = (tag != "Hero" && tag != "AllyHero");
		myTransform = transform;
		// Assumes an AudioSource is attached; startVolume is read from it right away.
		myAudio = audio;
		startVolume = myAudio.volume;
		
		// Slot assigned in wake-up order; lastUpdateId itself keeps growing and is reduced modulo
		// updateFreq only here.
		updateId = (lastUpdateId + 1) % updateFreq;
		++lastUpdateId;
	}

	//--------------------------------------------
	public virtual void Start () {
		// Squared once here, so the AI routines compare against sqrMagnitude without square roots.
		AI_innerRadiusSq = AI_innerRadius * AI_innerRadius;
		AI_outerRadiusSq = AI_outerRadius * AI_outerRadius;
		
		// Only the player has a history; Update reads it only when player is set.
		if(player)
			movementHistory = new Vector3[5];
		
		// One bit per layer, combined so a raycast hits either Terrain or Rocks.
		terrainLayerMask = (1 << LayerMask.NameToLayer("Terrain"))
			| (1 << LayerMask.NameToLayer("Rocks"));
		
		// Find searches the hero's direct children for "Influence".
		influence = myTransform.Find("Influence");
		heroMovement = GetComponent(typeof(HeroMovement)) as HeroMovement;
		heroMovement.isCaptain = captain;
		scriptedMovement = GetComponent(typeof(ScriptedMovementController)) as ScriptedMovementController;
		// Remembers the tag from the scene so Update can restore it after foam.
		defaultTag = tag;
		
		// Only the first Start that runs while the static is empty does the search; the loop does
		// not stop at a match, so if several heroes have player set, the last one found wins.
		if(playerHero == null) {
			HeroController heroController;
			GameObject[] foundHeroes = GameObject.FindGameObjectsWithTag("Hero");
			for(int i = 0, iend = foundHeroes.Length; i != iend; ++i) {
				heroController = foundHeroes[i].GetComponent(typeof(HeroController)) as HeroController;
				if(heroController != null && heroController.player) {
					playerHero = foundHeroes[i].transform;
					playerHeroHealthController = playerHero.GetComponent(typeof(HealthController)) as
						HealthController;
					
					//timecheat
					if(MainMenu.NorteZoCheatsEnabled) {
						playerHeroHealthController.minHealth = 1;
						heroController.knockback.delay = 1;
						heroController.callback.delay = 1;
						heroController.payback.delay = 1;
					}
				}
			}
		}
		
		// Starting delays are random so heroes do not all play their clips together; empty arrays
		// become null so a single null check in Update is enough.
		idleSoundTimer = Random.Range(idleSoundDelay.x, idleSoundDelay.y);
		if(idleSounds == null || idleSounds.Length == 0)
			idleSounds = null;
		fightSoundTimer = Random.Range(fightSoundDelay.x, fightSoundDelay.y);
		if(fightSounds == null || fightSounds.Length == 0)
			fightSounds = null;
		
		// Registers again in OnEnable and after foam; the evil flag decides which GlobalUpdater
		// list the hero joins.
		GlobalUpdater.RegisterHero(myTransform, this, this.IsEvil());
		// Screen-height based, so the hold windows scale with resolution; they are fixed at Start
		// and do not follow later resolution changes.
		holdStartDist = Screen.height / 5.0f;
		holdCancelDist = Screen.height / 10.0f;
		
		// Recomputed here so an edited minHeroInfluenceRadius takes effect.
		minHeroInfluenceRadiusSq = minHeroInfluenceRadius * minHeroInfluenceRadius;
		
		// Runs last because it needs myTransform, player and the cells settings already in place.
		GenerateHeroCells();
	}

	//--------------------------------------------
	public virtual void OnEnable () {
		// On the first enable this runs before Start, while allCells is still null, so only the
		// registration happens; later it reactivates the cells that OnDisable turned off.
		GlobalUpdater.RegisterHero(myTransform, this, this.IsEvil());
		if(allCells != null)
		{
			Transform cell;
			int i = 0;
			for(int iend = allCells.Length; i != iend; ++i)
			{
				cell = allCells[i];
				cell.gameObject.active = true;
			}
		}
	}

	//--------------------------------------------
	public virtual void OnDeserialized () {
		// Runs after loading saved state: refind the influence child and set the radius straight
		// from health, with no grow animation.
		influence = myTransform.Find("Influence");
		UpdateInfluenceRadius_Silent();
		
		// For a non-evil player, antifollowers within 10 units (100 squared) are destroyed.
		if(player && !this.IsEvil()) {
			//propagate eternal directions
			foreach(Transform antifollower_ in GlobalUpdater.activeAntifollowers) {
				if((antifollower_.position - myTransform.position
					).sqrMagnitude > 100) {
					continue;
				}
				Destroy(antifollower_.gameObject);
			}
			FollowerController followerController;
			// Followers within 12 units and with no Terrain or Rocks between them and the hero get
			// adrenaline 2 and take this hero as theirs.
			foreach(Transform follower_ in GlobalUpdater.activeFollowers) {
				if((follower_.position - myTransform.position
					).sqrMagnitude > 12 * 12 || Physics.Raycast(
						transform.position, follower_.position - transform.position,
						Vector3.Distance(follower_.position, transform.position), terrainLayerMask)) {
					continue;
				}
				followerController = follower_.GetComponent(
					typeof(FollowerController)) as FollowerController;
				if(followerController != null) {
					(followerController.GetComponent(
						typeof(FollowerMovement)) as FollowerMovement
					).SetAdrenaline(2);
					followerController.SetMyHero(this);
				}
			}
		}
	}

	//-----------------------------------------------
	public virtual void GenerateHeroCells() {
		// One container object collects all cells; it is left unparented, so the cells stay in
		// world space and do not follow the hero's transform.
		Transform heroCells = new GameObject("HeroCells").transform;
		// Array sized to the total of all five colour lists; the fill order below must match the
		// tail offsets used in the linking loop.
		allCells = new Transform[cells.whiteCells.Length + cells.blackCells.Length +
			cells.redCells.Length + cells.greenCells.Length + cells.blueCells.Length];
		
		int index = 0;
		//spawn white cells
		for(var i = 0; i < cells.whiteCells.Length; i ++) {
			// Depth is -0.55 - z / 50; for example z = 10 gives -0.75, placing cells in front of
			// the hero on the z axis.
			allCells[index] = (Instantiate(cells.whiteCellPrefab, myTransform.position +
				new Vector3(0, 0, -0.55f -cells.whiteCells[i].z / 50), Quaternion.identity)
				as GameObject).transform;
			// y above 0 means a custom scale range; in every case the range is then multiplied by
			// the hero's x scale, so a hero at scale 0.5 halves it.
			if(cells.whiteCells[i].y > 0) {
				(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell
				).SetScaleRange(new Vector2(cells.whiteCells[i].x, cells.whiteCells[i].y));
			}
			(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).scaleRange =
				(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).scaleRange
				* myTransform.localScale.x;
				
			++index;
		}
		
		//spawn black cells
		for(var i = 0; i < cells.blackCells.Length; i ++) {
			allCells[index] = (Instantiate(cells.blackCellPrefab, myTransform.position +
				new Vector3(0, 0, -0.55f -cells.blackCells[i].z / 50), Quaternion.identity)
				as GameObject).transform;
			if(cells.blackCells[i].y > 0) {
				(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell
				).SetScaleRange(new Vector2(cells.blackCells[i].x, cells.blackCells[i].y));
			}
			(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).scaleRange =
				(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).scaleRange
				* myTransform.localScale.x;
		
			++index;
		}
		
		//spawn red cells
		for(var i = 0; i < cells.redCells.Length; i ++) {
			allCells[index] = (Instantiate(cells.redCellPrefab, myTransform.position +
				new Vector3(0, 0, -0.55f -cells.redCells[i].z / 50), Quaternion.identity)
				as GameObject).transform;
			if(cells.redCells[i].y > 0) {
				(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell
				).SetScaleRange(new Vector2(cells.redCells[i].x, cells.redCells[i].y));
			}
			(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).scaleRange =
				(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).scaleRange
				* myTransform.localScale.x;
			
			// Each red cell overwrites this, so the last red cell is the one payback hides and
			// restores.
			if(player)
				paybackHeadCell = allCells[index];
			
			++index;
		}
		
		//spawn green cells
		for(var i = 0; i < cells.greenCells.Length; i ++) {
			allCells[index] = (Instantiate(cells.greenCellPrefab, myTransform.position +
				new Vector3(0, 0, -0.55f -cells.greenCells[i].z / 50), Quaternion.identity)
				as GameObject).transform;
			if(cells.greenCells[i].y > 0) {
				(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell
				).SetScaleRange(new Vector2(cells.greenCells[i].x, cells.greenCells[i].y));
			}
			(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).scaleRange =
				(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).scaleRange
				* myTransform.localScale.x;

			// The last green cell is the knockback indicator.
			if(player)
				knockbackHeadCell = allCells[index];
			
			++index;
		}
		
		//spawn blue cells
		for(var i = 0; i < cells.blueCells.Length; i ++) {
			allCells[index] = (Instantiate(cells.blueCellPrefab, myTransform.position +
				new Vector3(0, 0, -0.55f -cells.blueCells[i].z / 50), Quaternion.identity)
				as GameObject).transform;
			if(cells.blueCells[i].y > 0) {
				(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell
				).SetScaleRange(new Vector2(cells.blueCells[i].x, cells.blueCells[i].y));
			}
			(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).scaleRange =
				(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).scaleRange
				* myTransform.localScale.x;
			
			// The last blue cell is the callback indicator.
			if(player)
				callbackHeadCell = allCells[index];
			
			++index;
		}
		
		//let them know about each other
		for(int i = 0, iend = allCells.Length; i != iend; ++i) {
			//sets them the hero
			allCells[i].parent = heroCells;
			(allCells[i].GetComponent(
				typeof(HeroHeadCell)) as HeroHeadCell).SetHero(myTransform);
			
			// The last red + green + blue entries are the ability cells; for the player each gets
			// two repel neighbours, while every other cell gets only the next one, wrapping at the
			// end.
			var abilityCellsLength = cells.redCells.Length + cells.greenCells.Length +
				cells.blueCells.Length;
			if (player && (i >= allCells.Length - abilityCellsLength)) {
				// j is the position within the ability tail. Example with 3 white cells and one
				// each of red, green and blue (6 cells): i = 3 (j = 0) links to 4 and 5; i = 4 (j
				// = 1) links to 3 and 5; i = 5 (j = 2) links to 4 and 3.
				var j = i - (allCells.Length - abilityCellsLength);
				if(j == 0) {
					//special case for abilities
					(allCells[i].GetComponent(
						typeof(HeroHeadCell)) as HeroHeadCell).SetRepelNeighbours(
						allCells[(i + 1) % allCells.Length],
						allCells[(i + 2) % allCells.Length]);
				}
				else if(j == 1) {
					//special case for abilities
					(allCells[i].GetComponent(
						typeof(HeroHeadCell)) as HeroHeadCell).SetRepelNeighbours(
						allCells[(i + allCells.Length - 1) % allCells.Length],
						allCells[(i + 1) % allCells.Length]);
				}
				else {
					//special case for abilities
					(allCells[i].GetComponent(
						typeof(HeroHeadCell)) as HeroHeadCell).SetRepelNeighbours(
						allCells[(i + allCells.Length - 1) % allCells.Length],
						allCells[(i + allCells.Length - 2) % allCells.Length]);
				}
			}
			else {
				//sets them each other
				(allCells[i].GetComponent(
					typeof(HeroHeadCell)) as HeroHeadCell).SetRepelNeighbours(
					allCells[(i + 1) % allCells.Length]);
			}
		}
		
		// Setting lastTimePerformed to -delay makes lastTimePerformed + delay equal 0, so every
		// blast passes its cooldown check once Time.time is above 0.
		knockback.lastTimePerformed = -knockback.delay;
		callback.lastTimePerformed = -callback.delay;
		payback.lastTimePerformed = -payback.delay;
	}
	
	//-----------------------------------------------
	public virtual void ActivateAbility(AbilityToActivate ata, float cellZ) {
		// A call for an ability that is already enabled does nothing, so the cell count grows by
		// one only for a new ability.
		if (ata == AbilityToActivate.knockback && knockback.enabled) {
			return;
		}
		else if (ata == AbilityToActivate.callback && callback.enabled) {
			return;
		}
		else if (ata == AbilityToActivate.payback && payback.enabled) {
			return;
		}		
		
		//reallocate the array and copy elements
		var currentAllCellsArray = allCells;
		// Grows allCells by one, copying the existing entries so the new cell can go at the end.
		allCells = new Transform[currentAllCellsArray.Length + 1];
		for (var i = 0; i < currentAllCellsArray.Length; i++) {
			allCells[i] = currentAllCellsArray[i];
		}
		
		//spawn new cell
		var index = allCells.Length - 1;
		if (ata == AbilityToActivate.knockback) {
			// Same depth formula as GenerateHeroCells; the scale range is multiplied by the hero's
			// scale but no custom range is applied, and the cell is not put in the HeroCells
			// container.
			allCells[index] = (Instantiate(cells.greenCellPrefab, myTransform.position +
				new Vector3(0, 0, -0.55f -cellZ / 50), Quaternion.identity)
				as GameObject).transform;
			(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell
			).scaleRange = (allCells[index].GetComponent(typeof(HeroHeadCell))
				as HeroHeadCell).scaleRange * myTransform.localScale.x;
			// The new cell becomes the knockback indicator, and the restore effect is spawned at
			// its position.
			if(player)
				knockbackHeadCell = allCells[index];
			
			knockback.enabled = true;
			// Resetting the cooldown makes the new ability usable at once.
			knockback.lastTimePerformed = -knockback.delay;
			(Instantiate(knockback.restoredVisual,
				knockbackHeadCell.position, Quaternion.identity)
				as GameObject
			).transform.parent = myTransform;
			if(knockback.restoredSound != null) {
				// Each restore sound resets the volume first, since FadeSound may have lowered it.
				myAudio.volume = startVolume;
				myAudio.clip = knockback.restoredSound;
				myAudio.Play();
			}
		}
		else if (ata == AbilityToActivate.callback) {
			// Callback uses a blue cell, matching GenerateHeroCells.
			allCells[index] = (Instantiate(cells.blueCellPrefab, myTransform.position +
				new Vector3(0, 0, -0.55f -cellZ / 50), Quaternion.identity)
				as GameObject).transform;
			(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell
			).scaleRange = (allCells[index].GetComponent(typeof(HeroHeadCell))
				as HeroHeadCell).scaleRange * myTransform.localScale.x;
			if(player)
				callbackHeadCell = allCells[index];
			
			callback.enabled = true;
			callback.lastTimePerformed = -callback.delay;
			(Instantiate(callback.restoredVisual,
				callbackHeadCell.position, Quaternion.identity)
				as GameObject
			).transform.parent = myTransform;
			if(callback.restoredSound != null) {
				myAudio.volume = startVolume;
				myAudio.clip = callback.restoredSound;
				myAudio.Play();
			}
		}
		else if (ata == AbilityToActivate.payback) {
			// Payback uses a red cell.
			allCells[index] = (Instantiate(cells.redCellPrefab, myTransform.position +
				new Vector3(0, 0, -0.55f -cellZ / 50), Quaternion.identity)
				as GameObject).transform;
			(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell
			).scaleRange = (allCells[index].GetComponent(typeof(HeroHeadCell))
				as HeroHeadCell).scaleRange * myTransform.localScale.x;
			if(player)
				paybackHeadCell = allCells[index];
			
			payback.enabled = true;
			payback.lastTimePerformed = -payback.delay;
			(Instantiate(payback.restoredVisual,
				paybackHeadCell.position, Quaternion.identity)
				as GameObject
			).transform.parent = myTransform;
			if(payback.restoredSound != null) {
				myAudio.volume = startVolume;
				myAudio.clip = payback.restoredSound;
				myAudio.Play();
			}
		}
		
		(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).SetHero(myTransform);
		(allCells[index].GetComponent(typeof(HeroHeadCell)) as HeroHeadCell).SetRepelNeighbours
			(allCells[(index + 1) % allCells.Length], allCells[(index + 2) % allCells.Length]);
	}
	
	//-----------------------------------------------
	public virtual void LGKeyPressed(string key) {
		// Shows the key name on screen for 3 seconds through OnGUI.
		lastLGKey = key;
		LGKeyTime = 3;
	}
	
	//-----------------------------------------------
	public virtual void OnGUI() {
		// Draws nothing once the timer runs out; each OnGUI call takes deltaTime off it.
		if(LGKeyTime <= 0)
			return;
		LGKeyTime -= Time.deltaTime;
		
		GUI.color = Color.white;
		GUI.Label(new Rect(100, 40, 500, 30), "Last: " + lastLGKey);
	}

	//-----------------------------------------------
	public virtual void Update () {
		//record in movement history
		//record movement
		var i = 0;
		// A new position is recorded only after moving at least 12 units (144 = 12 squared) from
		// the newest entry; older entries shift down one place and the oldest is dropped. The
		// history starts as zero vectors.
		if(player && (myTransform.position - movementHistory[0]).sqrMagnitude >= 144) {
			for(i = movementHistory.Length - 1; i > 0; i--) {
				movementHistory[i] = movementHistory[i - 1];
			}
			movementHistory[0] = myTransform.position;
		}
		
		//player sound tools
		AudioClip tempClip = null;
		// Fight and idle clips are exclusive: during a fight only fight clips play, and neither
		// timer runs while a clip is already playing.
		if(GlobalUpdater.FightIsOn()) {
			if(fightSounds != null && fightSounds.Length > 0 && !myAudio.isPlaying) {
				fightSoundTimer -= Time.deltaTime;
				if(fightSoundTimer <= 0) {
					fightSoundTimer = Random.Range(fightSoundDelay.x, fightSoundDelay.y);
					// Integer Random.Range excludes its upper bound, so every index from 0 to
					// Length - 1 can be picked.
					tempClip = fightSounds[Random.Range(0, fightSounds.Length)];
					if(tempClip != null) {
						myAudio.volume = startVolume;
						myAudio.clip = tempClip;
						myAudio.Play();
					}
				}
			}
		}
		else if(idleSounds != null && idleSounds.Length > 0 && !audio.isPlaying) {
			idleSoundTimer -= Time.deltaTime;
			if(idleSoundTimer <= 0) {
				idleSoundTimer = Random.Range(idleSoundDelay.x, idleSoundDelay.y);
				tempClip = idleSounds[Random.Range(0, idleSounds.Length)];
				if(tempClip != null) {
					myAudio.volume = startVolume;
					myAudio.clip = tempClip;
					myAudio.Play();
				}
			}
		}
		
		//fluff
		if(foamTimer > 0) {
			foamTimer--;
			
			// fluff for semi-spawn foam
			if(foamTimer <= 0) {
				// The tag goes back before registering, so any reader of the tag sees the original
				// value again.
				tag = defaultTag;
				GlobalUpdater.RegisterHero(transform, this, this.IsEvil());
				foamTimer = -1;
			}
		}
		
		if(player && GlobalUpdater.PlayerControlsEnabled()) {
			// Callback and knockback fire on every frame a key is held; the coroutines return at
			// once during cooldown, so holding a key is the same as pressing it when ready. The
			// key C is not logged, unlike the other keys.
			if(Input.GetKey(KeyCode.C) || Input.GetKey(KeyCode.DownArrow) ||
				Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.PageDown)) {
				if(Input.GetKey(KeyCode.DownArrow))
					LGKeyPressed("CB - DownArrow");
				else if(Input.GetKey(KeyCode.LeftArrow))
					LGKeyPressed("CB - LeftArrow");
				else if(Input.GetKey(KeyCode.PageDown))
					LGKeyPressed("CB - PageDown");
				
				CallbackBlast();
			}
			if(Input.GetKey(KeyCode.V) || Input.GetKey(KeyCode.UpArrow) ||
				Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.PageUp)) {
				if(Input.GetKey(KeyCode.UpArrow))
					LGKeyPressed("KB - UpArrow");
				else if(Input.GetKey(KeyCode.RightArrow))
					LGKeyPressed("KB - RightArrow");
				else if(Input.GetKey(KeyCode.PageUp))
					LGKeyPressed("KB - PageUp");
				
				KnockbackBlast();
			}
			// Keyboard payback hold. Example: pressed at t = 5 with the cooldown ready, the hold
			// starts and holdStartTime_B = 5; until t = 6 the outer test fails; from t = 6 the
			// held flag triggers PaybackBlast. Releasing before t = 6 cancels the hold.
			if(Input.GetKey(KeyCode.B) || Input.GetKey(KeyCode.Return) ||
				Input.GetKey(KeyCode.KeypadEnter) || Input.GetKey(KeyCode.Clear) ||
				Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.Pause)) {
				// holdStartTime_B starts at 0, so the first press after the first second of play
				// passes this test and starts a hold.
				if (holdStartTime_B + holdTime <= Time.time) {
					if(Input.GetKey(KeyCode.Return))
						LGKeyPressed("PB - Return");
					else if(Input.GetKey(KeyCode.KeypadEnter))
						LGKeyPressed("PB - KeypadEnter");
					else if(Input.GetKey(KeyCode.Clear))
						LGKeyPressed("PB - Clear");
					else if(Input.GetKey(KeyCode.Space))
						LGKeyPressed("PB - Space");
					else if(Input.GetKey(KeyCode.Pause))
						LGKeyPressed("PB - Pause");
					
					if (holding_B) {
						PaybackBlast();
						holding_B = false;
						if(audio.isPlaying)
							(GetComponent(typeof(FadeSound)) as FadeSound).FadeOut();
					}
					else if (payback.lastTimePerformed + payback.delay < Time.time &&
						payback.prefab != null) {
						if (payback.enabled || MainMenu.NorteZoCheatsEnabled) {
							holding_B = true;
							holdStartTime_B = Time.time;
							if(!myAudio.isPlaying) {
								myAudio.volume = startVolume;
								myAudio.clip = paybackChannelingSound;
								myAudio.Play();
							}
						}
					}
				}
			}
			else {
				// Letting go of every payback key ends the hold and fades the channeling sound.
				if (holding_B) {
					holding_B = false;
					if(myAudio.isPlaying)
						(GetComponent(typeof(FadeSound)) as FadeSound).FadeOut();
				}
			}
		}
	}

	//-----------------------------------------------
	public virtual void FixedUpdate () {
		//reset target if needed
		if(nearestEnemy != null) {
			// If biteTime is already 0 when nearestEnemy is set, the enemy is cleared on the next
			// step.
			if(biteTime > 0)
				--biteTime;
			if(biteTime == 0)
				nearestEnemy = null;
		}
		
		// fluff if going into tunnel
		if(enteringTunnel || (player && GlobalUpdater.enteringTunnel_nextLevel)) {
			if(GlobalUpdater.enteringTunnel_transform != null) {
				heroMovement.SetTargetPos(GlobalUpdater.enteringTunnel_transform.position);
				heroMovement.SetSpeedKoef(.75f);
				myTransform.localScale = Vector3.Lerp(myTransform.localScale, Vector3.zero, .01f);
				return;
			}
		}
		
		//player or ai
		if(player && GlobalUpdater.PlayerControlsEnabled())
		{
			//timecheat
			if(MainMenu.NorteZoCheatsEnabled) {
				// Cheat-only touch mapping: at most 4 touches converted to world space and
				// flattened to z = 0.
				numTouches = Mathf.Min(Input.touchCount, numTouchesMax);
				for(var i = 0; i < numTouches; ++i) {
					touchesWorldPos[i] = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
					touchesWorldPos[i].z = 0;
				}
			}
			
			//fluff - fling on level 4
			if(Application.loadedLevel != 3 || Application.levelCount < 7) {
				Vector2 touchPos = Vector2.zero;
				if(Input.GetMouseButton(0)) {
					touchPos = Input.mousePosition;
				}
				else if(Input.touchCount == 1) {
					touchPos = Input.mousePosition;
				}
				// A zero position means nothing is pressed this step, so the press that was being
				// tracked is checked as a possible fling.
				if(touchPos == Vector2.zero) {
					// A fling is a release within 0.5 s of the press and a drag of at least a
					// quarter of the screen height, compared squared: on an 800 px screen, 800 *
					// 800 / 16 = 40000 = 200 squared.
					if(Time.time - lastFlingStartTime < 0.5f &&
						(flingLastTouchPos - flingStartTouchPosition).sqrMagnitude >=
						Screen.height * Screen.height / 16) {
						lastFlingTime = Time.time;
						
						// Only the direction of the drag is kept, scaled to length 6.
						relativeFlingPosition_World = 6.0f * (flingLastTouchPos - flingStartTouchPosition).normalized;
						
						if(flingSounds.Length > 0) {
							AudioClip sound = flingSounds[Random.Range(0, flingSounds.Length)];
							if(sound != null) {
								myAudio.volume = startVolume;
								myAudio.clip = sound;
								myAudio.Play();
							}
						}
					}
					
					// Resetting to -10 lets the next press start a new fling.
					lastFlingStartTime = -10;
					flingStartTouchPosition = Vector2.zero;
				}
				else {
					// A negative start time means this is the first step of a new press.
					if(lastFlingStartTime < 0) {
						lastFlingStartTime = Time.time;
						flingStartTouchPosition = touchPos;
					}
					
					flingLastTouchPos = touchPos;
				}
			}
			if(Input.touchCount <= 1) {
				// Movement pauses while a touch hold is charging payback, so the hero stays put
				// under the finger.
				if(!holding)
					PlayerMovement();
				
				//pinch abilities
				if(Input.touchCount == 0 && pinching) {
					if(pinchStartTime + pinchGestureMaxTime >= Time.time
						&& GlobalUpdater.PlayerControlsEnabled()) {
						if(pinchNowDistSq > pinchStartDistSq * 2.25f) {
							Debug.Log("pinch out");
							
							KnockbackBlast();
						}
						else if(pinchNowDistSq < pinchStartDistSq * .4489f) {
							Debug.Log("pinch in");
							
							CallbackBlast();
						}
					}
					
					// Cleared whether or not a gesture fired, so the next two-finger touch starts
					// a new pinch.
					pinching = false;
				}
				
				//hold
				var touchPosX = 0.0f;
				var touchPosY = 0.0f;
				if(Input.touchCount == 1) {
					if(!holding && Input.GetTouch(0).phase == TouchPhase.Began) {
						// Viewport coordinates run from 0 to 1, so multiplying by the screen size
						// gives pixels, comparable with the touch position.
						var heroScreenPosition = Camera.main.WorldToViewportPoint(myTransform.position);
						heroScreenPosition.x = heroScreenPosition.x * Screen.width;
						heroScreenPosition.y = heroScreenPosition.y * Screen.height;
						touchPosX = Input.GetTouch(0).position.x;
						touchPosY = Input.GetTouch(0).position.y;
						
						// A hold starts only on the touch's first frame, with payback ready and
						// the touch within holdStartDist of the hero on both axes.
						if(payback.lastTimePerformed + payback.delay < Time.time &&
							payback.prefab != null) {
							if((payback.enabled || MainMenu.NorteZoCheatsEnabled) && 
								 Mathf.Abs(heroScreenPosition.x - touchPosX) <= holdStartDist &&
								 Mathf.Abs(heroScreenPosition.y - touchPosY) <= holdStartDist) {
								holding = true;
								holdStartTime = Time.time;
								holdStartPos = new Vector2(touchPosX, touchPosY);
								
								if(!myAudio.isPlaying) {
									myAudio.volume = startVolume;
									myAudio.clip = paybackChannelingSound;
									myAudio.Play();
								}
							}
						}
					}
					// While holding, the blast fires once holdTime has passed; moving more than
					// holdCancelDist from the start point on either axis cancels the hold instead.
					if(holding) {
						touchPosX = Input.GetTouch(0).position.x;
						touchPosY = Input.GetTouch(0).position.y;
						if(holdStartTime + holdTime <= Time.time
							&& GlobalUpdater.PlayerControlsEnabled()) {
							PaybackBlast();
							if(holding) {
								holding = false;
								if(myAudio.isPlaying)
									(GetComponent(typeof(FadeSound)) as FadeSound).FadeOut();
							}
						}
						if(Mathf.Abs(holdStartPos.x - touchPosX) > holdCancelDist ||
							Mathf.Abs(holdStartPos.y - touchPosY) > holdCancelDist) {
							if(holding) {
								holding = false;
								if(myAudio.isPlaying)
									(GetComponent(typeof(FadeSound)) as FadeSound).FadeOut();
							}
						}
					}
				}
				else if(holding) {
					holding = false;
					if(myAudio.isPlaying)
						(GetComponent(typeof(FadeSound)) as FadeSound).FadeOut();
				}
			}
			else if(Input.touchCount >= 2) {
				lastFlingStartTime = -10;
				
				Pinch();
				
				if(holding) {
					holding = false;
					if(myAudio.isPlaying)
						(GetComponent(typeof(FadeSound)) as FadeSound).FadeOut();
				}
			}
		}
		else {
			//choose AI
			switch(aiMode) {
			case AIMode.none:
				ScriptedMovement();
				break;
			case AIMode.hostile:
				HostileAI();
				break;
			case AIMode.follow:
				FollowAI();
				break;
			case AIMode.heal:
				HealAI();
				break;
			case AIMode.followAndHeal:
				if(!HealAI()) {
					FollowAI();
				}
				break;
			case AIMode.hostileAndHeal:
				if(!HealAI()) {
					HostileAI();
				}
				break;
			case AIMode.agressiveFollow:
				AgressiveFollowAI();
				break;
			default:
				break;
			}
		}
		
		//update influence;
		UpdateInfluence();
	}
	
	//--------------------------------------------
	// smarter AI for those who wish to murder u
	public virtual void HostileAI() {
		// An evil hero targets the player hero, or, when there is none, the first registered hero
		// within the outer radius; any other hero targets the first antihero within the outer
		// radius.
		Transform target = null;
		if(IsEvil()) {
			//find player hero
			if(playerHero != null) {
				target = playerHero;
			}
			else {
				//suboptimal search for nearest heroes
				foreach(Transform hero in GlobalUpdater.heroes) {
					if((hero.position - myTransform.position).sqrMagnitude <=
						AI_outerRadiusSq) {
						target = hero;
						break;
					}
				}
			}
		}
		else {
			foreach(Transform antihero in GlobalUpdater.antiheroes) {
				if((antihero.position - myTransform.position).sqrMagnitude <=
					AI_outerRadiusSq) {
					target = antihero;
					break;
				}
			}
		}
		// With nothing to attack, the hero does not move under this routine, not even along its
		// waypoints.
		if(target == null) return;
		//randomize movement
		const int numVariants = 6;
		// Every 0.5 to 1.5 s a new pattern (an integer from 0 to 5) and a speed factor from 1.5 to
		// 2 are drawn.
		ai_timer -= Time.deltaTime;
		if(ai_timer <= 0) {
			ai_timer = Random.Range(0.5f, 1.5f);
			ai_subBehavior = Random.Range(0, numVariants);
			ai_speedKoef = Random.Range(1.5f, 2.0f);
		}
		var distSq = (target.position - myTransform.position).sqrMagnitude;
		// Beyond the outer radius the hero follows its waypoints; between the radii it chases only
		// when it has no waypoints; inside the inner radius the drawn pattern decides.
		if(distSq >= AI_outerRadiusSq) {
			ScriptedMovement();
		}
		else if(distSq >= AI_innerRadiusSq) {
			var success = ScriptedMovement();
			if(!success) {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
		}
		else {
			//fluff
			Vector2 targetPos = Vector2.zero;
			var subBehaviorId = ai_subBehavior % numVariants;
			if(subBehaviorId == 0) {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
			else if(subBehaviorId == 1) {
				// Pattern 1 sets nothing, so HeroMovement keeps its last target and speed.
				return;
			}
			else if(subBehaviorId == 2) {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
			else if(subBehaviorId == 3) {
				// Pattern 3 backs off only when closer than about 2.45 units (distSq < 6), heading
				// for the point mirrored through the hero: 2 * own position - target.
				if(distSq < 6) {
					heroMovement.SetTargetPos(myTransform.position * 2 - target.position);
					heroMovement.SetSpeedKoef(ai_speedKoef);
				}
			}
			else if(subBehaviorId == 4) {
				// Both components are overwritten: the result is the offset to the target turned
				// 90° counterclockwise, so the hero circles. Example: target 3 units to the right
				// gives an offset of (0, 3); pattern 5 gives (0, -3).
				targetPos = myTransform.position;
				targetPos.x = myTransform.position.y - target.position.y;
				targetPos.y = target.position.x - myTransform.position.x;
				heroMovement.SetTargetPos(myTransform.position + (Vector3)targetPos);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
			else if(subBehaviorId == 5) {
				targetPos = myTransform.position;
				targetPos.x = target.position.y - myTransform.position.y;
				targetPos.y = myTransform.position.x - target.position.x;
				heroMovement.SetTargetPos(myTransform.position + (Vector3)targetPos);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
		}
	}
	
	//--------------------------------------------
	// smarter AI for those who wish to monkey around u
	public virtual void FollowAI() {
		// Follows only the player hero; it does nothing when there is none.
		Transform target = playerHero;
		if(target == null) return;
		//randomize movement
		const int numVariants = 6;
		ai_timer -= Time.deltaTime;
		if(ai_timer <= 0) {
			// Slower and steadier than HostileAI: new patterns every 1.5 to 3 s, with base speed
			// factors from 0.1 to 0.2 that are multiplied below.
			ai_timer = Random.Range(1.5f, 3.0f);
			ai_subBehavior = Random.Range(0, numVariants);
			ai_speedKoef = Random.Range(0.1f, 0.2f);
		}
		var distSq = (target.position - myTransform.position).sqrMagnitude;
		if(distSq >= AI_outerRadiusSq) {
			//go to the player!
			var hero_screenPos = Camera.main.WorldToViewportPoint(myTransform.position);
			// A viewport offset of 1 or more from the centre means the hero is well outside the
			// view, so it is moved straight to the newest history point lying just off screen
			// (offset of 0.55 or more) instead of walking there.
			if(Mathf.Abs(hero_screenPos.x - 0.5f) >= 1 ||
				Mathf.Abs(hero_screenPos.y - 0.5f) >= 1) {
				var heroController = target.GetComponent(
					typeof(HeroController)) as HeroController;
				if(heroController.movementHistory != null) {
					for(var i = 0; i < heroController.movementHistory.Length; ++i) {
						hero_screenPos = Camera.main.WorldToViewportPoint(
							heroController.movementHistory[i]);
						if(Mathf.Abs(hero_screenPos.x - 0.5f) >= .55f ||
							Mathf.Abs(hero_screenPos.y - 0.5f) >= .55f) {
							myTransform.position = heroController.movementHistory[i];
							heroMovement.SetSpeedKoef(ai_speedKoef * 12);
							break;
						}
					}
				}
			}
			else {
				// Far away but still near the view: chase at nine times the base factor; between
				// the radii, five times.
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef * 9);
			}
		}
		else if(distSq >= AI_innerRadiusSq) {
			heroMovement.SetTargetPos(target.position);
			heroMovement.SetSpeedKoef(ai_speedKoef * 5);
		}
		else {
			//fluff
			Vector2 targetPos = Vector2.zero;
			// Pattern 5 matches no branch, so HeroMovement keeps its last target, as with pattern
			// 0.
			var subBehaviorId = ai_subBehavior % numVariants;
			if(subBehaviorId == 0) {
				return;
			}
			else if(subBehaviorId == 1) {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
			else if(subBehaviorId == 2) {
				// Backing off happens only between 3 units and half the inner radius; with an
				// inner radius of 10, that is from 3 to 5 units.
				if(distSq < AI_innerRadiusSq / 4.0f && distSq > 3 * 3) {
					heroMovement.SetTargetPos(myTransform.position * 2 - target.position);
					heroMovement.SetSpeedKoef(ai_speedKoef);
				}
			}
			else if(subBehaviorId == 3) {
				targetPos = myTransform.position;
				targetPos.x = myTransform.position.y - target.position.y;
				targetPos.y = target.position.x - myTransform.position.x;
				heroMovement.SetTargetPos(myTransform.position + (Vector3)targetPos);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
			else if(subBehaviorId == 4) {
				targetPos = myTransform.position;
				targetPos.x = target.position.y - myTransform.position.y;
				targetPos.y = myTransform.position.x - target.position.x;
				heroMovement.SetTargetPos(myTransform.position + (Vector3)targetPos);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
		}
	}
	
	//--------------------------------------------
	// even smarter AI for those who wish so dearly to monkey around u and cut their arms off
	public virtual void AgressiveFollowAI() {
		Transform target = playerHero;
		if(target == null) return;
		// Nine patterns, with six of them (0 and 2 to 5) chasing at one to four times the base
		// speed factor, so this routine closes in more often than FollowAI.
		const int numVariants = 9;
		ai_timer -= Time.deltaTime;
		if(ai_timer <= 0) {
			ai_timer = Random.Range(1.5f, 3.0f);
			ai_subBehavior = Random.Range(0, numVariants);
			ai_speedKoef = Random.Range(0.1f, 0.2f);
		}
		var distSq = (target.position - myTransform.position).sqrMagnitude;
		if(distSq >= AI_outerRadiusSq) {
			//go to the player!
			var hero_screenPos = Camera.main.WorldToViewportPoint(myTransform.position);
			if(Mathf.Abs(hero_screenPos.x - 0.5f) >= 1 ||
				Mathf.Abs(hero_screenPos.y - 0.5f) >= 1) {
				var heroController = target.GetComponent(
					typeof(HeroController)) as HeroController;
				if(heroController.movementHistory != null) {
					for(var i = 0; i < heroController.movementHistory.Length; ++i) {
						hero_screenPos = Camera.main.WorldToViewportPoint(
							heroController.movementHistory[i]);
						// The looser 0.75 threshold picks a history point further outside the view
						// than FollowAI does.
						if(Mathf.Abs(hero_screenPos.x - 0.5f) >= .75f ||
							Mathf.Abs(hero_screenPos.y - 0.5f) >= .75f) {
							myTransform.position = heroController.movementHistory[i];
							heroMovement.SetSpeedKoef(ai_speedKoef * 12);
							break;
						}
					}
				}
			}
			else {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef * 9);
			}
		}
		else if(distSq >= AI_innerRadiusSq) {
			heroMovement.SetTargetPos(target.position);
			heroMovement.SetSpeedKoef(ai_speedKoef * 5);
		}
		else {
			//fluff
			Vector2 targetPos = Vector2.zero;
			var subBehaviorId = ai_subBehavior % numVariants;
			if(subBehaviorId == 0) {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
			else if(subBehaviorId == 1) {
				return;
			}
			else if(subBehaviorId == 2) {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef * 2);
			}
			else if(subBehaviorId == 3) {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef * 3);
			}
			else if(subBehaviorId == 4) {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef * 3);
			}
			else if(subBehaviorId == 5) {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(ai_speedKoef * 4);
			}
			else if(subBehaviorId == 6) {
				// Backs off only when closer than about 2.45 units, as in HostileAI.
				if(distSq < 6) {
					heroMovement.SetTargetPos(myTransform.position * 2 - target.position);
					heroMovement.SetSpeedKoef(ai_speedKoef);
				}
			}
			else if(subBehaviorId == 7) {
				// Patterns 7 and 8 circle counterclockwise and clockwise, as in HostileAI.
				targetPos = myTransform.position;
				targetPos.x = myTransform.position.y - target.position.y;
				targetPos.y = target.position.x - myTransform.position.x;
				heroMovement.SetTargetPos(myTransform.position + (Vector3)targetPos);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
			else if(subBehaviorId == 8) {
				targetPos = myTransform.position;
				targetPos.x = target.position.y - myTransform.position.y;
				targetPos.y = myTransform.position.x - target.position.x;
				heroMovement.SetTargetPos(myTransform.position + (Vector3)targetPos);
				heroMovement.SetSpeedKoef(ai_speedKoef);
			}
		}
	}
	
	//--------------------------------------------
	public virtual bool HealAI() {
		// Returns true only on steps where it is steering toward the player to heal; false tells
		// the combined modes to run their other routine.
		Transform target = playerHero;
		var healthController = playerHeroHealthController;
		
		if(target == null)
			return false;
		
		if(myHealOnContact == null) {
			myHealOnContact = GetComponent(typeof(HealOnContact)) as HealOnContact;
			// Without HealOnContact the hero is switched to AIMode.none for good, so later steps
			// run ScriptedMovement.
			if(myHealOnContact == null) {
				aiMode = AIMode.none;
				return false;
			}
		}
		
		// While the heal is on cooldown the hero walks its waypoints, yet still returns false, so
		// a combined mode also runs its other routine on that step.
		if(myHealOnContact.lastTimeHealPerformed + myHealOnContact.cooldown > Time.time) {
			ScriptedMovement();
			return false;
		}
		
		var distSq = (target.position - myTransform.position).sqrMagnitude;
		if(distSq >= AI_outerRadiusSq) {
			if(aiMode == AIMode.heal)
				ScriptedMovement();
			return false;
		}
		
		// Healing is needed only when the player is below 75% of max health.
		if(healthController.actualHealth >= healthController.maxHealth * .75f) {
			if(aiMode == AIMode.heal)
				ScriptedMovement();
			return false;
		}
		
		// Phase timer: a step with no phase running draws 4 to 8 seconds and returns false. After
		// that, the hero approaches at speed factor 2 while more than 2 seconds remain; the last 2
		// seconds give way to other movement. Example: a draw of 6 gives about 4 seconds of
		// approach, then 2 seconds without it, then a new draw.
		if(ai_heal_helper <= 0) {
			ai_heal_helper = Random.Range(4f, 8f);
		}
		else {
			ai_heal_helper -= Time.deltaTime;
			if(ai_heal_helper > 2) {
				heroMovement.SetTargetPos(target.position);
				heroMovement.SetSpeedKoef(2);
				return true;
			}
			else {
				if(aiMode == AIMode.heal)
					ScriptedMovement();
			}
		}
		
		return false;
	}

	//--------------------------------------------
	public virtual void Pinch() {
		// The first call of a pinch stores the start distance and time; later calls update only
		// the current distance.
		if(!pinching) {
			pinchStartDistSq = Vector2.SqrMagnitude(Input.GetTouch(0).position - Input.GetTouch(1).position);
			pinchStartTime = Time.time;
			pinching = true;
		}
		else {
			pinchNowDistSq = Vector2.SqrMagnitude(Input.GetTouch(0).position - Input.GetTouch(1).position);
		}
	}
	
	//--------------------------------------------
	public virtual void KnockbackBlast() {
		// The parameterless overload uses the configured prefab; the one taking a prefab lets
		// callers fire a different effect under the same cooldown.
		KnockbackBlast(knockback.prefab);
	}
	
	//--------------------------------------------
	public virtual void KnockbackBlast(GameObject prfb) {
		StartCoroutine(KnockbackBlastCoroutine(prfb));
	}
	
	//--------------------------------------------
	public virtual IEnumerator KnockbackBlastCoroutine(GameObject prfb) {
		// The strict less-than means a blast is ready only after the full delay has passed; a null
		// prefab makes the call do nothing.
		if(knockback.lastTimePerformed + knockback.delay < Time.time &&
			prfb != null) {
			if(knockback.enabled || MainMenu.NorteZoCheatsEnabled) {
				// The cooldown starts before the yield, so calls made while the coroutine waits
				// fail the check above.
				knockback.lastTimePerformed = Time.time;
				var knckbck = (Instantiate(prfb, myTransform.position, myTransform.rotation) as
				 GameObject).GetComponent(typeof(Knockback)) as Knockback;
				knckbck.transform.parent = myTransform;
				knckbck.SetMaxRadius(knockback.radius);
				knckbck.SetStrength(knockback.strength);
			
				if(player && knockbackHeadCell != null) {
					// The indicator cell is hidden for 95% of the delay and restored a little
					// before the cooldown ends; with a delay of 4 s it comes back after 3.8 s.
					knockbackHeadCell.localScale = Vector3.zero;
					knockbackHeadCell.gameObject.active = false;
					yield return new WaitForSeconds(knockback.delay * .95f);
					// Calling HeroHeadCell.FixedUpdate once right after reactivation updates the
					// cell at once, without waiting for the next physics step.
					knockbackHeadCell.gameObject.active = true;
					(knockbackHeadCell.GetComponent(
						typeof(HeroHeadCell)) as HeroHeadCell).FixedUpdate();
				
					(Instantiate(knockback.restoredVisual,
						knockbackHeadCell.position, Quaternion.identity)
						as GameObject
					).transform.parent = myTransform;
				
					if(knockback.restoredSound != null) {
						myAudio.volume = startVolume;
						myAudio.clip = knockback.restoredSound;
						myAudio.Play();
					}
				}
			}
		}
	}
	
	//--------------------------------------------
	public virtual void PaybackBlast() {
		PaybackBlast(payback.prefab);
	}
	
	//--------------------------------------------
	public virtual void PaybackBlast(GameObject prfb) {
		StartCoroutine(PaybackBlastCoroutine(prfb));
	}
	
	//--------------------------------------------
	public virtual IEnumerator PaybackBlastCoroutine(GameObject prfb) {
		if(payback.lastTimePerformed + payback.delay < Time.time &&
			prfb != null) {
			if(payback.enabled || MainMenu.NorteZoCheatsEnabled) {
				payback.lastTimePerformed = Time.time;
				// Same flow as knockback, except the spawned effect gets its radius and a maximum
				// damage taken from payback.strength.
				var pbck = (Instantiate(prfb, myTransform.position, myTransform.rotation)
					as GameObject).GetComponent(typeof(Payback)) as Payback;
				pbck.transform.parent = myTransform;
				pbck.SetMaxRadius(payback.radius);
				pbck.SetMaxDamage(payback.strength);
			
				if(player && paybackHeadCell != null) {
					paybackHeadCell.localScale = Vector3.zero;
					paybackHeadCell.gameObject.active = false;
					yield return new WaitForSeconds(payback.delay * .95f);
					paybackHeadCell.gameObject.active = true;
					(paybackHeadCell.GetComponent(
						typeof(HeroHeadCell)) as HeroHeadCell).FixedUpdate();
				
					(Instantiate(payback.restoredVisual,
						paybackHeadCell.position, Quaternion.identity)
						as GameObject
					).transform.parent = myTransform;
					
					if(payback.restoredSound != null) {
						myAudio.volume = startVolume;
						myAudio.clip = payback.restoredSound;
						myAudio.Play();
					}
				}
			}
		}
	}
	
	//--------------------------------------------
	public virtual void CallbackBlast() {
		CallbackBlast(callback.prefab);
	}
	
	//--------------------------------------------
	public virtual void CallbackBlast(GameObject prfb) {
		StartCoroutine(CallbackBlastCoroutine(prfb));
	}
	
	//--------------------------------------------
	public virtual IEnumerator CallbackBlastCoroutine(GameObject prfb) {
		if(callback.lastTimePerformed + callback.delay < Time.time &&
			prfb != null) {
			if(callback.enabled || MainMenu.NorteZoCheatsEnabled) {
				callback.lastTimePerformed = Time.time;
				// Same flow as knockback, but the Callback effect also gets this controller
				// through SetHero.
				var clbck = (Instantiate(prfb, myTransform.position, myTransform.rotation)
					as GameObject).GetComponent(typeof(Callback)) as Callback;
				clbck.transform.parent = myTransform;
		
				clbck.SetHero(this);
				clbck.SetRadius(callback.radius);
				clbck.SetStrength(callback.strength);
			
				if(player && callbackHeadCell != null) {
					callbackHeadCell.localScale = Vector3.zero;
					callbackHeadCell.gameObject.active = false;
					yield return new WaitForSeconds(callback.delay * .95f);
					callbackHeadCell.gameObject.active = true;
					(callbackHeadCell.GetComponent(
						typeof(HeroHeadCell)) as HeroHeadCell).FixedUpdate();
				
					(Instantiate(callback.restoredVisual,
						callbackHeadCell.position, Quaternion.identity)
						as GameObject
					).transform.parent = myTransform;
					
					if(callback.restoredSound != null) {
						myAudio.volume = startVolume;
						myAudio.clip = callback.restoredSound;
						myAudio.Play();
					}
				}
			}
		}
	}

	//--------------------------------------------
	public virtual void PlayerMovement () {
		var targetPos = Vector3.zero;
		// -1 means no input; mouse is read first and a touch overrides it, both normalised to
		// viewport coordinates from 0 to 1.
		var touchPosX = -1.0f;
		var touchPosY = -1.0f;
		if(Input.GetMouseButton(0)) {
			touchPosX = Input.mousePosition.x / Screen.width;
			touchPosY = Input.mousePosition.y / Screen.height;
		}
		if (Input.touchCount > 0) {
			touchPosX = Input.GetTouch(0).position.x / Screen.width;
			touchPosY = Input.GetTouch(0).position.y / Screen.height;
		}
		//----------------------------------------
		if (touchPosX >= 0) {//move man, move!
			// The z value is the camera's distance, so ViewportToWorldPoint gives a point on the
			// plane at that depth in front of the camera.
			targetPos = new Vector3(touchPosX, touchPosY, Mathf.Abs(Camera.main.transform.position.z));
			heroMovement.SetTargetPos(Camera.main.ViewportToWorldPoint(targetPos));
			
			var heroScrPos = Camera.main.WorldToViewportPoint(myTransform.position);
			// The touch's angle around the hero's screen position, folded into 0 to 2π; the sector
			// (0 to 3) is the quadrant, and each case turns alpha back into a first-quadrant
			// angle.
			var alpha = (Mathf.Atan2(touchPosY - heroScrPos.y, touchPosX - heroScrPos.x) + PI2) % PI2;
			float len = 0.0f;
			
			// Dividing by π and then by 0.5 is dividing by π/2, so each quadrant maps to one
			// integer.
			var sector = (int)(alpha/Mathf.PI/.5f);
			switch(sector) {
			case 0:
				// len is the smaller of two ratios built from the hero's distance to the screen
				// edges on that quadrant's sides, with MyMath.Cos and MyMath.Sin of the folded
				// angle as divisors.
				len = Mathf.Min((1 - heroScrPos.x) / MyMath.Cos(alpha), (1 - heroScrPos.y) / MyMath.Sin(alpha));
				break;
			case 1:
				alpha = Mathf.PI - alpha;
				len = Mathf.Min(heroScrPos.x / MyMath.Cos(alpha), (1 - heroScrPos.y) / MyMath.Sin(alpha));
				break;
			case 2:
				alpha = alpha - Mathf.PI;
				len = Mathf.Min(heroScrPos.x / MyMath.Cos(alpha), heroScrPos.y / MyMath.Sin(alpha));
				break;
			case 3:
				alpha = PI2 - alpha;
				len = Mathf.Min((1 - heroScrPos.x) / MyMath.Cos(alpha), heroScrPos.y / MyMath.Sin(alpha));
				break;
			}
			
			// Speed grows with the hero-to-touch distance relative to len and reaches 1 at half of
			// len; for example with len 0.5, a touch 0.125 away gives 2 * 0.125 / 0.5 = 0.5.
			heroMovement.SetSpeedKoef(Mathf.Clamp(2*Vector2.Distance(targetPos, heroScrPos) / len, 0, 1));
		}
		else {//or be like stand my groud and not give a duck!
			// With no input the hero stops, but its last target position is kept.
			heroMovement.SetSpeedKoef(0);
		}
	}
	
	//--------------------------------------------
	public virtual bool ScriptedMovement() {
		// Succeeds only with a ScriptedMovementController whose waypoints are set; callers use the
		// false result to pick another target.
		if(scriptedMovement != null && scriptedMovement.waypoints != null) {
			heroMovement.SetTargetPos(scriptedMovement.GetTargetPos());
			heroMovement.SetSpeedKoef(scriptedMovement.GetWaypointSpeedKoef());
			return true;
		}

		return false;
	}
	
	//--------------------------------------------
	public virtual float GetInfluenceRadius() {
		// Same value as GetPureInfluenceRadius but never below minHeroInfluenceRadius; for example
		// a raw radius of 3 reports 5.
		return Mathf.Max(influenceRadius, minHeroInfluenceRadius);
	}

	//--------------------------------------------
	public virtual float GetInfluenceRadiusSq() {
		return Mathf.Max(influenceRadiusSq, minHeroInfluenceRadiusSq);
	}
	
	//--------------------------------------------
	public virtual float GetPureInfluenceRadius() {
		return influenceRadius;
	}

	//--------------------------------------------
	public virtual float GetPureInfluenceRadiusSq() {
		return influenceRadiusSq;
	}

	//--------------------------------------------
	// used at load, doesnt Lerp radius, asigns to actual values
	public virtual void UpdateInfluenceRadius_Silent () {
		// Needs a HealthController on the same object.
		var actHealth = ((HealthController)(GetComponent(typeof(HealthController)))).actualHealth;
		if(influence == null)
			influence = myTransform.Find("Influence");
		//update radius
		var targetRadius = actHealth * healthToInfluenceMultiplier + baseInfluence;
		// Sets the radius directly, with no fade or secondary ring.
		influenceRadius = targetRadius;
		influenceRadiusSq = influenceRadius * influenceRadius;
	}

	//--------------------------------------------
	public virtual void UpdateInfluenceRadius (float actHealth) {
		if(influence == null)
			influence = myTransform.Find("Influence");
		//update radius
		var targetRadius = actHealth * healthToInfluenceMultiplier + baseInfluence;
		// A smaller radius fades the main ring's alpha by four times the relative drop, but not
		// below 0.2. Example: from 20 to 15 the drop is 5 / 20 * 4 = 1, so alpha falls to the 0.2
		// floor.
		if(targetRadius < influenceRadius) {
			influenceActualColor.a = Mathf.Max(influenceActualColor.a - (influenceRadius - targetRadius) /
				influenceRadius * 4, .2f);
			influence.renderer.material.SetColor("_TintColor", influenceActualColor);
		}
		else if(targetRadius >= influenceRadius) {
			// Only one growth ring exists at a time; a running one is reset to zero width and full
			// alpha.
			if(secondaryInfluence == null)
				if(influenceChangeEffect != null)
					secondaryInfluence = (Instantiate(influenceChangeEffect, myTransform.position,
						myTransform.rotation) as Transform);
				else
					secondaryInfluence = (Instantiate(influence, myTransform.position,
						myTransform.rotation) as Transform);
			secondaryInfluence.localScale =
				new Vector3(0, 0, secondaryInfluence.localScale.z);
			secondaryInfluenceActualColor.a = 1;
			// Evil heroes show a black ring through the material colour; others set the shader's
			// _TintColor instead.
			if(IsEvil()) {
				secondaryInfluenceActualColor = new Color(0, 0, 0, 1);
				secondaryInfluence.renderer.material.color = secondaryInfluenceActualColor;
			}
			else
				secondaryInfluence.renderer.material.SetColor("_TintColor", secondaryInfluenceActualColor);
			// Parenting makes the ring follow the hero.
			secondaryInfluence.parent = myTransform;
		}

		// The ring effects above compare against the old radius, so the new value is stored only
		// after them.
		influenceRadius = targetRadius;
		influenceRadiusSq = influenceRadius * influenceRadius;
	}
	
	//--------------------------------------------
	public virtual void UpdateInfluence() {
		//update actual
		influence.localScale = new Vector3(
			Mathf.Lerp(influence.localScale.x, influenceRadius - baseInfluence, .1f),
			Mathf.Lerp(influence.localScale.y, influenceRadius - baseInfluence, .1f), influence.localScale.z);
		// Alpha eases back toward 0.5 after a shrink fade.
		influenceActualColor.a = Mathf.Lerp(influenceActualColor.a, .5f, .1f);
		influence.renderer.material.SetColor("_TintColor", influenceActualColor);
		
		if(secondaryInfluence != null) {
			// The growth ring grows toward the full radius while fading to 0, and is destroyed
			// once its x scale is within 0.2 of the radius.
			secondaryInfluence.localScale = new Vector3(
				Mathf.Lerp(secondaryInfluence.localScale.x, influenceRadius, .1f),
				Mathf.Lerp(secondaryInfluence.localScale.y, influenceRadius, .1f), secondaryInfluence.localScale.z);
			secondaryInfluenceActualColor.a = Mathf.Lerp(secondaryInfluenceActualColor.a, 0, .1f);
			if(IsEvil())
				secondaryInfluence.renderer.material.color = secondaryInfluenceActualColor;
			else
				secondaryInfluence.renderer.material.SetColor("_TintColor", secondaryInfluenceActualColor);
			if(Mathf.Abs((secondaryInfluence.localScale.x - influenceRadius)) < .2f) {
				Destroy(secondaryInfluence.gameObject);
				secondaryInfluence = null;
			}
		}
	}

	//--------------------------------------------
	public virtual void LeftFoam() {
		// Starts the 5-frame countdown in Update that restores the tag and re-registers the hero.
		foamTimer = 5;
	}

	//--------------------------------------------
	public virtual void InFoam() {
		// Hides the hero from anything that looks up tags and from GlobalUpdater; isEvil keeps its
		// value from Awake.
		foamTimer = -1;
		gameObject.tag = "Untagged";
		
		//unregister at global updater
		GlobalUpdater.UnregisterHero(myTransform, this);
	}
	
	//--------------------------------------------
	public virtual void InSemiFoam () {
		// Unlike InFoam, the tag is kept; only the registration is dropped.
		foamTimer = -1;

		//unregister at global updater
		GlobalUpdater.UnregisterHero(myTransform, this);
	}

	//--------------------------------------------
	public virtual void OnDestroy() {
		//unregister at global
		GlobalUpdater.UnregisterHero(myTransform, this);
		// During shutdown the cells are left for Unity to tear down.
		if(GlobalUpdater.appIsQuitting)
			return;
		if(allCells != null)
		{
			Transform cell;
			int i = 0;
			for(int l = allCells.Length; i != l; ++i)
			{
				cell = allCells[i];
				// Unity's null check also skips cells that were already destroyed.
				if(cell == null)
					continue;
				// The HeroCells container the cells sit in goes with them.
				Destroy(cell.parent != null ? cell.parent.gameObject : cell.gameObject);
			}
		}
	}
	
	//-------------------------------------------
	public virtual void OnDisable() {
		//unregister at global
		GlobalUpdater.UnregisterHero(myTransform, this);
		
		//disable cells
		if(allCells != null)
		{
			Transform cell;
			int i = 0;
			for(int l = allCells.Length; i != l; ++i)
			{
				// Cells already destroyed compare equal to null and are skipped.
				cell = allCells[i];
				if(cell == null)
					continue;
				cell.gameObject.active = false;
			}
		}
	}
	
	//--------------------------------------------
	public virtual void OnCollisionStay(Collision collision) {
		//AI punishment
		Transform obstacle = collision.transform;
		// Pushing into a follower that lies less than 90° off the heading toward the move target
		// while accelerating turns off collisions between the two, and the follower keeps a note
		// of the ignored collider.
		FollowerController followerController = null;
		followerController = obstacle.GetComponent(typeof(FollowerController)) as FollowerController;
		if(followerController != null && heroMovement.IsAccelerating() &&
			!(Vector3.Angle(obstacle.position - myTransform.position,
				heroMovement.GetTargetPos() - myTransform.position) >= 90)) {
			Physics.IgnoreCollision(followerController.collider, this.collider);
			followerController.ignoredHeroCollider = this.collider;
		}
		
		//attack of the killer angels
		followerController = obstacle.GetComponent(typeof(FollowerController)) as FollowerController;
		if(followerController != null)
			followerController.Bite(myTransform);
	}

	//--------------------------------------------
	//non-smooth rescaling
	public virtual void Rescale(float targetScale) {
		// DynamicHeroCells, when present, gets the requested scale before the cap of 1 below is
		// applied.
		if(GetComponent(typeof(DynamicHeroCells)) != null)
			(GetComponent(typeof(DynamicHeroCells)) as DynamicHeroCells).Rescale(targetScale);

		targetScale = Mathf.Min(targetScale, 1);
		
		//reduce collide feeling
		(GetComponent(typeof(CapsuleCollider)) as CapsuleCollider).radius = .6f;
		
		// The change is instant, unlike the gradual tunnel shrink.
		myTransform.localScale = Vector3.one * targetScale;
	}
	
	//--------------------------------------------
	public virtual bool IsEvil() {
		return isEvil;
	}

	//--------------------------------------------
	public virtual bool IsPlayer() {
		return player;
	}

	//--------------------------------------------
	public static void UpdateActUpdateFrame() {
		// Cycles through the slots 0 to updateFreq - 1; from 9 it wraps to 0.
		actUpdateFrame = (actUpdateFrame + 1) % updateFreq;
	}
}
