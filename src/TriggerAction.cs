/*
 * Lists what a Trigger can do to its targets when something enters it.
 */
using System;
using UnityEngine;

[Serializable]
public enum TriggerAction
{
	none,
	activateAll,
	deactivateAll,
	activateFollowers,
	deactivateFollowers,
	destroyAll,
}
