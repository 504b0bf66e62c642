using UnityEngine;

/// <summary>
/// Base of the scene components that drive the world simulation.
/// </summary>
public abstract class AbstractSimulation : MonoBehaviour
{
}
