/*
 * Contract for objects that report whether they are alive and can be killed.
 */
using UnityEngine;

public interface IKillable
{
    bool IsAlive { get; }
    void Kill();
}
