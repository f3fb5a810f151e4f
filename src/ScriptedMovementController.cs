/*
 * Steers an object through a list of waypoints. Each frame Update checks IsAvailable; once the
 * object is near the current waypoint it records the entry time, and on later frames it switches
 * when the waypoint allows moving on. GetTargetPos and GetWaypointSpeedKoef fall back to the
 * object's own position and zero when no waypoint is usable. A null waypoints array marks the
 * route as finished or unusable, and Reinit does not restore it.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Scripted movement controller")]
public partial class ScriptedMovementController : MonoBehaviour
{
    public PreferedBehavior preferedBehavior;
    public bool cycleWaypoints;
    [DoNotSerialize] public bool stayFocusedOnTheLastWaypoint;
    public Waypoint[] waypoints;
    [SerializeThis] private int actualWaypoint;
    /// <summary>
    /// -1 means the object has not yet reached the current waypoint.
    /// </summary>
    private float timeEnteredActualWaypoint;

    public ScriptedMovementController()
    {
        preferedBehavior = PreferedBehavior.standardBehavior;
        cycleWaypoints = true;
        waypoints = new Waypoint[1];
        timeEnteredActualWaypoint = -1;
    }

    public virtual void Start()
    {
        // Start is skipped while a level is being loaded.
        if (LevelSerializer.IsDeserializing) return;

        // An empty list becomes null, which makes the controller unavailable.
        if (waypoints == null || waypoints.Length == 0) waypoints = null;
    }

    public virtual void Reinit()
    {
        actualWaypoint = 0;
        timeEnteredActualWaypoint = -1;
    }

    public virtual bool IsAvailable()
    {
        bool result;

        if (waypoints == null)
        {
            result = false;
        }
        else
        {
            int errCount = 0;

            // Null entries are skipped. After as many switches as there are waypoints, the route
            // is dropped; for example, with three cycling waypoints and a null at index 1, one
            // switch to index 2 ends the loop.
            while (waypoints != null && actualWaypoint < waypoints.Length && waypoints[actualWaypoint] == null)
            {
                SwitchToNextWaypoint();
                ++errCount;

                if (waypoints == null || errCount >= waypoints.Length)
                {
                    waypoints = null;
                    break;
                }
            }

            // A non-cycling route that has run past its last entry also ends here as null.
            if ((waypoints == null) || (actualWaypoint >= waypoints.Length) || (waypoints[actualWaypoint] == null))
            {
                waypoints = null;
                result = false;
            }
            else
                result = true;
        }

        return result;
    }

    public virtual void Update()
    {
        if (IsAvailable() && waypoints[actualWaypoint].IsNearby(transform.position))
        {
            // The first nearby frame only stores the entry time; CanMoveOn is checked from the
            // next frame on.
            if (timeEnteredActualWaypoint < 0)
                timeEnteredActualWaypoint = Time.time;
            else if (waypoints[actualWaypoint].CanMoveOn(transform.position, timeEnteredActualWaypoint))
                SwitchToNextWaypoint();
        }
    }

    public virtual Vector3 GetTargetPos()
    {
        if (!IsAvailable())
            return transform.position;
        else
            return waypoints[actualWaypoint].transform.position;
    }

    public virtual float GetWaypointSpeedKoef()
    {
        if (!IsAvailable())
            return 0;
        else
            return waypoints[actualWaypoint].speedKoef;
    }

    public virtual void SwitchToNextWaypoint()
    {
        // Cycling wraps around: with 4 waypoints, index 3 goes to 0.
        if (cycleWaypoints)
            actualWaypoint = (actualWaypoint + 1) % waypoints.Length;
        else
        {
            if (actualWaypoint < waypoints.Length - 1)
                actualWaypoint++;
            else
            {
                // The last waypoint stays current and its entry time is not reset, so CanMoveOn
                // keeps being asked every frame.
                if (stayFocusedOnTheLastWaypoint) return;
                waypoints = null;
            }
        }

        timeEnteredActualWaypoint = -1;
    }
}
