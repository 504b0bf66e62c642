/*
 * Shows a gem's tooltip once the mouse button has been held longer than showDelay, listing the
 * gem's visible effects, the enemy's chain effects when the gem still has chain health, and the
 * gem's own description. Update tracks press, release and hold time, and ShowToolTipForGem looks
 * up the gem, fills pooled rows through ShowText, then places the dialog over the gem. Chain
 * effects are re-read from the enemy's abilities on enable and whenever the enemy reference
 * changes. The tutorial variant ignores input and enables its close buttons only after a timeline
 * stops.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine.Playables;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ToolTipGem : ToolTip
{
    [SerializeField] private Transform gemEffectsToolTipEntry;
    [SerializeField] private PlayerReference enemyReference;
    [SerializeField] private FtueCollection ftueCollection;
    [SerializeField] private Button closeButton;
    [SerializeField] private Button closeFrameButton;
    [SerializeField] private float closeButtonOffsetX;
    [SerializeField] private float closeButtonOffsetY;
    [SerializeField] private PlayableDirector closeButtonAnimationDirector;

    /// <summary>
    /// Seconds the button must stay held before the tooltip appears; timeHeld must be strictly
    /// greater.
    /// </summary>
    [SerializeField] private float showDelay = 0.1f;

    private bool held;
    private float timeHeld;
    /// <summary>
    /// Gem picked by the current press; Update clears it whenever the button is not held, so
    /// SetTriggeredGemId must be called while the press is under way.
    /// </summary>
    private string triggeredGemId;

    private ChainGemEffect chainGemEffect;
    private ChainGemEffectAt chainGemEffectAt;
    /// <summary>
    /// While set, Update skips all input handling, so the tutorial tooltip closes only through
    /// Hide.
    /// </summary>
    private bool isFtueToolTip;

    /// <summary>
    /// Plane through the world origin facing along z; rays from the UI camera are intersected with
    /// it to find where the dialog goes.
    /// </summary>
    private Plane plane = new Plane(-Vector3.forward, Vector3.zero);

    /// <summary>
    /// Pooled rows currently in the dialog; CleanUpEntries despawns and clears them.
    /// </summary>
    private List<ToolTipGemEntryUi> toolTipGemEntryUis = new List<ToolTipGemEntryUi>();

    private CompositeDisposable compositeDisposable = new CompositeDisposable();

    public void SetTriggeredGemId(string gemId)
    {
        triggeredGemId = gemId;
    }

    public void ShowFtueToolTip(string gemId)
    {
        // Hiding first returns the previous gem's rows to the pool before new ones spawn.
        Hide();
        triggeredGemId = gemId;
        ShowToolTipForGem(triggeredGemId, true);
        isFtueToolTip = true;
        // Both close buttons stay disabled until the close-button timeline stops, when the stopped
        // handlers turn them back on.
        closeButton.interactable = false;
        closeFrameButton.interactable = false;
        closeButtonAnimationDirector.Play();
        closeButtonAnimationDirector.stopped += _ => closeButton.interactable = true;
        closeButtonAnimationDirector.stopped += _ => closeFrameButton.interactable = true;
    }

    private void OnDisable()
    {
        compositeDisposable?.Dispose();
        CleanUpEntries();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // A disposed CompositeDisposable disposes anything added to it at once, so each enable
        // needs a fresh one.
        compositeDisposable = new CompositeDisposable();

        SetupEffects();

        // Recomputes the chain effects whenever the enemy reference in the game store emits.
        Boot.Instance.GameStore.Enemy.Reference.Subscribe(_ =>
        {
            SetupEffects();
        }).AddTo(compositeDisposable);
    }

    private void SetupEffects()
    {
        // Each effect comes from the first ability that has one. It is null when no ability has
        // such an effect or there are no abilities.
        chainGemEffect = enemyReference.Abilities.Select(ability => ability.AbilityScript.EffectScriptable
            .OfType<ChainGemEffect>()
            .FirstOrDefault()).FirstOrDefault(effect => effect != null);

        chainGemEffectAt = enemyReference.Abilities.Select(ability => ability.AbilityScript.EffectScriptable
            .OfType<ChainGemEffectAt>()
            .FirstOrDefault()).FirstOrDefault(effect => effect != null);
    }

    /// <summary>
    /// Declared with new, so it runs only on a ToolTipGem reference; a call through a ToolTip
    /// reference reaches the base Hide alone.
    /// </summary>
    public new void Hide()
    {
        base.Hide();

        CleanUpEntries();
        // Undoes the tutorial state once: tells the FTUE collection, clears the flag and rewinds
        // the close-button timeline.
        if (isFtueToolTip)
        {
            ftueCollection.HideFtueToolTipOnGem();
            isFtueToolTip = false;
            PlayableDirectorExtension.Reset(closeButtonAnimationDirector);
        }
    }

    private void CleanUpEntries()
    {
        toolTipGemEntryUis.ForEach(entry => PoolManager.Despawn(entry.transform));
        toolTipGemEntryUis.Clear();
    }

    private void ShowText(GemSimulation gem, List<BaseEffectScriptable> effects)
    {
        // onShow fires only on the change from hidden to visible.
        if (!IsVisible)
        {
            onShow.Invoke();
        }
        IsVisible = true;
        OnShownThisFrame = true;

        // Rows go in this order: the passed effects, then the chain effects when ChainHealth > 0,
        // then the gem's name and description when GemHealth > 0.
        toolTipGemEntryUis = effects.Select(effect =>
            PoolManager.Spawn(gemEffectsToolTipEntry, dialog.transform).GetComponent<ToolTipGemEntryUi>()
            .Setup(effect.GemEffectName, effect.GemEffectDescription)).ToList();

        if (gem.ChainHealth > 0)
        {
            if (chainGemEffect != null)
            {
                toolTipGemEntryUis.Add(
                    PoolManager.Spawn(gemEffectsToolTipEntry, dialog.transform).GetComponent<ToolTipGemEntryUi>()
                        .Setup(chainGemEffect.GemEffectName, chainGemEffect.GemEffectDescription));
            }

            if (chainGemEffectAt != null)
            {
                toolTipGemEntryUis.Add(
                    PoolManager.Spawn(gemEffectsToolTipEntry, dialog.transform).GetComponent<ToolTipGemEntryUi>()
                        .Setup(chainGemEffectAt.GemEffectName, chainGemEffectAt.GemEffectDescription));
            }
        }

        if (gem.GemHealth > 0)
        {
            toolTipGemEntryUis.Add(
                PoolManager.Spawn(gemEffectsToolTipEntry, dialog.transform).GetComponent<ToolTipGemEntryUi>()
                    .Setup(gem.GemScript.GemName, gem.GemScript.GemDescription));
        }

        // Forces the layout now so the dialog corners read by ShowToolTipForGem reflect the new
        // rows.
        LayoutRebuilder.ForceRebuildLayoutImmediate(dialog.rectTransform);
    }

    private void ShowToolTipForGem(string gemId, bool ftue = false)
    {
        // An id with no simulation shows nothing.
        if (Boot.Instance.GameStore.gemSimulationState.GemSimulations.TryGetValue(gemId, out IGemSimulation gem))
        {
            GemSimulation local = (GemSimulation)gem;
            // Show the text in UI here
            var effects = local.GetAllEffects().Where(effect => !effect.IsHideText).ToList();
            // Tutorial tooltips also drop effects flagged to hide during FTUE.
            if (ftue)
            {
                effects = effects.Where(effect => !effect.IsHideTextDuringFtue).ToList();
            }
            ShowText(local, effects);
            // Show tooltip here

            var gemPos = Boot.Instance.GameStore.board.transform.TransformPoint(BoardVisual.GridPosToBoardPos(new Vector2Int(gem.Position.x, gem.Position.y)));
            // The battle camera maps the gem's world position to screen pixels, and a UI-camera
            // ray through that pixel meets the plane at the matching UI point.
            Vector2 screenPos = Singleton<CameraManager>.Instance.GetCamera(GameStateManager.eScene.Battle).WorldToScreenPoint(gemPos);
            Ray ray = Singleton<CameraManager>.Instance.UICamera.ScreenPointToRay(screenPos);
            // If the ray misses the plane, the dialog keeps its previous position.
            if (plane.Raycast(ray, out var distance))
            {
                var point = ray.GetPoint(distance);
                SetupTopToolTipUiPosition(null, point);
            }

            dialog.rectTransform().GetWorldCorners(DialogCorners);
            // Corner 2 from GetWorldCorners is top-right; the button goes there, then shifts left
            // and down by the offsets in local space.
            closeButton.rectTransform().position = DialogCorners[2];
            TemporaryVector2.x = closeButton.rectTransform().localPosition.x - closeButtonOffsetX;
            TemporaryVector2.y = closeButton.rectTransform().localPosition.y - closeButtonOffsetY;
            closeButton.rectTransform().localPosition = TemporaryVector2;
        }
    }

    private void Update()
    {
        if (isFtueToolTip)
        {
            return;
        }
        // A press starts a hold, and a release ends it and hides. Every frame without a hold also
        // hides, so the tooltip stays only while the button is down.
        if (!held && Input.GetMouseButtonDown(0))
        {
            held = true;
        }
        else if (held && Input.GetMouseButtonUp(0))
        {
            held = false;
            Hide();
        }
        else if (!held)
        {
            Hide();
        }

        // Example: with showDelay 0.1 and frames of 0.03 s, timeHeld runs 0.03, 0.06, 0.09, 0.12,
        // so the fourth frame shows it; the IsVisible check stops it spawning again on later
        // frames.
        if (held)
        {
            timeHeld += Time.deltaTime;
            if (timeHeld > showDelay && !string.IsNullOrEmpty(triggeredGemId) && !IsVisible)
            {
                ShowToolTipForGem(triggeredGemId, false);
            }
        }
        else
        {
            // Reset when not held, so each new press needs a fresh gem id.
            timeHeld = 0;
            triggeredGemId = null;
        }
    }
}
