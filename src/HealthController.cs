/*
 * Tracks an object's health: Update regenerates it in steps, the ApplyDamage overloads lower it
 * through HPRemoval, and each change is pushed to a HeroController's influence radius and a
 * follower's "Glow" child. Init must run, from Start or OnDeserialized, to cache the
 * HeroController and glow transform; until then those updates do nothing. When health drops to
 * zero or below and minHealth is not zero, OnDie runs once as a coroutine. It rewards the
 * attacker, plays death effects, and then runs a procedure or destroys the object; for the player,
 * without a procedure, it disables savepoints, fades out and reloads after five seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu ("Hero/Health controller")]
[System.Serializable]
public class HealthController : MonoBehaviour {

	[DoNotSerialize] public float	maxHealth 			= 1.0f;
	[DoNotSerialize] public float	maxHealthFromRegeneration = float.PositiveInfinity;
	[DoNotSerialize] public float	startHealth 		= 1.0f;
	/// <summary>
	/// Floor for HPRemoval; a value of exactly 0 pins health at 0 so death never starts.
	/// </summary>
	[DoNotSerialize] public float	minHealth 			= -1.0f;
	/// <summary>
	/// OnDeserialized raises loaded health to at least this value.
	/// </summary>
	[DoNotSerialize] public float	minHealthAfterLoad 	= -1.0f;
	
	/// <summary>
	/// Seconds between regeneration steps; zero or less turns regeneration off.
	/// </summary>
	[DoNotSerialize] public float	timeToHeal1Hp 		= 1.0f;
	
	[DoNotSerialize] public GameObject	bloodDrop;
	[DoNotSerialize] public int			numExpToKiller;
	
	[DoNotSerialize] public float		autohealValue 	= 1.0f;
	
	[SerializeThis] public float		actualHealth;
	
	[DoNotSerialize] public GameObject	deathPrefab;
    [DoNotSerialize] public AudioClip	deathSound;
	[DoNotSerialize] public ScriptedProcedure	procedureAfterDeath;
	
	/// <summary>
	/// Whole seconds truncated from Time.time, set by both damage and healing, so any change
	/// restarts the regeneration wait.
	/// </summary>
	private	int	lastHpUpdateTime;

	public Color particlesColor = new Color(0.5f, 0.5f, 0.5f, 1);
	
	private	HeroController	heroController;
	private bool	isHero;
	
	/// <summary>
	/// Keeps OnDie from running twice, since every later hit at zero health starts it again.
	/// </summary>
	private	bool	alreadyDead	= false;

	Transform followerGlow;
	[DoNotSerialize]
	[HideInInspector]
	public float followerGlowMaxScale = 1.2f;
	
	// Use this for initialization
	public void Start () {
		isHero = gameObject.GetComponent(typeof(HeroController)) != null;
		
		// A health of zero or less, the field's default, is replaced by startHealth.
		if (actualHealth <= 0)
			actualHealth = startHealth;
		
		Init();
	}
	
	// Using OnEnable - to reset health on object clone
	public void OnEnable () {
		if (actualHealth <= 0)
			actualHealth = startHealth;
	}

    public void OnDeserialized() {
		actualHealth = Mathf.Max(actualHealth, minHealthAfterLoad);
        Init();
    }
	
	public void Init () {
		// Caches the HeroController and the "Glow" child, then syncs both to the current health.
		if (gameObject.GetComponent(typeof(HeroController)) != null)
		{
			heroController = (HeroController)gameObject.GetComponent(typeof(HeroController));
			HeroUpdate();
		}
		
		if (gameObject.GetComponent(typeof(FollowerController)) != null)
		{
			followerGlow = transform.Find("Glow");
			FollowerUpdate();
		}
	}
	
	public void Update () {
		// Heals when health is under both caps, the interval is positive and more than
		// timeToHeal1Hp seconds have passed, e.g. damage at 3.7s stores 3, so with interval 1
		// healing resumes after 4s; the step is capped so health 9.5, cap 10, autoheal 1 gains
		// 0.5.
		if (!(actualHealth >= maxHealth) && !(actualHealth >= maxHealthFromRegeneration) && !(timeToHeal1Hp <= 0) && !(lastHpUpdateTime + timeToHeal1Hp >= Time.time))
			IncreaseHp(Mathf.Min(Mathf.Min(maxHealth, maxHealthFromRegeneration) - actualHealth, autohealValue));
	}
	
	public void ApplyDamage (float damage, Transform attacker, float knockbackMultiplier) {
		ApplyDamage(damage, attacker, knockbackMultiplier, knockbackMultiplier, true);
	}
	
	public void ApplyDamage (float damage, Transform attacker, float knockbackMultiplier, float heroKnockbackMultiplier) {
		ApplyDamage(damage, attacker, knockbackMultiplier, heroKnockbackMultiplier, true);
	}
	
	public void ApplyDamage (float damage, Transform attacker, float knockbackMultiplier, bool bloodDrops) {
		ApplyDamage(damage, attacker, knockbackMultiplier, knockbackMultiplier, bloodDrops);
	}
	
	/// <summary>
	/// Uses the given direction and always spawns blood drops; heroes take heroKnockbackMultiplier,
	/// others knockbackMultiplier, each scaling a 750 force.
	/// </summary>
	public void ApplyDamage (float damage, Transform attacker, float knockbackMultiplier, float heroKnockbackMultiplier, Vector3 normalizedDirection) {
		HPRemoval(damage, attacker, true);
		if (rigidbody != null)
			if (isHero)
				rigidbody.AddForce(normalizedDirection * 750 * heroKnockbackMultiplier);
			else
				rigidbody.AddForce(normalizedDirection * 750 * knockbackMultiplier);
	}
	
	public void ApplyDamage (float damage, Transform attacker, float knockbackMultiplier, float heroKnockbackMultiplier, bool bloodDrops) {
		HPRemoval(damage, attacker, bloodDrops);
		// Pushes the object straight away from the attacker's position.
		if (rigidbody != null)
			if (isHero)
				rigidbody.AddForce(Vector3.Normalize(transform.position - attacker.transform.position) * 750 * heroKnockbackMultiplier);
			else
				rigidbody.AddForce(Vector3.Normalize(transform.position - attacker.transform.position) * 750 * knockbackMultiplier);
	}
	
	public void HPRemoval (float damage, Transform attacker, bool bloodDrops) {
		lastHpUpdateTime = (int)Time.time;
		
		// The result is clamped at minHealth, e.g. health 0.5, damage 2, minHealth -1 gives -1.
		actualHealth = Mathf.Max(actualHealth - damage, minHealth);
		
		HeroUpdate();
		// A hero hit by the opposing side (Antifollower or Antihero for a good hero, Follower for
		// an evil one) targets that attacker.
		if (heroController != null)
			if ((!heroController.IsEvil() && attacker.tag == "Antifollower") || (!heroController.IsEvil() && attacker.tag == "Antihero") || (heroController.IsEvil() && attacker.tag == "Follower"))
			{
				heroController.nearestEnemy = attacker;
				heroController.biteTime = 10;
			}
		
		FollowerUpdate();

		if (actualHealth <= 0)
			if (minHealth == 0)
				actualHealth = 0;
			else
				StartCoroutine(OnDie(attacker));
		
		// Spawns two drops tinted with particlesColor.
		if (bloodDrops && bloodDrop != null)
			for (int i = 0; i < 2; i++)
			{
				GameObject newBloodDrop = (GameObject)Instantiate(bloodDrop, transform.position, transform.rotation);
				newBloodDrop.renderer.material.color = particlesColor;
			}
	}
	
    public IEnumerator OnDie(Transform attacker)
	{
		if (alreadyDead)
			yield break;
		alreadyDead = true;
		
		// The killer gains numExpToKiller if it has a LevelController.
		LevelController lvlCtr = (LevelController)attacker.GetComponent(typeof(LevelController));
		if (lvlCtr != null)
			lvlCtr.IncreaseExp(numExpToKiller);

		
		Egg egg = (Egg)GetComponent(typeof(Egg));
		// Runs before the death prefab so its particles take the colour the egg returns.
		if (egg != null)
			particlesColor = egg.TryOpenBy(attacker);
		
		if (deathPrefab != null)
			((ParticleSystem)((GameObject)Instantiate(deathPrefab, transform.position, transform.rotation)).GetComponent(typeof(ParticleSystem))).startColor = particlesColor;
		if (deathSound != null)
			AudioSource.PlayClipAtPoint(deathSound, transform.position);
		
		if (GetComponent(typeof(Snake)) != null)
			((Snake)GetComponent(typeof(Snake))).alive = false;
		
		// The player's death path: the hero marked as player or an object with
		// FollowerController_Player.
		if (((GetComponent(typeof(HeroController)) != null && ((HeroController)GetComponent(typeof(HeroController))).player) || GetComponent(typeof(FollowerController_Player)) != null))
		{
			Savepoint[] savepoints = (Savepoint[])FindObjectsOfType(typeof(Savepoint));
			for (int i = 0, l = savepoints.Length; i < l; i++)
				savepoints[i].gameObject.active = false;
			if (procedureAfterDeath != null)
				procedureAfterDeath.Execute(true);
			else
			{
		    	((ScriptedMovementController)GetComponent(typeof(ScriptedMovementController))).waypoints = null;
		    	GlobalUpdater.instance.followersAttackingEnabled = false;
		    	GlobalUpdater.instance.antifollowersAttackingEnabled = false;
		    	GlobalUpdater.instance.playerControlsEnabled = false;
				GlobalUpdater.instance.showBlackStripesInCutscene = false;
		    	CameraFade.StartAlphaFade( Color.black, false, 2.5f );
		    	rigidbody.useGravity = true;
		    	((ConstantForce)gameObject.AddComponent(typeof(ConstantForce))).force = Vector3.down * rigidbody.mass;
		    	rigidbody.drag = rigidbody.drag / 2;
		    	yield return new WaitForSeconds(5.0f);
		        GlobalUpdater.Load();
			}
		}
		else
			if (procedureAfterDeath != null)
				procedureAfterDeath.Execute(true);
			else
				Destroy(gameObject);
	}
	
	public void IncreaseHp (float val) {
		lastHpUpdateTime = (int)Time.time;
		
		actualHealth += val;
		
		// Only maxHealth caps here; maxHealthFromRegeneration limits just the Update step.
		if (actualHealth > maxHealth)
			actualHealth = maxHealth;
		
		HeroUpdate();
		FollowerUpdate();
	}
	
	public void HeroUpdate () {
		if (heroController != null)
			heroController.UpdateInfluenceRadius(actualHealth);
	}
	
	public void FollowerUpdate () {
		if (followerGlow != null)
			if (actualHealth <= maxHealth * 0.66f)
				followerGlow.localScale = Vector3.zero;
			else
				followerGlow.localScale = Vector3.one * followerGlowMaxScale;
	}
	
	public void SetMaxHealth (float maxH) {
		maxHealth = maxH;
	}
	
	public void Heal () {
		// Sets health directly, without refreshing the hero radius, the glow or the regeneration
		// timer.
		actualHealth = maxHealth;
	}
	
	public void SetNumExpToKiller (int etk) {
		numExpToKiller = etk;
	}
	
	public void SetParticlesColor (Color col) {
		particlesColor = col;
	}
}
