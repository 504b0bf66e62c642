/*
 * Drives the on-board look of one gem: sprites, countdown, multiplier, chain, burning effects,
 * highlight depth and selection. SetGemVisual binds the view to a GemVisual, replays its current
 * tags and subscribes to its change streams. Those subscriptions live in compositeDisposable and
 * are dropped on rebind or disable. Most state changes are queued as commands on
 * Boot.Instance.VisualSystem instead of being applied immediately. Effect objects come from
 * PoolManager, and Kill returns the burning effects, burn animations and the view itself to the
 * pool.
 */
using System;
using UniRx;
using Sirenix.OdinInspector;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.Serialization;

public class GemView : MonoBehaviour
{
    /// <summary>
    /// Holds the subscriptions made in SetGemVisual. Clearing it stops this view reacting to a gem
    /// it no longer shows.
    /// </summary>
    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

    public GemVisual GemVisual { get { return gemVisual; } }
    public Sprite Icon { get { return spriteRenderer.sprite; } }

    public bool Highlighted { get { return highlighted; } }

    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private SpriteRenderer tileSelector;
    [SerializeField] private TextMeshPro countdownText;
    [SerializeField, NotNull] private GameObject multiplier;
    [SerializeField, NotNull] private TextMeshPro multiplierText;
    [SerializeField, NotNull] private GameObject burningFxPrefab;
    [SerializeField, NotNull] private GameObject intenseBurningFxPrefab;
    [SerializeField, NotNull] private GameObject onBurnAnimPrefab;
    [SerializeField, NotNull] private GameObject onIntenseBurnAnimPrefab;
    [SerializeField, NotNull] private GameObject convertSlimePrefab;
    [SerializeField] private GameObject onCreateAnimPrefab;
    [SerializeField] private GameObject health0AnimPrefab;
    [SerializeField] private GameObject health1AnimPrefab;
    [SerializeField] private GameObject health2AnimPrefab;
    [SerializeField] private GameObject health3AnimPrefab;
    [SerializeField] private GameObject destroyFxAnimPrefab;
    [SerializeField] private SpriteRenderer chainSprite;
    [SerializeField] private Sprite chain1;
    [SerializeField] private Sprite chain2;
    [SerializeField] private Sprite chain3;
    [SerializeField] private Sprite health0;
    [SerializeField] private Sprite health1;
    [SerializeField] private Sprite health2;
    [SerializeField] private Sprite health3;
    [SerializeField] private float onBurnFxDuration;

    /// <summary>
    /// Z offsets for effect objects. The burning fx and burn animations use them as local z under
    /// the gem; the others are added to the gem's world z.
    /// </summary>
    private const float burningFxDepth = 0.025f;
    private const float intenseBurningFxDepth = 0.025f;
    private const float onBurnAnimDepth = 0.1f;
    private const float onIntenseBurnAnimDepth = 0.1f;
    private const float onCreateAnimDepth = -0.1f;
    private const float health0AnimDepth = -0.1f;
    private const float health1AnimDepth = -0.1f;
    private const float health2AnimDepth = -0.1f;
    private const float health3AnimDepth = -0.1f;
    private const float destroyFxAnimDepth = -0.1f;

    [FormerlySerializedAs("playableDirector")]
    [SerializeField] private PlayableDirector passiveEffectDirector;
    [SerializeField] private PlayableDirector createGemDirector;
    [SerializeField] private TimelineAsset createGemTimeline;
    [SerializeField] private TimelineAsset createGemLeftTimeline;
    [SerializeField] private TimelineAsset createGemRightTimeline;
    [SerializeField] private TimelineAsset createGemUpTimeline;
    [SerializeField] private TimelineAsset createGemDownTimeline;
    [SerializeField] private PlayableDirector hintDirector;
    [SerializeField] private SpriteRenderer disabledSpriteRenderer;

    private bool selected = false;
    private bool highlighted = false;
    private PlayableDirector playableDirector;
    private GameObject gemVisualGameObject;
    private GemVisual gemVisual;
    private Transform layer0;
    private Transform layer1;
    private Transform layer2;
    private Transform layer3;
    private Transform layerBlock;
    /// <summary>
    /// Z the gem had before OnHighlight moved it, restored by OnUnhighlight.
    /// </summary>
    private float previousDepthOffset;
    /// <summary>
    /// Highlighted gems sit this far below layerBlock's z. With layerBlock at z 2, the gem moves to
    /// z -3.
    /// </summary>
    private const float highlightDepthOffset = 5f;

    /// <summary>
    /// Burning fx are children of this view and exist while their tag is on. Burn animations are
    /// reused once spawned.
    /// </summary>
    private FxGem burningFx;
    private FxGem intenseBurningFx;
    private GemFxAnimation onBurnAnim;
    private GemFxAnimation onIntenseBurnAnim;
    private GemFxAnimation convertSlimeAnim;

    private void Awake()
    {
        if (spriteRenderer != null)
        {
            // With VisibleOutsideMask, these renderers are hidden wherever a sprite mask covers
            // them and drawn everywhere else.
            spriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
        }
        if(chainSprite != null)
        {
            chainSprite.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
        }
        if (disabledSpriteRenderer != null)
        {
            disabledSpriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
        }
        // Director on the gem object itself, which PlayAnimation plays when the gem is selected.
        playableDirector = GetComponent<PlayableDirector>();
    }

    private void OnDisable()
    {
        //Using gameObject.SetActive(false); to make it invisible instead of renderer.enabled
        //because TMP_Text updates their Material when disabled if not using .SetActive(false)
        if (countdownText != null)
        {
            countdownText.gameObject.SetActive(false);
        }
        multiplier.SetActive(false);
        if (hintDirector != null)
        {
            hintDirector.Reset();
        }
        if (createGemDirector != null)
        {
            createGemDirector.Reset();
        }

        // Disabling drops all subscriptions, so a re-enabled view stays silent until SetGemVisual
        // binds it again.
        compositeDisposable.Clear();
    }

    public void SetGemVisual(GemVisual gem, Transform layer0, Transform layer1, Transform layer2, Transform layer3, Transform layerBlock)
    {
        gemVisual = gem;
        // Flags are reset because Kill returns this view to the pool, so it may still carry state
        // from the gem it showed before.
        selected = false;
        highlighted = false;
        this.layer0 = layer0;
        this.layer1 = layer1;
        this.layer2 = layer2;
        this.layer3 = layer3;
        this.layerBlock = layerBlock;

        // Tags already on the gem are replayed through OnTagAdded, so the view matches the gem's
        // current state before it starts listening for changes.
        foreach (var gemTag in gem.GemTags)
        {
            OnTagAdded(gemTag);
        }

        // The badge shows only for multipliers above 1. A multiplier of 3 shows "3", while 1 or 0
        // hides the badge.
        if (gemVisual.GemMultiplier > 1)
        {
            multiplier.SetActive(true);
            multiplierText.text = $"{gemVisual.GemMultiplier}";
        }
        else
        {
            multiplier.SetActive(false);
        }

        SetChainHealth(gem.ChainHealth);
        SetCountdownText(gem.CountDown);
        SetIsGemEnabled(gem.IsEnabled);

        // Clearing before subscribing ensures the view never listens to two gems at once when it
        // is rebound.
        compositeDisposable.Clear();
        gemVisual.OnCountdownChanged.AsObservable().Subscribe(SetCountdownText).AddTo(compositeDisposable);
        gemVisual.OnChainHealthChanged.AsObservable().Subscribe(SetChainHealth).AddTo(compositeDisposable);
        gemVisual.OnGemHealthChanged.AsObservable().Subscribe(SetGemHealthFx).AddTo(compositeDisposable);
        gemVisual.OnTagAdded.AsObservable().Subscribe(OnTagAdded).AddTo(compositeDisposable);
        gemVisual.OnTagRemoved.AsObservable().Subscribe(OnTagRemoved).AddTo(compositeDisposable);
        gemVisual.OnGemEnabledChanged.AsObservable().Subscribe(SetIsGemEnabled).AddTo(compositeDisposable);
    }

    public void OnCreate(GemCreationDirection creationDirection)
    {
        // A fresh local is passed, so every call spawns a new creation animation that this view
        // does not keep track of.
        GemFxAnimation fxAnimation = null;
        CreateGemFxAnim(onCreateAnimPrefab, ref fxAnimation, onCreateAnimDepth);

        fxAnimation?.Play();

        if (createGemDirector != null)
        {
            // Each direction picks its own timeline. Any value outside the listed cases falls back
            // to the undirected one.
            switch(creationDirection)
            {
                case GemCreationDirection.NoDirection:
                    createGemDirector.Play(createGemTimeline);
                    break;
                case GemCreationDirection.Left:
                    createGemDirector.Play(createGemLeftTimeline);
                    break;
                case GemCreationDirection.Right:
                    createGemDirector.Play(createGemRightTimeline);
                    break;
                case GemCreationDirection.Up:
                    createGemDirector.Play(createGemUpTimeline);
                    break;
                case GemCreationDirection.Down:
                    createGemDirector.Play(createGemDownTimeline);
                    break;
                default:
                    createGemDirector.Play(createGemTimeline);
                    break;
            }
        }
    }

    public void OnTriggerPassive()
    {
        if (passiveEffectDirector != null)
        {
            // Queued on VisualSystem as a blocking timeline command over the Gems and Abilities
            // lanes rather than played at once. Views without a passive director skip it.
            Boot.Instance.VisualSystem.AddBlocking(
                        CommandLibrary.Commands.DOTimeline(passiveEffectDirector),
                        CommandPlayback.Lane.Gems, CommandPlayback.Lane.Abilities);
        }
    }

    public void OnTriggerHint()
    {
        hintDirector.Play();
    }

    public void OnHighlight()
    {
        // Repeat calls return early so previousDepthOffset keeps the original z instead of the
        // already highlighted one.
        if (highlighted)
        {
            return;
        }

        highlighted = true;

        var gemPosition = transform.position;
        previousDepthOffset = gemPosition.z;
        // Depth is taken from layerBlock, so SetGemVisual must have run first.
        gemPosition.z = layerBlock.position.z - highlightDepthOffset;
        transform.position = gemPosition;
    }

    public void OnUnhighlight()
    {
        // Without a prior highlight there is no saved z, so unhighlighting is ignored.
        if (!highlighted)
        {
            return;
        }

        highlighted = false;

        var gemPosition = transform.position;
        gemPosition.z = previousDepthOffset;
        transform.position = gemPosition;
    }

    public void SetIsGemEnabled(bool isEnabled)
    {
        disabledSpriteRenderer.gameObject.SetActive(!isEnabled);
    }

    public void SetCountdownText(int countdown)
    {
        // The update is queued and applied only when VisualSystem runs the command. A countdown of
        // 0 hides the text; any other value, negatives included, shows it.
        Boot.Instance.VisualSystem.AddNonBlocking(CommandLibrary.Commands.Do(() =>
        {
            if (countdownText != null)
            {
                //Using gameObject.SetActive(false); to make it invisible instead of renderer.enabled
                //because TMP_Text updates their Material when disabled if not using .SetActive(false)
                countdownText.gameObject.SetActive(countdown != 0);
                countdownText.text = countdown.ToString();
            }
        }));
    }

    private void OnTagAdded(GemTag gemTag)
    {
        if (gemTag == GemTag.BurningNormal)
        {
            // Spawned once per view as a child centred on the gem. Later BurningNormal tags reuse it.
            if (burningFx == null)
            {
                burningFx = PoolManager.Spawn(burningFxPrefab.transform, transform).GetComponent<FxGem>();
                Vector3 localPosition = burningFx.transform.localPosition;
                localPosition.x = 0.0f;
                localPosition.y = 0.0f;
                localPosition.z = burningFxDepth;
                burningFx.transform.localPosition = localPosition;
            }

            // The burn animation is spawned as a child only on the first burning tag, and later
            // tags replay the same one.
            CreateGemFxAnim(onBurnAnimPrefab, ref onBurnAnim, onBurnAnimDepth, false);
            ShowBurning(burningFx, onBurnAnim);
        }
        else if (gemTag == GemTag.BurningHigh)
        {
            // Same once-per-view spawn as the normal burn, using the intense prefab and depth.
            if (intenseBurningFx == null)
            {
                intenseBurningFx = PoolManager.Spawn(intenseBurningFxPrefab.transform, transform).GetComponent<FxGem>();
                Vector3 localPosition = intenseBurningFx.transform.localPosition;
                localPosition.x = 0.0f;
                localPosition.y = 0.0f;
                localPosition.z = intenseBurningFxDepth;
                intenseBurningFx.transform.localPosition = localPosition;
            }

            CreateGemFxAnim(onIntenseBurnAnimPrefab, ref onIntenseBurnAnim, onIntenseBurnAnimDepth, false);
            ShowBurning(intenseBurningFx, onIntenseBurnAnim);
        }
        else if (gemTag == GemTag.SlimePetCreatedFrom)
        {
            // Both slime tags highlight the gem. Only SlimePetCreatedTo passes OnUnhighlight to
            // Play, so a gem tagged SlimePetCreatedFrom stays highlighted until another call
            // lowers it.
            CreateGemFxAnim(convertSlimePrefab, ref convertSlimeAnim, onCreateAnimDepth);
            OnHighlight();
            convertSlimeAnim?.Play();
        }
        else if (gemTag == GemTag.SlimePetCreatedTo)
        {
            CreateGemFxAnim(convertSlimePrefab, ref convertSlimeAnim, onCreateAnimDepth);
            OnHighlight();
            convertSlimeAnim?.Play(true, OnUnhighlight);
        }
        else if (gemTag == GemTag.Highlighted)
        {
            OnHighlight();
        }
    }

    private void OnTagRemoved(GemTag gemTag)
    {
        if (gemTag == GemTag.BurningHigh)
        {
            // Assumes the matching add already spawned intenseBurningFx. The field is cleared so the
            // next add spawns a new one, and Kill does not despawn this one again.
            HideBurning(intenseBurningFx.gameObject);
            intenseBurningFx = null;
        }
        else if (gemTag == GemTag.BurningNormal)
        {
            // Removing BurningNormal works like BurningHigh: the fx is despawned later through the
            // visual queue, and the field is freed now.
            HideBurning(burningFx.gameObject);
            burningFx = null;
        }
        else if (gemTag == GemTag.Highlighted)
        {
            OnUnhighlight();
        }
    }

    private void HideBurning(GameObject fx)
    {
        // Despawn is deferred to the visual queue instead of happening at removal time. The
        // captured fx is set to null, so running the delegate again skips the despawn.
        Boot.Instance.VisualSystem.AddNonBlocking(delegate (ref double deltaTime)
        {
            if (fx != null)
            {
                PoolManager.Despawn(fx.transform);
                fx = null;
            }

            return true;
        });
    }

    private void ShowBurning(FxGem fx, GemFxAnimation fxAnimation)
    {
        // Plays the fx and its animation, then moves this gem under layer3 while keeping its local
        // transform values. It then waits onBurnFxDuration seconds, all as one blocking sequence
        // on the Gems lane.
        Boot.Instance.VisualSystem.AddBlocking(
            CommandLibrary.Commands.Sequence(new CommandLibrary.CommandDelegate[] {
                CommandLibrary.Commands.Do(() => 
                {
                    fx?.Play();
                    fxAnimation?.Play(false);
                    transform.SetParent(layer3, false);
                }),
                CommandLibrary.Commands.WaitForSeconds(onBurnFxDuration),
            }),
            CommandPlayback.Lane.Gems, CommandPlayback.Lane.Gems);
    }

    public void SetChainHealth(int chainHealthValue)
    {
        Boot.Instance.VisualSystem.AddNonBlocking(delegate (ref double deltaTime)
        {
            if (chainSprite != null)
            {
                // Values of 3 or more all use chain3, so 5 shows the same as 3. A value of 0 or
                // below clears the sprite to show no chain.
                if (chainHealthValue >= 3)
                {
                    chainSprite.sprite = chain3;
                }
                else
                {
                    switch (chainHealthValue)
                    {
                        case 1:
                            chainSprite.sprite = chain1;
                            break;
                        case 2:
                            chainSprite.sprite = chain2;
                            break;
                        default:
                            chainSprite.sprite = null; //no chain
                            break;
                    }
                }
            }

            return true;
        });
    }

    public void SetGemHealthFx(int gemHealthValue)
    {
        Boot.Instance.VisualSystem.AddNonBlocking(delegate (ref double deltaTime)
        {
            if (spriteRenderer != null)
            {
                // Each call spawns a new one-shot animation from the pool at the gem's z plus the
                // depth, and does not track it afterwards.
                GemFxAnimation fxAnimation = null;

                if (gemHealthValue >= 3)
                {
                    // A level without an assigned sprite keeps the current sprite but still plays
                    // its animation.
                    if (health3)
                    {
                        spriteRenderer.sprite = health3;
                    }
                    CreateGemFxAnim(health3AnimPrefab, ref fxAnimation, health3AnimDepth);
                    fxAnimation?.Play();
                }
                else if (gemHealthValue == 2)
                {
                    if (health2)
                    {
                        spriteRenderer.sprite = health2;
                    }
                    CreateGemFxAnim(health2AnimPrefab, ref fxAnimation, health2AnimDepth);
                    fxAnimation?.Play();
                }
                else if (gemHealthValue == 1)
                {
                    if (health1)
                    {
                        spriteRenderer.sprite = health1;
                    }
                    CreateGemFxAnim(health1AnimPrefab, ref fxAnimation, health1AnimDepth);
                    fxAnimation?.Play();
                }
                else if (gemHealthValue == 0)
                {
                    if (health0)
                    {
                        spriteRenderer.sprite = health0;
                    }
                    CreateGemFxAnim(health0AnimPrefab, ref fxAnimation, health0AnimDepth);
                    fxAnimation?.Play();
                }
                else if ( gemHealthValue < 0 )
                {
                    CreateGemFxAnim(destroyFxAnimPrefab, ref fxAnimation, destroyFxAnimDepth);
                    fxAnimation?.Play();
                }
            }

            return true;
        });
    }

    public void OnGemSelect()
    {
        // Selecting toggles, so a second select on the same gem deselects it, while unselect
        // always clears.
        selected = !selected;
        PlayAnimation();
    }

    public void OnGemUnselect()
    {
        selected = false;
        PlayAnimation();
    }

    private void PlayAnimation()
    {
        // The selector follows the flag, but the director is only started here, never stopped.
        tileSelector.enabled = selected;

        if (selected)
        {
            playableDirector?.Play();
        }
    }

    public void Kill()
    {
        // Burning fx and burn animations are despawned and their fields cleared before the view
        // itself, so a reused view starts without them.
        if (burningFx != null)
        {
            PoolManager.Despawn(burningFx.transform);
            burningFx = null;
        }
        if (intenseBurningFx != null)
        {
            PoolManager.Despawn(intenseBurningFx.transform);
            intenseBurningFx = null;
        }
        DestroyGemFxAnim(ref onBurnAnim);
        DestroyGemFxAnim(ref onIntenseBurnAnim);

        PoolManager.Despawn(transform);
    }

    private void CreateGemFxAnim(GameObject prefab, ref GemFxAnimation gemFxAnim, float depth, bool spawnInPool = true)
    {
        // Spawns only when a prefab is assigned and the slot is empty. This is what keeps reused
        // slots such as onBurnAnim to one per view.
        if (prefab != null && gemFxAnim == null)
        {
            if (spawnInPool)
            {
                // Pool spawn sets the animation's world position: a gem at z 1 with depth -0.1
                // puts it at z 0.9.
                gemFxAnim = PoolManager.SpawnInPool(prefab.transform).GetComponent<GemFxAnimation>();
                if(gemFxAnim != null)
                {
                    var position = transform.position;
                    position.z += depth;
                    gemFxAnim.transform.transform.position = position;
                }
            }
            else
            {
                // Child spawn places the animation at local (0, 0, depth), centred on the gem and
                // moving with it.
                gemFxAnim = PoolManager.Spawn(prefab.transform, transform).GetComponent<GemFxAnimation>();
                if (gemFxAnim != null)
                {
                    Vector3 localPosition = gemFxAnim.transform.localPosition;
                    localPosition.x = 0.0f;
                    localPosition.y = 0.0f;
                    localPosition.z = depth;
                    gemFxAnim.transform.localPosition = localPosition;
                }
            }
        }
    }

    private void DestroyGemFxAnim(ref GemFxAnimation gemFxAnim)
    {
        // Null-safe, and clears the caller's field through ref so the slot can be spawned again.
        if (gemFxAnim != null)
        {
            PoolManager.Despawn(gemFxAnim.transform);
            gemFxAnim = null;
        }
    }
}
