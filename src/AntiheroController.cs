/*
 * Declares an empty component with no fields or methods of its own.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[Serializable]
public class AntiheroController : MonoBehaviour {
}
