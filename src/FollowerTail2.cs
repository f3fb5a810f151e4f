/*
 * Keeps a chain of points trailing the follower and feeds them each frame to the
 * CustomLineRenderer, pushing each inner vertex sideways by a sine wave so the tail waves. Init
 * must run before the other methods, and SetEnabled and SetWidth call it themselves when its state
 * is missing. Update speeds up the wave phase with the follower's speed relative to its maximum.
 * It then drags each point to within tailPointsDistance of the one before it and turns the
 * transform toward the head of the tail.
 */
using System;

[Serializable]
[UnityEngine.RequireComponent(typeof(CustomLineRenderer))]
[UnityEngine.AddComponentMenu("Hero/Follower tail 2")]
[UnityEngine.RequireComponent(typeof(FollowerMovement))]

public class FollowerTail2 : UnityEngine.MonoBehaviour
{
    [DoNotSerialize] public float tailPointsDistance = 0.15f;
    [DoNotSerialize] public float waveAmplitude = 0.3f;
    [DoNotSerialize] public float tailOffset = 0.2f;
    [DoNotSerialize] public float[] tailWidthMultiplier = new float[] { 1.0f, 0.0f };

    private float numPoints = 10.0f;
    private float waveSpeed = 35.0f;
    private float wavePhaseShift = 0.6f;
    private CustomLineRenderer lineRenderer;
    private float wavePhase;
    private float maxSpeedSq;
    private FollowerMovement followerMovement;

    private UnityEngine.Vector3[] tailPointPos;
    private UnityEngine.Transform myTransform;

    public virtual void Start()
    {
        Init();
    }

    public virtual void Init()
    {
        myTransform = transform;

        lineRenderer = GetComponent(typeof(CustomLineRenderer)) as CustomLineRenderer;
        lineRenderer.SetVertexCount((int)numPoints);
        lineRenderer.useWorldSpace = true;
        // The array holds one more point than the renderer has vertices, so the last vertex can
        // still use tailPointPos[i + 1] when finding its perpendicular.
        tailPointPos = new UnityEngine.Vector3[(int)numPoints + 1];
        for (int i = 0; i < (numPoints + 1); i++)
        {
            tailPointPos[i] = transform.position - (transform.up * (i * tailPointsDistance));
        }

        // Each tail starts at a random phase in [0, π) plus a fixed offset of 0.6 * 10 * 5 = 30
        // radians.
        wavePhase = UnityEngine.Random.Range(0, UnityEngine.Mathf.PI) + wavePhaseShift * numPoints * 5;

        followerMovement = GetComponent(typeof(FollowerMovement)) as FollowerMovement;
        maxSpeedSq = followerMovement.GetMaxSpeedSq();
    }

    public virtual void SetEnabled(bool enabled)
    {
        if (lineRenderer == null || tailPointPos == null)
            Init();

        for (int i = 0; i < numPoints + 1; i++)
        {
            if (enabled)
            {
                tailPointPos[i] = myTransform.position - (myTransform.up * (i * tailPointsDistance + tailOffset));
            }
            else
            {
                // When disabled, the points form a straight local-space line below the origin:
                // point 2 is at y = -0.3 - 0.2 = -0.5.
                tailPointPos[i] = new UnityEngine.Vector3(0.0f, (-i * tailPointsDistance) - tailOffset, 0.0f);
            }
        }

        lineRenderer.useWorldSpace = enabled;
        lineRenderer.SetPosition_Prepare();
        lineRenderer.SetPosition_WithoutGoniometry(0, tailPointPos[0]);
        for (int i = 1; i < numPoints; i++)
        {
            // Rotates the segment from point i-1 to point i+1 by 90° in XY. It is left
            // unnormalized, so for a straight chain its length is 0.3.
            var normalizedPos = new UnityEngine.Vector3(
                (tailPointPos[i - 1].y - tailPointPos[i + 1].y),
                (tailPointPos[i + 1].x - tailPointPos[i - 1].x), 0.0f);
            // The sway grows with i / numPoints, so vertex 0 stays put and vertex 9 swings with
            // 0.9 of waveAmplitude.
            lineRenderer.SetPosition_WithoutGoniometry(i, tailPointPos[i] + normalizedPos * (i / numPoints) * MyMath.Sin(wavePhase - wavePhaseShift * i) * waveAmplitude);
        }

        // Disabling the component stops Update from moving the chain.
        this.enabled = enabled;
        lineRenderer.enabled = enabled;
        lineRenderer.UpdateMesh();
    }

    public virtual void Update()
    {
        var myUp = myTransform.up;
        // Square root of the speed ratio, times 1.3. At full speed the phase advances 35 * (1.3 *
        // 4 + 0.1) = 185.5 rad/s, and at rest 3.5 rad/s.
        var speedFactor = UnityEngine.Mathf.Sqrt(followerMovement.GetActualSpeedSq() / maxSpeedSq) * 1.3f;
        wavePhase += waveSpeed * UnityEngine.Time.deltaTime * (speedFactor * 4 + 0.1f);
        var pos = myTransform.position - myUp * tailOffset;
        tailPointPos[0] = pos;

        lineRenderer.SetPosition_Prepare();
        lineRenderer.SetPosition_WithoutGoniometry(0, tailPointPos[0]);

        UnityEngine.Vector3 normalizedPos = UnityEngine.Vector3.zero;

        int i;
        for (i = 1; i < numPoints; i++)
        {
            // Point i+1 still holds its previous-frame position here, because it is updated later
            // in the loop.
            normalizedPos.x = (tailPointPos[i - 1].y - tailPointPos[i + 1].y);
            normalizedPos.y = (tailPointPos[i + 1].x - tailPointPos[i - 1].x);
            normalizedPos.Normalize();

            pos -= myUp * tailPointsDistance;
            // A point farther than tailPointsDistance from its predecessor is pulled back to that
            // distance, while a closer one stays where it is, so the chain trails like a rope.
            tailPointPos[i] = tailPointPos[i - 1] + UnityEngine.Vector3.ClampMagnitude(tailPointPos[i] - tailPointPos[i - 1], tailPointsDistance);
            lineRenderer.SetPosition_WithoutGoniometry(i, tailPointPos[i] + normalizedPos * (i / numPoints) * MyMath.Sin(wavePhase - wavePhaseShift * i) * waveAmplitude);
        }
        pos -= myUp * tailPointsDistance;
        // After the loop, i equals numPoints, so the extra point is placed exactly
        // tailPointsDistance past the last vertex, along its previous direction.
        tailPointPos[i] = tailPointPos[(int)(numPoints - 1)] + UnityEngine.Vector3.Normalize((tailPointPos[(int)numPoints] - tailPointPos[(int)(numPoints - 1)])) * tailPointsDistance;

        // Turns the character halfway toward the direction from point 1 to point 0.
        myTransform.up = UnityEngine.Vector3.Lerp(myUp, (tailPointPos[0] - tailPointPos[1]), 0.5f);

    }

    public virtual void SetWidth(float w)
    {
        if (lineRenderer == null)
            Init();

        // Scales every entry by w, so with the default {1, 0} and w = 2 the renderer gets {2, 0}.
        var multipliers = new float[tailWidthMultiplier.Length];
        for (int i = 0; i < multipliers.Length; ++i)
            multipliers[i] = w * tailWidthMultiplier[i];

        lineRenderer.SetWidth(multipliers);
    }

    public virtual void Main()
    {
    }
}
