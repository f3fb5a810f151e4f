/*
 * Spins the object about its Z axis at speed degrees per second, 10 by default, scaled by frame
 * time.
 */
using System;
using UnityEngine;

[Serializable]
public partial class Rorate : MonoBehaviour
{
    [DoNotSerialize] public float speed;

    public Rorate()
    {
        speed = 10;
    }

    public virtual void Update()
    {
        transform.eulerAngles = (transform.eulerAngles + Vector3.forward * speed * Time.deltaTime);
    }
}
