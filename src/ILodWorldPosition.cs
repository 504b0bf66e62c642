/*
 * Contract for objects that may report a world position; the result is nullable, so callers must
 * handle having no position.
 */
using System;
using UnityEngine;

public interface ILodWorldPosition
{
    Nullable<Vector3> GetWorldPosition();
}
