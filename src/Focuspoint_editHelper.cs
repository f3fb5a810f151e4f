/*
 * Sizes and draws editor gizmos for a Focuspoint, and only while editing. Start disables it in
 * play mode, and Update also returns early there. Each radius is read as a percentage of
 * maxCamAltitude.
 */
using UnityEngine;
using System;

[Serializable]
[RequireComponent(typeof(Focuspoint))]
[ExecuteInEditMode]
[AddComponentMenu("Hero/Waypoint edit helper")]
public class Focuspoint_editHelper : MonoBehaviour{
	
	private float maxCamAltitude;		// determines how big our radius field becomes
	
	public Focuspoint_editHelper (){
		// determines how big our radius field becomes
		maxCamAltitude = 15;
	}

	// Use this for initialization
	public virtual void  Start (){
	
		if(Application.isPlaying){
			enabled = false;	// not required during play phase
		}	
	}
	
	public virtual void  Update (){
	
		if(Application.isPlaying){
			return;
		}
		
		Focuspoint focS = (Focuspoint) GetComponent(typeof(Focuspoint));
		
		// The scale is the diameter of the larger radius. For example, with zoomRadius 40 and
		// dragRadius 60, 60 × 15 / 100 = 9, so the scale is 18 on every axis.
		transform.localScale = 2* Vector3.one * Mathf.Max(focS.zoomRadius, focS.dragRadius) * maxCamAltitude/100;
	}
	
	// these only work when selected
	public virtual void OnDrawGizmosSelected (){
		Focuspoint focS = (Focuspoint) GetComponent(typeof(Focuspoint));
		
	   
	   Gizmos.color = new Color(1,1,1,.2F);			// allow us to see BG pattern
	   // The faint inner sphere shrinks the zoom radius by zoomStrength as a percentage. With
	   // zoomRadius 40 and zoomStrength 50, 40 × 15 / 100 = 6, and 6 × 0.5 = 3.
	   Gizmos.DrawWireSphere (transform.position, focS.zoomRadius*maxCamAltitude/100*(focS.zoomStrength/100f));
	   
	   Gizmos.color = new Color(1,1,1,.6F);			// allow us to see BG pattern
	   Gizmos.DrawWireSphere (transform.position, focS.zoomRadius*maxCamAltitude/100);
	   
	   Gizmos.color = new Color(1,.25F,1,.5F);			// allow us to see BG pattern
	   // The drag sphere is drawn in magenta so it stands apart from the two white zoom spheres.
	   Gizmos.DrawWireSphere (transform.position, focS.dragRadius*maxCamAltitude/100);
	   
	}
}
