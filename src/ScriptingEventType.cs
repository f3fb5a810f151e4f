/*
 * Defines the serializable event kinds that a step in a scripted sequence can choose, from delays
 * and fades to gravity, damage and level loading.
 */
using System;
using UnityEngine;

/// <summary>
/// The type of the scripting event.
/// </summary>
[Serializable]
public enum ScriptingEventType
{
	/// <summary>
	/// Values count up from zero in declaration order, and Unity saves enum fields by number, so
	/// reordering members changes what saved steps do.
	/// </summary>
	delay,
	instantiateObject,
	fadeIn,
	fadeOut,
	startScriptedProcedure,
	assignMovement,
	activateAll,
	deactivateAll,
	activateFollowers,
	deactivateFollowers,
	openGates,
	closeGates,
	disableAllColliders,
	enableAttacking,
	disableAttacking,
	enableControls,
	disableControls,
	fixCamera,
	freeCamera,
	cutsceneOn,
	cutsceneOff,
	rezoom,
	playSound,
	assignGuardAreaToFollowers,
	destroyAll,
	rescale,
	relocate,
	loadNextLevel,
	enableGravity,
	disableGravity,
	fadeSound,
	addHeroCell,
	removeHeroCell,
	shakeCamera,
	shakeHero,
	enableEmissions,
	disableEmissions,
	changeAIMode,
	enableGravityInWholeHierarchy,
	applyDamage,
	playExternalSound,
	loadCheckpoint,
	shrinkTentacles,
	enableBuddyBehavior,
	disableBuddyBehavior,
	executeExternalEvent,
	/// <summary>
	/// Adding new kinds after this member keeps the existing values.
	/// </summary>
	enterTunnel,
}
