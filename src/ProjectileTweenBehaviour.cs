using System;

/// <summary>
/// Settings of a projectile flight: how far it bends away from the straight line.
/// </summary>
[Serializable]
public class ProjectileTweenBehaviour
{
    public float MaxBend;
}
