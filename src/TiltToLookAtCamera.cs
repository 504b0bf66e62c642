/*
 * Holds one tilt value, t, which the inspector wraps into the range -5 to 5.
 */
using JetBrains.Annotations;

using Sirenix.OdinInspector;

using UnityEngine;

public class TiltToLookAtCamera : MonoBehaviour
{
    [Wrap(-5, 5)]
    public float t = 1f;
}
