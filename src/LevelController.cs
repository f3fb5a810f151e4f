/*
 * Tracks a character's experience and level, and copies the stats for that level into sibling
 * components. Awake and OnDeserialized both call Init, which finds the "Head" and "Misc" children
 * and then runs CompleteUpdate. CompleteUpdate reads every per-level table at index actualLevel-1
 * and sets health, damage, model, collider radius and tail. IncreaseExp adds experience and calls
 * IncreaseLevel in a loop; each call spends a threshold, raises the level, reapplies the stats and
 * plays effects.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Hero/Level controller")]
public class LevelController : MonoBehaviour {
     /// <summary>
     /// Levels start at 1, and every table below is read at actualLevel-1, so actualLevel must stay
     /// between 1 and the table lengths.
     /// </summary>
     public int actualLevel = 1;
	 [System.NonSerialized]
	 public static int maxLevel = 6;
	
	 [DoNotSerialize]
     public  int[] expForNextLevel = new int[6]{3,5,7,9,12,15};
	 [DoNotSerialize]
     public  int[] maxHealth = new int[6]{3,5,7,9,12,15};
	 [DoNotSerialize]
	 public  float[] autohealValue = new float[]{1,1.33f,1.66f,2,2.33f,2.66f};
	 [DoNotSerialize]
     public  int[] damage = new int[]{1,1,2,3,4,5};
	 [DoNotSerialize]
     public  int[] numExpToKiller = new int[]{1,2,3,4,5,7};
	
	 [DoNotSerialize]
     public  float[] colliderRadius = new float[]{0.4f,0.45f,0.50f,0.55f,0.60f,0.65f};
	
	 [DoNotSerialize]
     public  GameObject[] models_head = new GameObject[6];
	 [DoNotSerialize]
     public  GameObject[] models_misc = new GameObject[6];
	
	 [DoNotSerialize]
	 public  Mesh[] model_previewMesh = new Mesh[6];
	
	 [DoNotSerialize]
     public  float[] tailPointsDistance = new float[]{.15f,.15f,.15f,.15f,.15f,.15f};
	 [DoNotSerialize]
     public  float[] tailAmplitude = new float[]{.3f,.3f,.3f,.35f,.35f,.35f};
	 [DoNotSerialize]
     public  float[] tailOffset = new float[]{.2f,.2f,.2f,.2f,.2f,.2f};
	 [DoNotSerialize]
     public  float[] tailWidth = new float[]{.25f,.25f,.25f,.25f,.25f,.25f};
	
	 [DoNotSerialize]
	 public  GameObject levelUpPrefab;
	 [DoNotSerialize]
	 public  AudioClip levelUpSound;
	
	 [DoNotSerialize]
	 public  bool doNotOverrideHealth;
	
	/// <summary>
	/// Experience gained within the current level; leftover experience stays here after a level-up.
	/// </summary>
	private int actualExp;
	
	private Transform head;
	private Transform misc;
	
	private Color particlesColor = new Color(.5f,.5f,.5f,1);
	
	
	public void Awake(){
		Init();
	}
	
	public void OnDeserialized(){
		Init();
	}
	
	
	public void Init() {
		// These lookups must come before CompleteUpdate, because UpdateModel uses head and misc.
		head = transform.Find("Head");
		misc = transform.Find("Misc");
		CompleteUpdate();
	}
	
	public void IncreaseExp(int exp){
		actualExp += exp;
		// Example: at level 1 with 0 experience, IncreaseExp(9) gives 9 ≥ 3, so level 2 with 6
		// left; then 6 ≥ 5, so level 3 with 1 left; then 1 < 7 stops. At maxLevel the loop ends
		// and experience keeps building up.
		while(actualExp >= expForNextLevel[actualLevel-1] && actualLevel < maxLevel && actualLevel < expForNextLevel.Length)
			IncreaseLevel();
	}
	
	public void IncreaseLevel() {
		// The threshold is subtracted before the level goes up, so the index is the threshold that
		// was just passed.
		actualExp -= expForNextLevel[actualLevel-1];
		actualLevel++;
		CompleteUpdate();
		
		if(levelUpPrefab!=null){
			var levelUpEffect = (GameObject)Instantiate(levelUpPrefab, transform.position, transform.rotation);
			((ParticleSystem)levelUpEffect.GetComponent(typeof(ParticleSystem))).startColor = particlesColor;
			levelUpEffect.transform.parent = transform;
		}
			
		if(levelUpSound!=null)
			AudioSource.PlayClipAtPoint(levelUpSound, transform.position);
	}
	
	public void CompleteUpdate() {
	
		var fController = (FollowerController)GetComponent(typeof(FollowerController));
		var hController = (HealthController)GetComponent(typeof(HealthController));
		
		if(hController!=null){
			// With doNotOverrideHealth set, health values stay as they are, but the experience
			// reward and glow scale still follow the level.
			if(!doNotOverrideHealth){
				hController.SetMaxHealth(maxHealth[actualLevel-1]);
				hController.startHealth = hController.maxHealth;
				hController.autohealValue = autohealValue[actualLevel-1];
				hController.Heal();
			}
			
			hController.SetNumExpToKiller(numExpToKiller[actualLevel-1]);
			// Example: at level 1 the glow scale is 0.4 * 3 = 1.2.
			hController.followerGlowMaxScale = colliderRadius[actualLevel-1]*3;
		}
		
		if(fController!=null){
			fController.SetDamage(damage[actualLevel-1]);
		}else{
			if(GetComponent(typeof(FollowerController_Player))!=null){
				((FollowerController_Player)GetComponent(typeof(FollowerController_Player))).SetDamage(damage[actualLevel-1]);
			}
		}
		
		UpdateModel(fController);
		UpdateCollider();
		UpdateTail();
	}
	
	public void UpdateModel ( FollowerController fCtr){
	
		// In play mode the child models are destroyed and created again; outside play mode only
		// the preview mesh is swapped.
		if(Application.isPlaying){
			// GetComponentsInChildren also returns head itself, so it is skipped to keep the
			// anchor.
			foreach(Transform m in head.GetComponentsInChildren<Transform>()){
				if(m == head)
					continue;
				Destroy(m.gameObject);
			}
			
			foreach(Transform m in misc.GetComponentsInChildren<Transform>()){
				if(m == misc)
					continue;
				Destroy(m.gameObject);
			}
			
			var headModel = (GameObject)Instantiate(models_head[actualLevel-1], transform.position, head.rotation);
			headModel.transform.parent = head;
			
			if(fCtr!=null)
				fCtr.UpdateMaterial(headModel);
			else{
				if(GetComponent(typeof (FollowerController_Player))!=null)
					((FollowerController_Player)GetComponent(typeof (FollowerController_Player))).UpdateMaterial(headModel);
			}
			
			if(models_misc[actualLevel-1]!=null)
				( (GameObject)Instantiate(models_misc[actualLevel-1], transform.position, transform.rotation) ).transform.parent = misc;
				
		}else{
			
			( (MeshFilter)head.GetComponentInChildren(typeof(MeshFilter)) ).mesh = model_previewMesh[actualLevel-1];
			
			// Outside play mode both controllers are updated if present, while the play-mode
			// branch picks only one.
			if(fCtr!=null)
				fCtr.UpdateMaterial(gameObject);
			if(GetComponent(typeof (FollowerController_Player))!=null)
				((FollowerController_Player)GetComponent(typeof (FollowerController_Player))).UpdateMaterial(gameObject);
			
		}
	}
	
	public void UpdateCollider () {
		( (SphereCollider)GetComponentInChildren( typeof(SphereCollider) ) ).radius = colliderRadius[actualLevel-1];
	}
	
	public void UpdateTail (){
		
		var tail = ((FollowerTail2)GetComponentInChildren(typeof(FollowerTail2)));
		
		if(tail != null){
	    		tail.tailPointsDistance = tailPointsDistance[actualLevel-1];
	    		tail.waveAmplitude = tailAmplitude[actualLevel-1];
	    		tail.tailOffset = tailOffset[actualLevel-1];
	    		tail.SetWidth(tailWidth[actualLevel-1]);
		}
	}
	
	public void SetActualLevel ( int actL  ){
		actualLevel = actL;
		CompleteUpdate();
		
		// Only objects with a FollowerController are refilled here, to the maxHealth they already
		// have; this also runs when doNotOverrideHealth skipped the heal.
		if( GetComponent(typeof (FollowerController))!=null){
		    var healthController = (HealthController)GetComponent(typeof (HealthController));			
			healthController.startHealth = healthController.maxHealth;
			healthController.Heal();
		}
		
	}
	
	/// <summary>
	/// The colour is used only by the next level-up effect.
	/// </summary>
	public void SetParticlesColor ( Color col  ){
		particlesColor = col;
	}
}
