/*
 * In the editor, previews a barrier as a straight line from this object to the barrier's end
 * point. The start and end widths are averages over the barrier's width array. In play mode the
 * component removes itself.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
[RequireComponent(typeof(Barrier))]
[AddComponentMenu("Hero/Barrier edit helper")]
[ExecuteInEditMode]
public class Barrier_editHelper : MonoBehaviour {

    public virtual void Start()
    {
        if (Application.isPlaying) Destroy(this); 
    }

	public virtual void Update () {
		if(Application.isPlaying) return;
		Barrier b = (Barrier)GetComponent(typeof(Barrier));
		
		LineRenderer lr = (LineRenderer)GetComponent(typeof(LineRenderer));
		lr.sharedMaterial = renderer.sharedMaterial;
		lr.useWorldSpace = true;
		lr.SetVertexCount(2);
		lr.SetPosition(0, transform.position);
		lr.SetPosition(1, b.endPoint.position);
		if(b.width.Length == 3)
			lr.SetWidth((b.width[0]+b.width[1])/2, (b.width[1]+b.width[2])/2);
		else if(b.width.Length <= 2)
			lr.SetWidth(b.width[0], b.width[b.width.Length-1]);
		else
		{
			// For four or more widths the halves overlap at the middle: with five widths, left
			// averages widths 0 to 2 over 3 and right averages widths 1 to 4 over 4.
			int i = 0;
			float left=0;
			for(i=0; i <= (b.width.Length>>1); i++) left += b.width[i];
			left /= (b.width.Length>>1)+1;
			float right=0;
			for(i=(b.width.Length>>1)-1; i<b.width.Length; i++) right += b.width[i];
			right /= (b.width.Length-(b.width.Length>>1))+1;
			lr.SetWidth(left, right);
		}
	}
}
