using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A level script: runs its events in order, each through C_ScriptedEvent.Execute, waiting until
/// the event reports it has completed (only delays take time). Execute(true) hands the run to a
/// copy of this procedure carrying a ScriptedProcedureSaveHelper, so a checkpoint saved meanwhile
/// carries the run on. Subjects watched through ScriptedProcedure_informer_destroy start it once
/// the last of them is destroyed.
/// </summary>
[Serializable]
[AddComponentMenu("Hero/Scripted procedure")]
public class ScriptedProcedure : MonoBehaviour {
	[DoNotSerialize] public C_ScriptedEvent[] events;
	[DoNotSerialize] public bool saveAfter;
	public bool destroyAfter;
	[DoNotSerialize] public GameObject objectThatTriggeredMe;

	public virtual void Execute(bool withSaveHelper) {
		if (withSaveHelper) {
			GameObject run = new GameObject(name + "_run");
			run.transform.position = transform.position;
			run.transform.rotation = transform.rotation;
			run.AddComponent(typeof(ScriptedProcedure));
			((ScriptedProcedureSaveHelper)run.AddComponent(typeof(ScriptedProcedureSaveHelper))).Set(gameObject, this);
			return;
		}
		StartCoroutine(Run());
	}

	public virtual IEnumerator Run() {
		foreach (C_ScriptedEvent scriptedEvent in events) {
			if (scriptedEvent == null)
				continue;
			scriptedEvent.Execute(this);
			while (!scriptedEvent.Completed())
				yield return null;
		}
		if (saveAfter)
			GlobalUpdater.RequestSave();
		if (destroyAfter)
			Destroy(gameObject);
	}

	public virtual void SubjectDestroyed(ScriptedProcedure_informer_destroy informer) {
		objectThatTriggeredMe = informer.gameObject;
		foreach (ScriptedProcedure_informer_destroy other in (ScriptedProcedure_informer_destroy[])FindObjectsOfType(typeof(ScriptedProcedure_informer_destroy)))
			if (other != informer && other.responsibleScriptedProcedure == this)
				return;
		Execute(true);
	}

	public virtual void OnDestroy() {
		foreach (ScriptedProcedure_informer_destroy informer in (ScriptedProcedure_informer_destroy[])FindObjectsOfType(typeof(ScriptedProcedure_informer_destroy)))
			if (informer.responsibleScriptedProcedure == this)
				informer.PleaseDestroyYourselfAndDontInformMe();
	}
}
