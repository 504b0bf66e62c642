/*
 * Shows a single ability badge for the player: the enabled, displayable ability closest to firing,
 * with its icon and a turns-left count. Refresh picks that ability and re-subscribes to its turn
 * and enabled events. Each of those events calls Refresh again, so the pick is re-evaluated
 * whenever one changes. Text updates and a timeline animation are queued on the visual system
 * rather than applied at once. A pointer press on the trigger opens a tooltip for the last picked
 * ability.
 */
using System;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class PlayerAbilitiesUi : MonoBehaviour {
    [Header("UI")]
    [SerializeField] [NotNull] private ToolTip toolTip;
    [SerializeField] [NotNull] private RectTransform root;
    [SerializeField] [NotNull] private PlayableDirector playableDirector;
    [SerializeField] [NotNull] private TextMeshProUGUI turnCountText;
    [SerializeField] [NotNull] private Image abilityImage;
    [SerializeField] [NotNull] private ObservablePointerTrigger pointerTrigger;

    [Header("Data")]
    [SerializeField] [NotNull] private PlayerVisual player;
    [SerializeField] private float turnCountChangedDelay;

    /// <summary>
    /// Holds the pointer subscription. OnDisable clears it, so a re-enable adds a fresh one instead
    /// of stacking handlers.
    /// </summary>
    private CompositeDisposable compositeDisposable = new CompositeDisposable();

    /// <summary>
    /// Keeps the last pick even when a later Refresh finds no candidate, so the badge and tooltip
    /// go on showing it.
    /// </summary>
    private PlayerAbilityVisual latestAbility;
    private IDisposable turnCountDisposable;
    private IDisposable abilityEnabledDisposable;
    private IDisposable playerChanged;

    private void OnEnable() {
        // Refresh runs once up front, so the badge is filled before the player reference emits
        // anything.
        Refresh();
        playerChanged?.Dispose();
        playerChanged = player.Reference
        .Subscribe(_ => {
            Refresh();
        });

        pointerTrigger.OnPointerDownAsObservable()
        .Subscribe(_ => {
            ShowToolTip();
        })
        .AddTo(compositeDisposable);
    }

    private void OnDisable() {
        playerChanged?.Dispose();
        turnCountDisposable?.Dispose();
        abilityEnabledDisposable?.Dispose();
        compositeDisposable.Clear();
    }

    private void Refresh() {
        // Ordering by turns remaining picks the ability soonest to fire. With NoOfTurnsAbility 5
        // at turn 3 (2 left) and 4 at turn 1 (3 left), the first wins. FirstOrDefault yields null
        // when none qualifies, and then nothing changes.
        var playerAbility = player.Abilities
        .Where(ability => ability.IsEnabled && ability.AbilityScript.ShowAbility)
        .OrderBy(ability => ability.NoOfTurnsAbility - ability.CurrentTurn)
        .FirstOrDefault();
        if(playerAbility != null) {
            latestAbility = playerAbility;

            // The previous pick's subscriptions are dropped before subscribing to the new one, so
            // only one ability drives refreshes at a time.
            turnCountDisposable?.Dispose();
            turnCountDisposable = latestAbility.OnTurnChanged.AsObservable()
            .Subscribe(turnCount => {
                Refresh();
            });

            abilityEnabledDisposable?.Dispose();
            abilityEnabledDisposable = latestAbility.OnAbilityEnabledChanged.AsObservable()
            .Subscribe(isEnabled => {
                Refresh();
            });

            abilityImage.sprite = latestAbility.AbilityScript.Icon;
            abilityImage.gameObject.SetActive(true);

            turnCountText.gameObject.SetActive(true);
            // shouldAnimate is true on this path, so every refresh queues both the delayed text
            // write and the timeline.
            OnTurnCountChanged(latestAbility.CurrentTurn, shouldAnimate: true);
        }
    }

    private void OnTurnCountChanged(int turnCount, bool shouldAnimate) {
        // Capturing the ability now keeps the queued text tied to this pick even if latestAbility
        // changes before the command runs.
        var ability = latestAbility;
        if(shouldAnimate) {
            // The text write waits turnCountChangedDelay seconds on the UI lane as a non-blocking
            // command.
            Singleton<Boot>.Instance.VisualSystem.AddNonBlocking(
                CommandLibrary.Commands.Sequence(
                    CommandLibrary.Commands.WaitForSeconds(turnCountChangedDelay),
                    CommandLibrary.Commands.Do(() => {
                        // The text shows turns left, for example 5 - 3 = "2".
                        turnCountText.text = (ability.NoOfTurnsAbility - turnCount).ToString();
                    })
                ),
                CommandPlayback.Lane.UI
            );
            // The timeline is queued as a blocking command, with the UI lane passed for both lane
            // arguments.
            Singleton<Boot>.Instance.VisualSystem.AddBlocking(
                CommandLibrary.Commands.DOTimeline(playableDirector),
                CommandPlayback.Lane.UI,
                CommandPlayback.Lane.UI
            );
        } else {
            // Without animation, only the text write is queued, on Lane1, with no delay and no
            // timeline.
            Singleton<Boot>.Instance.VisualSystem.AddNonBlocking(
                CommandLibrary.Commands.Do(() => {
                    turnCountText.text = (ability.NoOfTurnsAbility - turnCount).ToString();
                }),
                CommandPlayback.Lane.Lane1
            );
        }
    }

    private void ShowToolTip() {
        // Nothing is shown until a first ability has been picked by Refresh.
        if(latestAbility != null) {
            toolTip.ShowText(latestAbility.AbilityScript.AbilityName, latestAbility.AbilityScript.AbilityDescription);
            toolTip.SetTargetPosition(abilityImage.rectTransform);
        }
    }

}
