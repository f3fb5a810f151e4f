/*
 * On Start, a coroutine runs the target procedure again and again, and after each run it waits a
 * random time between interval.x and interval.y seconds.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Procedure activator - Periodic")]
public partial class ProcedureActivator_Periodic : MonoBehaviour
{
    [DoNotSerialize] public ScriptedProcedure targetProcedure;
    [DoNotSerialize] public int numRepetitions;
    [DoNotSerialize] public Vector2 interval;
    [SerializeThis] private int timesAlreadyExecuted;

    public ProcedureActivator_Periodic()
    {
        interval = new Vector2(5, 5);
    }

    public virtual void Start()
    {
        StartCoroutine(PeriodicExecution());
    }

    public virtual IEnumerator PeriodicExecution()
    {
        // The first run happens only after the end of the first frame.
        yield return new WaitForEndOfFrame();

        // A numRepetitions of zero or less repeats forever; 3 gives exactly three runs, counted in
        // timesAlreadyExecuted.
        while (numRepetitions <= 0 || timesAlreadyExecuted < numRepetitions)
        {
            targetProcedure.Execute(true);
            yield return new WaitForSeconds(UnityEngine.Random.Range(interval.x, interval.y));
            // The counter rises only after the wait, so the last run still waits out its interval
            // before the loop ends.
            timesAlreadyExecuted++;
        }
    }
}
