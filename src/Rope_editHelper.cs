/*
 * In the editor only, draws the rope as a two-point LineRenderer from this object to the rope's
 * end point, using the rope's widths and this renderer's material. In play mode the component
 * destroys itself on Start.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Rope edit helper")]
[RequireComponent(typeof(Rope))]
[ExecuteInEditMode]
public partial class Rope_editHelper : MonoBehaviour
{
    public virtual void Start()
    {
        if (Application.isPlaying) Destroy(this);
    }

    public virtual void Update()
    {
        // Destroy takes effect only at the end of the frame, so Update also checks for play mode.
        if (Application.isPlaying) return;
        Rope rope = (Rope)GetComponent(typeof(Rope));
        var line = (LineRenderer)GetComponent(typeof(LineRenderer));
        line.sharedMaterial = renderer.sharedMaterial;
        line.useWorldSpace = true;
        line.SetVertexCount(2);
        line.SetPosition(0, transform.position);
        line.SetPosition(1, rope.endPoint.position);
        line.SetWidth(rope.startWidth, rope.endWidth);
    }
}
