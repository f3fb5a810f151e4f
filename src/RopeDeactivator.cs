/*
 * Turns a rope's hierarchy off while its renderer is off screen and back on when it becomes
 * visible. Init must run first: it stores the hierarchy and the segments, records each segment's
 * starting pose for non-barrier ropes and removes any LineRenderer. If the rope starts invisible,
 * Init may first bend it by the prewarm amounts and then deactivates it. Activate re-enables
 * everything while the segments are briefly moved back to their recorded poses. Deactivate
 * disables the hierarchy and every MonoBehaviour on the object, then enables this component again.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Rope deactivator")]
[RequireComponent(typeof(MeshRenderer))]
public partial class RopeDeactivator : MonoBehaviour
{
    [DoNotSerialize] public float prewarmGravity;
    [DoNotSerialize] public float prewarmHorizontal;

    private GameObject hierarchyToDeactivate;
    private GameObject gObject;
    private Vector3[] defaultPositions;
    private Quaternion[] defaultRotations;
    private Transform[] segments;
    private bool isBarrier;

    public virtual void Init(GameObject htd, Transform[] segs, float segmentSize, Vector3 ropeDir, bool isBarrier)
    {
        this.isBarrier = isBarrier;
        hierarchyToDeactivate = htd;
        segments = segs;
        gObject = gameObject;
        LineRenderer line = (LineRenderer)GetComponent(typeof(LineRenderer));
        if (line != null) Destroy(line);
        int i = 0;

        if (!isBarrier)
        {
            // Starting poses are kept only for non-barrier ropes; barriers never move segments
            // here or in Activate.
            defaultPositions = new Vector3[segments.Length];
            defaultRotations = new Quaternion[segments.Length];

            for (i = 0; i < segments.Length; i++)
            {
                defaultPositions[i] = segments[i].position;
                defaultRotations[i] = segments[i].rotation;
            }
        }

        if (!renderer.isVisible)
        {
            if (prewarmGravity != 0 || prewarmHorizontal != 0)
            {
                if (!isBarrier)
                {
                    // Segment i moves right by prewarmHorizontal*i*i and down by
                    // prewarmGravity*i*i; with prewarmGravity 0.1, segment 3 drops 0.9, which
                    // gives a sagging curve.
                    for (i = 1; i < segments.Length; i++)
                    {
                        segments[i].position += Vector3.right * prewarmHorizontal * i * i;
                        segments[i].position += Vector3.down * prewarmGravity * i * i;
                    }

                    // The displaced positions are copied because the next loop overwrites them
                    // while later directions still need them.
                    Vector3[] warmUpPositions = new Vector3[segments.Length];

                    for (i = 0; i < segments.Length; i++) warmUpPositions[i] = segments[i].position;

                    // The chain is rebuilt from the first segment, and each link is exactly
                    // segmentSize long along its displaced direction, so the offsets set only the
                    // shape, not the length.
                    for (i = 1; i < segments.Length; i++) segments[i].position = segments[i - 1].position + Vector3.Normalize(warmUpPositions[i] - warmUpPositions[i - 1]) * segmentSize;

                    // Each segment is turned from ropeDir to lie along the link from its
                    // predecessor; the first segment keeps its rotation.
                    for (i = 1; i < segments.Length; i++) segments[i].rotation = Quaternion.FromToRotation(ropeDir, segments[i].position - segments[i - 1].position);

                    var crLine = (CustomLineRenderer)GetComponent(typeof(CustomLineRenderer));

                    // The CustomLineRenderer gets local positions and rebuilds its mesh, so the
                    // bent shape is drawn.
                    for (i = 0; i < segments.Length; i++) crLine.SetPosition(i, segments[i].localPosition);

                    crLine.UpdateMesh();
                }
            }

            // The rope is already invisible at setup, so it is deactivated straight away.
            OnBecameInvisible();
        }
    }

    /// <summary>
    /// After loading, the rope is deactivated again if it is off screen.
    /// </summary>
    public virtual void OnDeserialized()
    {
        if (!renderer.isVisible) OnBecameInvisible();
    }

    public virtual void OnBecameVisible()
    {
        Activate();
    }

    public virtual void Activate()
    {
        // Current poses are saved and the starting poses are applied while the hierarchy turns on;
        // then the saved poses are put back, so activation happens at the starting layout but the
        // rope keeps its shape.
        Vector3[] actPoss = null;
        Quaternion[] actRots = null;
        int i = 0;
        if (!isBarrier)
        {
            actPoss = new Vector3[segments.Length];
            actRots = new Quaternion[segments.Length];

            for (i = 0; i < segments.Length; i++)
            {
                actPoss[i] = segments[i].position;
                actRots[i] = segments[i].rotation;
            }

            for (i = 0; i < segments.Length; i++)
            {
                segments[i].position = defaultPositions[i];
                segments[i].rotation = defaultRotations[i];
            }
        }

        hierarchyToDeactivate.SetActiveRecursively(true);
        gObject.active = true;

        // Undoes Deactivate by enabling every MonoBehaviour on this object.
        foreach(MonoBehaviour script in GetComponents<MonoBehaviour>())
        {
            script.enabled = true;
        }

        if (!isBarrier)
        {
            for (i = 0; i < segments.Length; i++)
            {
                segments[i].position = actPoss[i];
                segments[i].rotation = actRots[i];
            }
        }
    }

    public virtual void OnBecameInvisible()
    {
        Deactivate();
    }

    public virtual void Deactivate()
    {
        // Nothing happens while the rope is on screen or when the object is already inactive.
        if (renderer.isVisible) return;
        if (!gObject.active) return;
        Tentacle tentacle = (Tentacle)GetComponent(typeof(Tentacle));
        // If the object has a Tentacle, its DevourVictim runs before anything is switched off.
        if (tentacle != null) tentacle.DevourVictim();
        hierarchyToDeactivate.SetActiveRecursively(false);

        foreach(MonoBehaviour script in GetComponents<MonoBehaviour>())
        {
            script.enabled = false;
        }

        // The loop above also disabled this component, so it is enabled again here.
        enabled = true;
    }
}
