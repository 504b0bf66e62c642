/*
 * Drives one ability button for the AbilitySimulation handed in through SetAbility. Mana changes
 * from the matching mana visual queue a progress-fill tween and charge effects as non-blocking
 * UI-lane commands and recompute CanCast, whose setter raises the allow or disallow event only on
 * a real change. Board allow and disallow game events scale the button and its particles and
 * toggle its overlays, while click, long press and release cast the ability or show and hide the
 * tooltip. A target request from the simulation dims the board and highlights valid cells until
 * the request ends.
 */
using System.Collections;
using System.Collections.Generic;
using CommandLibrary;
using DG.Tweening;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class Ability : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private Image abilityImage;
    [NotNull]
    [SerializeField]
    private Image progressImage;
    [NotNull]
    [SerializeField]
    private RectTransformRegistry rectTransformRegistry;
    [NotNull]
    [SerializeField]
    private Button button;
    [NotNull]
    [SerializeField]
    private ParticleSystem chargeFx;
    [NotNull]
    [SerializeField]
    private ParticleSystem fullChargeFx;
    [SerializeField]
    private UnityEvent onAllowCasting = new UnityEvent();

    [SerializeField]
    private UnityEvent onDisallowCasting = new UnityEvent();
    [NotNull]
    [SerializeField]
    private Canvas canvas;
    [NotNull]
    [SerializeField]
    private ToolTip toolTip;
    [NotNull]
    [SerializeField]
    private Image cancelCastImage;
    [NotNull]
    [SerializeField]
    private Image disabledImage;
    [NotNull]
    [SerializeField]
    private Image disableIcon;
    [NotNull]
    [SerializeField]
    private Image disableOverlay;
    [NotNull]
    [SerializeField]
    private GameEvent gameEventBoardAllowMove;
    [NotNull]
    [SerializeField]
    private GameEvent gameEventBoardDisallowMove;
    [NotNull]
    [SerializeField]
    public ManaScriptableObject manaColor;

    /// <summary>
    /// Set by SetAbility; the mana, board and input handlers all dereference it, so SetAbility has
    /// to run before those events arrive.
    /// </summary>
    private AbilitySimulation ability;
    private bool canCast;

    /// <summary>
    /// abilitySubscriptions is reset on each SetAbility so a new simulation drops the old one's
    /// observers; all three groups are cleared in OnDisable.
    /// </summary>
    private readonly CompositeDisposable abilitySubscriptions = new CompositeDisposable();
    private readonly CompositeDisposable boardSubscriptions = new CompositeDisposable();

    private readonly CompositeDisposable inputSubscriptions = new CompositeDisposable();

    [NotNull]
    [SerializeField]
    private ObservablePointerTrigger inputTrigger;

    public AbilityScriptableObject AbilityScript => ability.AbilityScript;
    public UnityEvent OnAllowCasting => onAllowCasting ?? (onAllowCasting = new UnityEvent());

    public UnityEvent OnDisallowCasting => onDisallowCasting ?? (onDisallowCasting = new UnityEvent());

    public bool CanCast
    {
        get => canCast;
        set
        {
            // Events fire only on a change: setting true twice in a row raises onAllowCasting
            // once.
            if (canCast != value)
            {
                canCast = value;
                if (CanCast)
                {
                    onAllowCasting.Invoke();
                }
                else
                {
                    onDisallowCasting.Invoke();
                }
            }
        }
    }

    void OnEnable()
    {
        // Board subscriptions are rebuilt on every enable and dropped in OnDisable, so a disabled
        // button ignores board move events.
        boardSubscriptions.Clear();
        gameEventBoardAllowMove.Event.AsObservable().Subscribe(_ => OnBoardAllowMove()).AddTo(boardSubscriptions);
        gameEventBoardDisallowMove.Event.AsObservable().Subscribe(_ => OnBoardDisallowMove()).AddTo(boardSubscriptions);

        inputTrigger.OnClickAsObservable().Subscribe(_ => OnClick()).AddTo(inputSubscriptions);
        inputTrigger.OnLongPressAsObservable().Subscribe(_ => OnLongPress()).AddTo(inputSubscriptions);
        inputTrigger.OnPointerUpAsObservable().Subscribe(_ => OnPressUp()).AddTo(inputSubscriptions);

        // Starts full; OnManaUpdate tweens it toward the share of the cost still missing.
        progressImage.fillAmount = 1;
        fullChargeFx.Stop();

        // Cached per enable so the board move handlers can scale every particle system on this
        // object and its children.
        particles = GetComponentsInChildren<ParticleSystem>();
    }

    void OnDisable()
    {
        boardSubscriptions.Clear();
        abilitySubscriptions.Clear();
        inputSubscriptions.Clear();
    }

    void OnManaUpdate(int mana)
    {
        // Fill is the missing share of the cost: mana 3 of cost 5 gives 1 - 0.6 = 0.4, mana 7 is
        // clamped to 5 and gives 0, and negative mana gives 1.
        var endManaUpdate = 1.0f - Mathf.Clamp(mana,0,ability.Cost) / (float)ability.Cost;
        // Casting needs both an interactable game store and enough mana.
        CanCast = Boot.Instance.GameStore.IsInteractable() && ability.HasManaToCast();
        Boot.Instance.VisualSystem.AddNonBlocking(
            Commands.DOTween(
                new Commands.CommandDoTween(() => DOTween.To(
                    () => progressImage.fillAmount,
                    x => progressImage.fillAmount = x,
                    endManaUpdate,
                    0.5f))),CommandPlayback.Lane.UI);
        // The check sits inside the queued action, so IsEnabled is read when the command runs,
        // against the mana value captured for this update.
        Boot.Instance.VisualSystem.AddNonBlocking(Commands.Do(() =>
        {
            if (mana > 0 && ability.IsEnabled)
            {
                chargeFx.Play();
            }
        }),CommandPlayback.Lane.UI);
    }

    public void SetAbility(AbilitySimulation abilitySimulation)
    {
        ability = abilitySimulation;
        abilityImage.sprite = ability.AbilityScript.SkillIcon;
        abilitySubscriptions.Clear();

        var manaVisual = Boot.Instance.GameStore.GetManaVisual(ability.AbilityScript.Mana);
        manaVisual.OnManaChanged
            .AsObservable()
            .Subscribe(OnManaUpdate).AddTo(abilitySubscriptions);
        // Applies the current mana at once so the fill and CanCast are right before the first
        // change event.
        OnManaUpdate(manaVisual.Mana);

        ability.OnRequestTargetChanged
            .AsObservable()
            .Subscribe(OnRequestTarget).AddTo(abilitySubscriptions);

        ability.OnEnabledChanged
            .AsObservable()
            .Subscribe(AbilityEnabledChanged).AddTo(abilitySubscriptions);

        var rectTransform = transform.rectTransform();
        // Registers this button under its mana, replacing any earlier entry for the same mana.
        rectTransformRegistry.AbilityRectTransform[ability.AbilityScript.Mana] = rectTransform; 

        TintParticleSystem(fullChargeFx, manaVisual.ManaScript.Color);
        TintParticleSystem(chargeFx,manaVisual.ManaScript.Color);
    }

    /// <summary>
    /// Without a TintParticle component on the system, this only logs an error and leaves the
    /// colour unchanged.
    /// </summary>
    static void TintParticleSystem(ParticleSystem pSystem,Color color)
    {
        var tintParticle = pSystem.GetComponent<TintParticle>();
        if (tintParticle != null)
        {
            tintParticle.SetParticleSystemStartColor(color);
        }
        else
        {
            Debug.LogError("Can't tint particle system");
        }
    }

    void OnRequestTarget(bool requestingTarget)
    {
        // While targeting, the canvas overrides sorting and both effect hierarchies move to a
        // fixed sorting layer; ending the request restores layer ID 0.
        canvas.overrideSorting = requestingTarget;
        int sortingLayerId = requestingTarget ? 1086727619 : 0;
        SetParticleSystemSortingLayer(fullChargeFx,sortingLayerId);
        SetParticleSystemSortingLayer(chargeFx,sortingLayerId);
        // Disabling the button and input trigger keeps clicks and long presses from reaching this
        // button during targeting.
        button.enabled = !requestingTarget;
        inputTrigger.enabled = !requestingTarget;
        cancelCastImage.enabled = requestingTarget;
        
        // Casting can drop mana below the cost, so the full-charge effect stops here once it is no
        // longer earned.
        if(!ability.HasManaToCast())
        {
            fullChargeFx.Stop();
        }

        if (requestingTarget)
        {
            StartCoroutine(HighlightValidTargets(ability.GetValidPositions()));
        }
        else
        {
            StartCoroutine(UnHighlight());
        }
    }

    /// <summary>
    /// Waits for the board to finish dimming before highlighting the given positions.
    /// </summary>
    public IEnumerator HighlightValidTargets(List<Vector2Int> positions)
    {
        yield return Boot.Instance.GameStore.VisualController.BoardVisual.DoDim();
        yield return Boot.Instance.GameStore.VisualController.BoardVisual.HighlightPositions(positions);
    }
    
    public IEnumerator UnHighlight()
    {
        Boot.Instance.GameStore.VisualController.BoardVisual.UnHighlight();
        yield return Boot.Instance.GameStore.VisualController.BoardVisual.DoUndim();
        
    }
    
    void AbilityEnabledChanged(bool isEnabled)
    {
        disabledImage.gameObject.SetActive(!isEnabled);
    }

    /// <summary>
    /// Recurses only into direct children that carry a ParticleSystem; a child without one is
    /// skipped along with everything below it.
    /// </summary>
    void SetParticleSystemSortingLayer(ParticleSystem particleSystem, int sortingLayerId)
    {
        var particleRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();
        particleRenderer.sortingLayerID = sortingLayerId;

        foreach (Transform child in particleRenderer.transform)
        {
            var particle = child.GetComponent<ParticleSystem>();
            if (particle != null)
            {
                SetParticleSystemSortingLayer(particle, sortingLayerId);
            }
        }
    }

    /// <summary>
    /// Odin's Button attribute exposes this method as an inspector button.
    /// </summary>
    [Button]
    public void ShowToolTip()
    {
        toolTip.ShowText(ability.AbilityScript.AbilityName, ability.AbilityScript.AbilityDescription,"");
        toolTip.SetTargetPosition(transform.rectTransform());
    }

    public void OnClick()
    {
        if (CanCast && ability.IsEnabled)
        {
            // After the cast the selected gem is cleared, and the full-charge effect stops if the
            // remaining mana no longer covers the cost.
            Boot.Instance.GameStore.board.CastAbility(ability);
            Boot.Instance.GameStore.boardControl.ClearSelectedGem();
            if (!ability.HasManaToCast())
            {
                fullChargeFx.Stop();
            }
        }
    }

    public void OnLongPress()
    {
        ShowToolTip();
    }

    public void OnPressUp()
    {
        toolTip.Hide();
    }

    void OnBoardAllowMove()
    {
        // CanCast is only raised here when mana suffices; otherwise it keeps the false set by
        // OnBoardDisallowMove.
        if (ability.HasManaToCast())
        {
            CanCast = true;
        }
        transform.DOScale(enableScale, scaleDuration);
        foreach (var child in particles)
        {
            child.transform.DOScale(enableScale, scaleDuration);
        }

        disableIcon.enabled = false;
        // The button stays disabled unless the ability both has mana and is enabled.
        if (ability.HasManaToCast() && ability.IsEnabled)
        {
            fullChargeFx.Play();
            button.enabled = true;
        }
        disableOverlay.enabled = false;
    }

    /// <summary>
    /// Disallowed moves shrink the button and particles to 0.85 of full size; allowed moves tween
    /// back to 1, both over 0.15 seconds.
    /// </summary>
    private const float scaleDuration = 0.15f;
    readonly Vector3 enableScale = Vector3.one;
    readonly Vector3 disableScale = Vector3.one * 0.85f;

    void OnBoardDisallowMove()
    {
        // Disallowing board moves always blocks casting and the button, regardless of mana.
        CanCast = false;
        transform.DOScale(disableScale, scaleDuration);
        foreach (var child in particles)
        {
            child.transform.DOScale(disableScale, scaleDuration);
        }

        disableIcon.enabled = true;
        fullChargeFx.Stop();
        button.enabled = false;

        disableOverlay.enabled = true;
    }
    
    private ParticleSystem[] particles;
}
