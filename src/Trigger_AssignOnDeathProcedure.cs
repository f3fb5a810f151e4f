/*
 * On any trigger entry, stores procedure as the target HealthController's procedureAfterDeath,
 * replacing any earlier value.
 */
using UnityEngine;

[System.Serializable]
public class Trigger_AssignOnDeathProcedure : MonoBehaviour {

[DoNotSerialize]
public HealthController targetHealthController;
[DoNotSerialize]
public ScriptedProcedure procedure;

public void OnTriggerEnter( Collider col ) {
	if( targetHealthController == null )
		return;
	
	targetHealthController.procedureAfterDeath = procedure;
}
}
