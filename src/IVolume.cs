using UnityEngine;

/// <summary>
/// Leaving out the argument gives LocationType.Ground, which is the enum's zero value.
/// </summary>
public interface IVolume
{
    /// <summary>
    /// Returns the transforms position.
    /// </summary>
    /// <param name="locationType">Variation of position. For instance, LocationType.Ground returns the position where the transform touches the ground. It assumes the position y coordinates 0 is where the feet should touch the ground.</param>
    Vector3 GetPosition(LocationType locationType = LocationType.Ground);
}
