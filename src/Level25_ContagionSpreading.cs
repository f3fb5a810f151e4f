/*
 * Shows contagion spreading over the hero as an antihero's health falls. A matching black cell is
 * spawned for each white hero cell, and each frame a count driven by health switches that many
 * slots from white to black. Black cells are created on the first Update, after Start has found
 * the HeroController, and they form their own repelling ring under a separate parent object.
 */
using System;
using UnityEngine;

[Serializable]
public class Level25_ContagionSpreading : MonoBehaviour 
{
	[DoNotSerialize]public HealthController antiheroHealthController;

	private HeroController heroController;
	private HeroHeadCell[] whiteCells;
	private HeroHeadCell[] blackCells;
	private int numCells;

	public Level25_ContagionSpreading()
    {
		// This is only a default; InitBlackCells replaces it with the hero's cell count.
		numCells = 8;
    }

    public virtual void Start()
    {
        heroController = (HeroController)GetComponent(typeof(HeroController));
    }
	
	public virtual void Update()
	{
		if (blackCells == null) InitBlackCells();
		
		// The lost health fraction, offset by one health point, times numCells: with max 10,
		// health 6 and 8 cells, (1 - 5/10) * 8 = 4 black cells.
		var numBlackNow = Mathf.RoundToInt((1 - ((antiheroHealthController.actualHealth-1) / antiheroHealthController.maxHealth)) * numCells);
		
		for (var i = 0; i < numCells; ++i)
		{
			if (i < numBlackNow)
			{
				whiteCells[i].l25_enabled = false;
				blackCells[i].l25_enabled = true;
			}
			else
			{
				whiteCells[i].l25_enabled = true;
				blackCells[i].l25_enabled = false;
			}
		}
	}
	
	public virtual void InitBlackCells()
	{
		numCells = heroController.allCells.Length;
		var blackCellTransforms = new Transform[numCells];
		whiteCells = new HeroHeadCell[numCells];
		this.blackCells = new HeroHeadCell[numCells];
		var blackParent = new GameObject("HeroCells_specialBlack").transform;
		var myTransform = transform;
		
		for (var i = 0; i < blackCellTransforms.Length; ++i)
		{
			// Spawned at the same depth offset as the matching white cell and placed under one
			// shared parent.
			blackCellTransforms[i] = ((GameObject)Instantiate(heroController.cells.blackCellPrefab, myTransform.position + new Vector3(0, 0, -0.55f - heroController.cells.whiteCells[i].z/50), Quaternion.identity)).transform;
			blackCellTransforms[i].parent = blackParent;
			blackCellTransforms[i].localScale = Vector3.zero;
			
			whiteCells[i] = (HeroHeadCell)heroController.allCells[i].GetComponent(typeof(HeroHeadCell));
            blackCellTransforms[i].localScale = Vector3.zero;
			
			this.blackCells[i] = (HeroHeadCell)blackCellTransforms[i].GetComponent(typeof(HeroHeadCell));
			this.blackCells[i].scale = 0;
		    // The scale range is copied from the white cell's settings and multiplied by the
		    // hero's x scale, as is done for the white cells.
		    if (heroController.cells.whiteCells[i].y > 0) this.blackCells[i].SetScaleRange(new Vector2(heroController.cells.whiteCells[i].x, heroController.cells.whiteCells[i].y));
			this.blackCells[i].scaleRange = this.blackCells[i].scaleRange * myTransform.localScale.x;
			
			this.blackCells[i].SetHero(myTransform);
			
			// Starts disabled; Update decides which slots show black.
			this.blackCells[i].l25_enabled = false;
		}
		// Black cells repel each other in a ring, like the white ones, once all of them exist.
		for (var i = 0; i < blackCellTransforms.Length; ++i)
			this.blackCells[i].SetRepelNeighbours(blackCellTransforms[(i + 1) % blackCellTransforms.Length]);
	}
}
