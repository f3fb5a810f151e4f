/*
 * When executed as an external event, every cell of the target hero gets the new material.
 */
using System;
using UnityEngine;

[Serializable]
public class Level23_ReplaceCellsMaterial_ExternalEvent : AbstractExternalEvent {
	[DoNotSerialize] public HeroController targetHero;
	[DoNotSerialize] public Material newMaterial;

	public override void Execute()
    {
        foreach (var cell in targetHero.allCells)
		    cell.renderer.material = newMaterial;
	}
}
