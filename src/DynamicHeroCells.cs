/*
 * Spawns and tracks a set of cell objects for this hero, one per entry of cells, each a separate
 * object placed at the hero and linked back to it. GenerateHeroCells builds the first numCellsNow
 * cells, on Start or after deserialization. AddNextCell and RemoveLastCell grow or shrink the set
 * by one at the end. After each change the cells are relinked so that each one repels the next,
 * wrapping around. Enabling, disabling and destroying this component are passed on to the cells.
 */
using System;
using UnityEngine;

[Serializable]
public class DynamicHeroCells : MonoBehaviour 
{
	[DoNotSerialize] public GameObject cellPrefab;
	[DoNotSerialize] public GameObject cellAddedEffect;
	[DoNotSerialize] public GameObject cellRemovedEffect;
	/// <summary>
	/// Per-cell settings: when y is positive, x and y give the scale range. z moves the spawn
	/// depth, so z = 5 gives -0.55 - 0.1 = -0.65 relative to the hero.
	/// </summary>
	[DoNotSerialize] public Vector3[] cells;
	
	/// <summary>
	/// Count of cells spawned so far, and also the index that the next AddNextCell fills.
	/// </summary>
	public int numCellsNow;
	
	private Transform[] allCells;

	public virtual void Start()
	{
	    // While a saved level is loading, OnDeserialized builds the cells instead, so they are not
	    // created twice.
	    if (LevelSerializer.IsDeserializing) return;
        GenerateHeroCells();
	}

    public virtual void OnDeserialized()
    {
        GenerateHeroCells();
    }
	
	public virtual void GenerateHeroCells()
	{
		// Sized for every configured cell, but only the first numCellsNow slots are filled here;
		// the rest stay null until AddNextCell fills them.
		allCells = new Transform[cells.Length];
		for (var i = 0; i < Mathf.Min(numCellsNow, cells.Length); ++i)
		{
			allCells[i] = ((GameObject)Instantiate(cellPrefab, transform.position + new Vector3(0, 0, -0.55f - cells[i].z/50), Quaternion.identity)).transform;
			
			((HeroHeadCell)allCells[i].GetComponent(typeof(HeroHeadCell))).SetHero(transform);
			if (cells[i].y > 0) ((HeroHeadCell)allCells[i].GetComponent(typeof(HeroHeadCell))).SetScaleRange(new Vector2(cells[i].x, cells[i].y));

            // Cells start at zero scale, and their scale range is multiplied by the hero's x scale
            // so that the cells match a scaled hero.
            allCells[i].localScale = Vector3.zero;
			((HeroHeadCell)allCells[i].GetComponent(typeof(HeroHeadCell))).scaleRange = ((HeroHeadCell)allCells[i].GetComponent(typeof(HeroHeadCell))).scaleRange * transform.localScale.x;
		}
		
		ReinitCellRepels();
	}

    public virtual void AddNextCell()
	{
        if (numCellsNow >= cells.Length) return;
		if (allCells == null) allCells = new Transform[cells.Length];
        allCells[numCellsNow] = ((GameObject)Instantiate(cellPrefab, transform.position + new Vector3(0, 0, -0.55f - cells[numCellsNow].z / 50), Quaternion.identity)).transform;

		((HeroHeadCell)allCells[numCellsNow].GetComponent(typeof(HeroHeadCell))).SetHero(transform);
		if (cells[numCellsNow].y > 0) ((HeroHeadCell)allCells[numCellsNow].GetComponent(typeof(HeroHeadCell))).SetScaleRange(new Vector2(cells[numCellsNow].x, cells[numCellsNow].y));

        allCells[numCellsNow].localScale = Vector3.zero;
		((HeroHeadCell)allCells[numCellsNow].GetComponent(typeof(HeroHeadCell))).scaleRange = ((HeroHeadCell)allCells[numCellsNow].GetComponent(typeof(HeroHeadCell))).scaleRange * transform.localScale.x;

		// The effect appears at the new cell's position before the count moves on to the next
		// slot.
		if (cellAddedEffect != null) Instantiate(cellAddedEffect, allCells[numCellsNow].position, allCells[numCellsNow].rotation);
			
        ++numCellsNow;
		
		ReinitCellRepels();
	}
	
    public virtual void RemoveLastCell()
    {
        if (numCellsNow == 0) return;
        // Decrementing first makes numCellsNow the index of the last live cell, which is then
        // destroyed.
        --numCellsNow;

        if (cellRemovedEffect != null && allCells != null) Instantiate(cellRemovedEffect, allCells[numCellsNow].position, allCells[numCellsNow].rotation);

        if (allCells != null)
        {
            if (allCells[numCellsNow] == null) return;
            Destroy(allCells[numCellsNow].gameObject);
        }
            
        ReinitCellRepels();
    }
	
	public virtual void ReinitCellRepels()
	{
		// Cell i repels cell (i + 1) mod numCellsNow, which closes the ring: with 3 cells the
		// links are 0→1, 1→2 and 2→0.
		for (var i = 0; i < Mathf.Min(numCellsNow, cells.Length); ++i)
			((HeroHeadCell)allCells[i].GetComponent(typeof(HeroHeadCell))).SetRepelNeighbours(allCells[(i + 1) % numCellsNow]);
	}
	
	public virtual void Rescale(float targetScale)
	{
		if (allCells == null || allCells.Length == 0) return;
		
		// The factor is relative to the hero's current x scale: a target of 2 at scale 1 doubles
		// each cell's scale range.
		float scale = targetScale / transform.localScale.x;
		
		foreach (var cell in allCells)
		{
			if (cell == null) continue;
			
			var cellHHcell = (HeroHeadCell)cell.GetComponent(typeof(HeroHeadCell));

			cellHHcell.scaleRange = cellHHcell.scaleRange * scale;
		}
	}
	
	/// <summary>
	/// Cells are spawned without a parent, so this method shows them and OnDisable hides them to
	/// keep them in step with the hero.
	/// </summary>
	public virtual void OnEnable()
	{
		if (allCells != null) foreach (var cell in allCells) 
		{
			if (cell == null) continue;
			cell.gameObject.active = true;
		}
	}

	public virtual void OnDestroy()
	{
        // Skipped while quitting; otherwise it destroys the separately spawned cells along with
        // the hero.
        if (GlobalUpdater.appIsQuitting) return;
		if (allCells != null) foreach (var cell in allCells) 
		{
			if (cell == null) continue;
			Destroy(cell.gameObject);
		}
	}
	
	public virtual void OnDisable()
	{
        if (GlobalUpdater.appIsQuitting) return;
		if (allCells != null) foreach (var cell in allCells) 
        {
            if (cell == null) continue;
            cell.gameObject.active = false;
        }
	}
}
