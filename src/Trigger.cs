/*
 * Activates, deactivates or destroys a list of target objects, or switches the FollowerDeactivator
 * components beneath them. It acts once at start using triggerCreateAction, skipped while
 * LevelSerializer reports deserializing. It acts again with triggerAction when any collider
 * enters. With destroyOnTrigger set, the trigger object is destroyed after the enter action.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Trigger")]
public class Trigger : MonoBehaviour
{
	[DoNotSerialize]
	public TriggerAction triggerAction;
	[DoNotSerialize]
	public TriggerCreateAction triggerCreateAction;
	[DoNotSerialize]
	public bool destroyOnTrigger;
	[DoNotSerialize]
	public GameObject[] targets;

	public Trigger ()
	{
		triggerAction = TriggerAction.activateAll;
		triggerCreateAction = TriggerCreateAction.deactivateAll;
		destroyOnTrigger = true;
		// The list starts with one empty slot, and every action skips null entries.
		targets = new GameObject[1];
	}

	public virtual void Start ()
	{
		var tp = transform.position;
		// Flattens the trigger onto the z = 0 plane, which happens even during deserialization.
		tp.z = 0;
		transform.position = tp;
		if(LevelSerializer.IsDeserializing) return;
		OnCreateAction();
		// A trigger that has no enter action and is destroyed on entry can do nothing more, so it
		// is removed right after its start action.
		if(triggerAction == TriggerAction.none && destroyOnTrigger)
			Destroy(gameObject);
	}

	public virtual void OnTriggerEnter (Collider other)
	{
		Execute();
		// Any collider fires the action because there is no tag check.
		if(destroyOnTrigger) Destroy(gameObject);
	}

	public virtual void Execute ()
	{
		FollowerDeactivator[] fdeas = null;
		switch(triggerAction)
		{
		case TriggerAction.none:
			return;
		case TriggerAction.activateAll:
			if(targets != null && targets.Length > 0)
				foreach(var goo in targets)
			{
				if(goo == null) continue;
				// SetActiveRecursively also switches every child of the target.
				goo.SetActiveRecursively(true);
			}
			break;
		case TriggerAction.deactivateAll:
			if(targets != null && targets.Length > 0)
				foreach(var goo in targets)
			{
				if(goo == null) continue;
				goo.SetActiveRecursively(false);
			}
			break;
		case TriggerAction.activateFollowers:
			if(targets != null && targets.Length > 0)
				foreach(var goo in targets)
					{
				if(goo == null) continue;
				// Searches the target and all its descendants, so one target can switch many
				// followers.
				fdeas = goo.GetComponentsInChildren<FollowerDeactivator>();
				foreach(var fdeaS in fdeas)
					fdeaS.Activate(true);
			}
			break;
		case TriggerAction.deactivateFollowers:
			if(targets != null && targets.Length > 0)
				foreach(var goo in targets)
					{
				if(goo == null) continue;
				fdeas = goo.GetComponentsInChildren<FollowerDeactivator>();
				foreach(var fdeaS in fdeas)
					StartCoroutine(fdeaS.Deactivate(true, 0f));
			}
			break;
		case TriggerAction.destroyAll:
			if(targets != null && targets.Length > 0)
				foreach(var goo in targets)
			{
				if(goo == null) continue;
				Destroy(goo);
			}
			break;
		}
	}

	/// <summary>
	/// Offers the same actions as Execute, except that destroying targets is not available at
	/// start.
	/// </summary>
	public virtual void OnCreateAction ()
	{
		FollowerDeactivator[] fdeas = null;
		switch(triggerCreateAction)
		{
		case TriggerCreateAction.none:
			return;
		case TriggerCreateAction.activateAll:
			if(targets != null && targets.Length > 0)
				foreach(var goo in targets)
			{
				if(goo == null) continue;
				goo.SetActiveRecursively(true);
			}
			break;
		case TriggerCreateAction.deactivateAll:
			if(targets != null && targets.Length > 0)
				foreach(var goo in targets)
			{
				if(goo == null) continue;
				goo.SetActiveRecursively(false);
			}
			break;
		case TriggerCreateAction.activateFollowers:
			if(targets != null && targets.Length > 0)
				foreach(var goo in targets)
					{
				if(goo == null) continue;
				fdeas = goo.GetComponentsInChildren<FollowerDeactivator>();
				foreach(var fdeaS in fdeas)
					fdeaS.Activate(true);
			}
			break;
		case TriggerCreateAction.deactivateFollowers:
			if(targets != null && targets.Length > 0)
				foreach(var goo in targets)
					{
				if(goo == null) continue;
				fdeas = goo.GetComponentsInChildren<FollowerDeactivator>();
				foreach(var fdeaS in fdeas)
					StartCoroutine(fdeaS.Deactivate(true, 0f));
			}
			break;
		}
	}
}
