/*
 * Tells the owning ScriptedProcedure when this component is destroyed, unless the procedure
 * requested it, the app is quitting, or a level is deserialising.
 */
using UnityEngine;

[System.Serializable]
public class ScriptedProcedure_informer_destroy : MonoBehaviour {

	public ScriptedProcedure responsibleScriptedProcedure;
	private bool destroyedByParent;

	public virtual void OnDestroy() {
		// we destroyed by parent
		if(destroyedByParent || GlobalUpdater.appIsQuitting || responsibleScriptedProcedure==null || LevelSerializer.IsDeserializing)return;
		responsibleScriptedProcedure.SubjectDestroyed(this);
	}
	
	public virtual void PleaseDestroyYourselfAndDontInformMe() {
		// The flag is set before Destroy so OnDestroy skips the callback.
		destroyedByParent=true;
		Destroy(this);
	}
}
