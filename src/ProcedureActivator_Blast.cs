/*
 * Runs each procedure in its list, passing true to each one, whenever Execute is called.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Hero/Procedure activator - Blast")]
public partial class ProcedureActivator_Blast : MonoBehaviour
{
    [DoNotSerialize] public ScriptedProcedure[] scriptedProceduresToExecute;
    /// <summary>
    /// The default list holds a single slot, which stays null until it is assigned.
    /// </summary>
    public ProcedureActivator_Blast() { scriptedProceduresToExecute = new ScriptedProcedure[1]; }

    public virtual void Execute()
    {
        foreach(ScriptedProcedure scriptedProcedureToExecute in scriptedProceduresToExecute)
        {
            scriptedProcedureToExecute.Execute(true);
        }
    }
}
