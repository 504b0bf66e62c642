/*
 * Shows the popup after a pet is captured and tears it down again. OnCapture opens the popup,
 * raises the zoom-in event, fills the pet info from PlayerEntityState by id and plays the success
 * timeline if one is assigned. OnPopUpClose stops the confetti, resets that timeline, raises
 * zoom-out, respawn-after-victory and return-to-world in that order, then hides the popup.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using Object = UnityEngine.Object;

public class PetTamedUI : MonoBehaviour
{
    [SerializeField]
    [NotNull]
    private UIPopup popup;

    [SerializeField]
    [NotNull]
    private PetInfoUI petInfoUi;

    [SerializeField]
    [NotNull]
    private ParticleSystemSpawnerOnEnable confettiEffectSpawner;

    [SerializeField]
    [NotNull]
    private GameEvent gameEventRespawnAfterVictory;

    [SerializeField]
    [NotNull]
    private GameEvent gameEventPetCaptureZoomIn;

    [SerializeField]
    [NotNull]
    private GameEvent gameEventPetCaptureZoomOut;
    
    [SerializeField]
    [NotNull]
    private GameEvent gameEventReturnToWorld;

    [SerializeField]
    private PlayableDirector successDirector;

    /// <summary>
    /// successDirector is optional, so every use checks that it is assigned.
    /// </summary>
    private void OnDisable()
    {
        if (successDirector)
        {
            successDirector.Reset();
        }
    }

    public void OnCapture(string petId)
    {
        popup.Show();
        gameEventPetCaptureZoomIn.Raise();
        // The pet id must already be a key in PlayerEntityState.PlayerEntities.
        petInfoUi.InitSuccessCapture(PlayerEntityState.PlayerEntities[petId]);
        
        if (successDirector)
        {
            successDirector.Play();
        }
    }

    public void OnPopUpClose()
    {
        confettiEffectSpawner.Kill();
        if (successDirector)
        {
            successDirector.Reset();
        }
        
        gameEventPetCaptureZoomOut.Raise();
        gameEventRespawnAfterVictory.Raise();
        gameEventReturnToWorld.Raise();
        
        popup.Hide();

    }
}
