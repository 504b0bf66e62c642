/*
 * Relays the player held by a PlayerReference to inspector-wired listeners, once on enable with
 * the current value and then on every change until disabled.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UniRx;


/// <summary>
/// Serializable subclass of the generic UnityEvent, so a PlayerEntity event can be wired in the
/// inspector.
/// </summary>
[Serializable]
public class UnityEventPlayerScriptableObject : UnityEvent<PlayerEntity>
{
}


public class PlayerReferenceListener : MonoBehaviour
{
    [SerializeField]
    private UnityEventPlayerScriptableObject onPlayerReferenceChanged = new UnityEventPlayerScriptableObject();

    [SerializeField]
    [NotNull]
    private PlayerReference playerReference;

    private IDisposable playerReferenceChanged;

    private void OnEnable()
    {
        // Drops any subscription still open, so enabling twice never leaves two handlers running.
        playerReferenceChanged?.Dispose();
        OnPlayerChanged(playerReference);
        
        // The emitted value is ignored, and the handler rereads Reference.Value instead.
        playerReferenceChanged = playerReference.Reference.Subscribe(_ =>
        {
            OnPlayerChanged(playerReference);
        });
    }

    private void OnDisable()
    {
        playerReferenceChanged?.Dispose();
    }

    private void OnPlayerChanged(PlayerReference reference)
    {
        onPlayerReferenceChanged.Invoke(reference.Reference.Value);
    }
}
