/*
 * Drives one swarm creature, either a follower or an antifollower, from its side setting through
 * tagging, materials, steering and biting. Start calls Init, which sets the tag and enemy list and
 * recolours the model, and then registers the creature with GlobalUpdater. Each physics step,
 * FixedUpdate chooses one of three paths: shrinking toward the tunnel entrance, steering toward a
 * mouse or touch point, or following the scripted waypoints. Collision callbacks pass contacts to
 * Bite, which uses the enemy tags, the attack flags from AttackingEnabled and the shared
 * lastAttackTime cooldown. SetType changes side at runtime by unregistering, calling Init again
 * and registering again.
 */
using System;

[Serializable]
[UnityEngine.RequireComponent(typeof(HealthController))]
[UnityEngine.RequireComponent(typeof(FollowerMovement))]
[UnityEngine.RequireComponent(typeof(LevelController))]
[UnityEngine.RequireComponent(typeof(ScriptedMovementController))]
public class FollowerController_Player : UnityEngine.MonoBehaviour
{
/// <summary>
/// Selects the index used by every two-slot array below: follower uses slot 0 and antifollower uses
/// slot 1.
/// </summary>
public FollowerType followerType = FollowerType.follower;
[DoNotSerialize]
public UnityEngine.Material[] materials = new UnityEngine.Material[2];
[DoNotSerialize]
public UnityEngine.Material[] finMaterials = new UnityEngine.Material[2];
[DoNotSerialize]
public UnityEngine.Material[] glowMaterials = new UnityEngine.Material[2];
[DoNotSerialize]
public UnityEngine.Renderer glowRenderer_ForMaterialUpdate;
[DoNotSerialize]
public UnityEngine.Color[] particleColors = new UnityEngine.Color[2];
[DoNotSerialize]
public UnityEngine.AudioClip[] biteSounds;
/// <summary>
/// Cooldown in seconds that is only checked against other followers and antifollowers. For example,
/// a bite at time 10.0 blocks another bite on a follower until after 10.75.
/// </summary>
private float minTimeBetweenAttacks = 0.75f;
private float lastAttackTime;
private int damage = 1;
private FollowerMovement followerMovement;
private ScriptedMovementController scriptedMovement;
/// <summary>
/// Tags this creature may bite, filled by SetAppropriateTag. It stays null until Init has run, and
/// Bite returns early while it is null.
/// </summary>
private string[] enemyTags;
private UnityEngine.Transform myTransform;
[DoNotSerialize]
[UnityEngine.HideInInspector]
public bool enteringTunnel;
public virtual void Awake()
{
myTransform = transform;
}
/// <summary>
/// Init must run before registering, because registration reads followerType and Init sets the tag
/// and enemy list that collisions depend on.
/// </summary>
public virtual void Start()
{
Init(false);
GlobalUpdater.RegisterFollower(myTransform,followerType == FollowerType.antifollower);
}
/// <summary>
/// When evilizing is true, the creature is being converted in place, so it keeps its current facing
/// instead of getting a random one.
/// </summary>
public virtual void Init( bool evilizing)
{
SetAppropriateTag();
followerMovement = (FollowerMovement)GetComponent(typeof(FollowerMovement));
scriptedMovement = (ScriptedMovementController)GetComponent(typeof(ScriptedMovementController));
UpdateMaterial(gameObject);
CustomObjectGenerator generator = (CustomObjectGenerator)GetComponentInChildren(typeof(CustomObjectGenerator));
if(generator != null)
	generator.objectsPerSecond = UnityEngine.Random.Range(0.5f,0.75f);
UnityEngine.ParticleSystem trailParticles = (UnityEngine.ParticleSystem)GetComponentInChildren(typeof(UnityEngine.ParticleSystem));
if(trailParticles != null)
{
	// Jitters the emission rate by up to ten percent so the trails do not pulse in step. For
	// example, a rate of 10 becomes a value between 9 and 11.
	trailParticles.emissionRate = UnityEngine.Random.Range(trailParticles.emissionRate*0.9f,trailParticles.emissionRate*1.1f);
	trailParticles.startDelay = UnityEngine.Random.Range(0f,2f);
}
if(UnityEngine.Application.isPlaying && !evilizing)
myTransform.up = new UnityEngine.Vector3(UnityEngine.Random.Range(-2f,2f),UnityEngine.Random.Range(-2f,2f),0);
}
public virtual void FixedUpdate()
{
if(enteringTunnel && GlobalUpdater.enteringTunnel_transform != null)
{
// Lerp with t = 0.02 removes 2% of the scale each step, so it never reaches zero by itself. From
// scale 1 it falls below 0.3 after about 60 steps, and then it is snapped to zero.
if(myTransform.localScale.x < 0.3f)
	myTransform.localScale = UnityEngine.Vector3.zero;
else
{
	followerMovement.SetTargetPos(GlobalUpdater.enteringTunnel_transform.position);
	followerMovement.SetSpeedKoef(0.5f);
	myTransform.localScale = UnityEngine.Vector3.Lerp(myTransform.localScale,UnityEngine.Vector3.zero,0.02f);
}
}
else
{
	// If the tunnel target is gone, this clears the flag and restores full scale, so a half-shrunk
	// creature snaps back.
	enteringTunnel = false;
	myTransform.localScale = UnityEngine.Vector3.one;
	if(GlobalUpdater.PlayerControlsEnabled())
	{
		followerMovement.SetState(FollowerState.followingHero);
		UnityEngine.Vector3 mpos = new UnityEngine.Vector3();
		UnityEngine.Vector3 wpos = new UnityEngine.Vector3();
		if(UnityEngine.Input.GetMouseButton(0))
		{
			// Divides by the screen size to turn pixels into viewport coordinates from 0 to 1. For
			// example, x = 540 on a 1080-wide screen gives 0.5.
			float x = UnityEngine.Input.mousePosition.x/UnityEngine.Screen.width;
			float y = UnityEngine.Input.mousePosition.y/UnityEngine.Screen.height;
			// The z value is the camera's distance along z, so ViewportToWorldPoint returns a
			// point that far in front of the camera.
			mpos = new UnityEngine.Vector3(x,y,UnityEngine.Mathf.Abs(UnityEngine.Camera.main.transform.position.z));
			wpos = UnityEngine.Camera.main.ViewportToWorldPoint(mpos);
			followerMovement.SetTargetPos(wpos);
			// Flattens the target before computing the facing direction, so the up vector stays in
			// the z = 0 plane.
			wpos.z = 0;
			myTransform.up = UnityEngine.Vector3.Lerp(myTransform.up,wpos-myTransform.position,0.05f);
		}
		// Touch is handled after the mouse, so when both are present the touch target wins. Touch
		// also turns the creature ten times faster, with t = 0.5 against 0.05.
		if(UnityEngine.Input.touchCount > 0)
		{
			float x = UnityEngine.Input.GetTouch(0).position.x/UnityEngine.Screen.width;
			float y = UnityEngine.Input.GetTouch(0).position.y/UnityEngine.Screen.height;
			mpos = new UnityEngine.Vector3(x,y,UnityEngine.Mathf.Abs(UnityEngine.Camera.main.transform.position.z));
			wpos = UnityEngine.Camera.main.ViewportToWorldPoint(mpos);
			followerMovement.SetTargetPos(wpos);
			wpos.z = 0;
			myTransform.up = UnityEngine.Vector3.Lerp(myTransform.up,wpos-myTransform.position,0.5f);
		}
	}
	else
		ScriptedBehavior();
}
}
public virtual void ScriptedBehavior()
{
// Without available waypoints the creature keeps its current target and state.
if(!scriptedMovement.IsAvailable())
	return;
UnityEngine.Vector3 newTargPos = scriptedMovement.GetTargetPos();
if(newTargPos != null)
{
	followerMovement.SetTargetPos(newTargPos);
	followerMovement.SetSpeedKoef(scriptedMovement.GetWaypointSpeedKoef());
}
followerMovement.SetState(FollowerState.scriptedMovement);
}
public virtual void UpdateMaterial(UnityEngine.GameObject targObj)
{
UnityEngine.Material targMaterial=null;
UnityEngine.Material targFinMaterial=null;
UnityEngine.Material targGlowMaterial=null;
UnityEngine.Color targParticlesColor=new UnityEngine.Color();
// Any other followerType leaves the targets null and the colour default.
switch(followerType)
{
case FollowerType.follower:
targMaterial = materials[0];
targFinMaterial = finMaterials[0];
targGlowMaterial = glowMaterials[0];
targParticlesColor = particleColors[0];
break;
case FollowerType.antifollower:
targMaterial = materials[1];
targFinMaterial = finMaterials[1];
targGlowMaterial = glowMaterials[1];
targParticlesColor = particleColors[1];
break;
}
FollowerModelUpdater modelUpdater = (FollowerModelUpdater)targObj.GetComponentInChildren(typeof(FollowerModelUpdater));
modelUpdater.UpdateMaterial(targMaterial,targFinMaterial);
// Uses sharedMaterial, which swaps the asset reference for this renderer rather than creating a
// per-object copy.
renderer.sharedMaterial = targMaterial;
if(glowRenderer_ForMaterialUpdate != null && targGlowMaterial != null)
glowRenderer_ForMaterialUpdate.sharedMaterial = targGlowMaterial;
CustomObjectGenerator generator = (CustomObjectGenerator)GetComponentInChildren(typeof(CustomObjectGenerator));
if(generator != null)
	generator.particlesColor = targParticlesColor;
UnityEngine.ParticleSystem trailParticles = (UnityEngine.ParticleSystem)GetComponentInChildren(typeof(UnityEngine.ParticleSystem));
if(trailParticles != null)
	trailParticles.startColor = targParticlesColor;
HealthController healthController = (HealthController)GetComponent(typeof(HealthController));
healthController.SetParticlesColor(targParticlesColor);
LevelController levelController = (LevelController)GetComponent(typeof(LevelController));
levelController.SetParticlesColor(targParticlesColor);
}
/// <summary>
/// A follower bites only while FollowersAttackingEnabled is true, and an antifollower only while
/// AntifollowersAttackingEnabled is true. A follower with its flag off fails the antifollower check
/// and gets false.
/// </summary>
public virtual bool AttackingEnabled()
{
bool res = followerType == FollowerType.follower;
if(res)
	res = GlobalUpdater.FollowersAttackingEnabled();
if(!res)
{
	res = followerType == FollowerType.antifollower;
	if(res)
		res = GlobalUpdater.AntifollowersAttackingEnabled();
}
return res;
}
public virtual void SetAppropriateTag()
{
switch(followerType)
{
case FollowerType.follower:
tag = "Follower";
enemyTags = new string[] {"Antifollower","Cocon","Antihero","Egg","Food","Web"};
break;
case FollowerType.antifollower:
tag = "Antifollower";
enemyTags = new string[] {"Follower","Hero","Egg","Food","Web"};
break;
}
}
public virtual void OnCollisionEnter( UnityEngine.Collision collision)
{
// Targets other than followers and antifollowers pass right away and so bypass the cooldown.
// Swarm-against-swarm contacts must wait until minTimeBetweenAttacks has passed since the last
// bite.
if(enabled)
if(collision.transform.tag != "Follower" && collision.transform.tag != "Antifollower" || lastAttackTime + minTimeBetweenAttacks < UnityEngine.Time.time)
	Bite(collision);
}
public virtual void OnCollisionStay( UnityEngine.Collision collision)
{
if(enabled)
if(collision.transform.tag != "Follower" && collision.transform.tag != "Antifollower" || lastAttackTime + minTimeBetweenAttacks < UnityEngine.Time.time)
Bite(collision);
}
public virtual void Bite( UnityEngine.Collision collision)
{
if(!AttackingEnabled())
return;
bool canAttack = false;
if(enemyTags == null)
	return;
foreach( string targTag in enemyTags)
if(collision.transform.tag == targTag)
{
	canAttack = true;
	break;
}
if(canAttack)
if(UnityEngine.Vector3.Angle(myTransform.up,collision.transform.position-myTransform.position) <= 90)
{
// Stamps the cooldown before the health check, so a bite on an object without a HealthController
// still starts the cooldown.
lastAttackTime = UnityEngine.Time.time;
HealthController healthController = (HealthController)collision.transform.GetComponent(typeof(HealthController));
if(healthController != null)
{
	UnityEngine.AudioClip biteSound = biteSounds[UnityEngine.Random.Range(0,biteSounds.Length)];
	// The sound plays only when this creature is visible on screen, and damage is applied either
	// way.
	if(renderer.isVisible && biteSound != null)
		UnityEngine.AudioSource.PlayClipAtPoint(biteSound,myTransform.position);
	healthController.ApplyDamage(damage,myTransform,0.42f);
}
}
}
public virtual void SetDamage( int dmg)
{
damage = dmg;
}
public virtual void SetType( FollowerType fType,  bool isEvilizing)
{
// Unregisters while followerType still holds the old side, because the global follower list is
// only left when the old type was follower.
GlobalUpdater.UnregisterFollower(myTransform);
if(followerType == FollowerType.follower)
	FollowersGeneratorManager.UnregisterFollower_Global(myTransform);
followerType = fType;
// Passes true so Init keeps the current facing and only updates the tag, enemies, materials and
// particles for the new side.
Init(true);
GlobalUpdater.RegisterFollower(myTransform,followerType == FollowerType.antifollower);
}
}
