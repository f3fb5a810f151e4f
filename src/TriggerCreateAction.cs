/*
 * Lists what a Trigger can do to its targets at start; destroying them is not an option.
 */
using System;
using UnityEngine;

[Serializable]
public enum TriggerCreateAction
{
	none,
	activateAll,
	deactivateAll,
	activateFollowers,
	deactivateFollowers,  
}
