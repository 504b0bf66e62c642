/*
 * Shows one ability slot from the player's ability list, chosen by abilityIndex, with its icon,
 * turns-left text and a visibility that follows the ability's enabled flag. SetPlayer rebinds the
 * slot when the component is enabled, when the player reference emits and when the ability list
 * changes. It drops the old turn and enabled subscriptions first. Turn changes queue a delayed
 * text update and a blocking timeline on the visual system. A pointer press opens a tooltip with
 * the slot's name and description.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class PlayerAbilityUI : MonoBehaviour {
    [SerializeField] [NotNull] private PlayerVisual player;
    [SerializeField] [NotNull] private TextMeshProUGUI turnCountText;
    [SerializeField] [NotNull] private Image abilityImage;
    [SerializeField] [NotNull] private PlayableDirector playableDirector;
    /// <summary>
    /// Zero-based position in player.Abilities. An index past the end leaves the slot empty, and
    /// icon and text are hidden.
    /// </summary>
    [SerializeField] private int abilityIndex;
    [SerializeField] private float turnCountChangedDelay;
    [SerializeField] [NotNull] private ObservablePointerTrigger pointerTrigger;
    [SerializeField] [NotNull] private ToolTip toolTip;
    [SerializeField] [NotNull] private RectTransform root;

    private IDisposable turnChangedSubscription;
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    private IDisposable playerChanged;
    private IDisposable abilitiesChanged;
    private IDisposable abilityEnabledChanged;

    /// <summary>
    /// Null while no ability sits at abilityIndex, which ShowToolTip checks before use.
    /// </summary>
    private PlayerAbilityVisual playerAbility;

    private void OnEnable() {
        // The slot is bound once up front, so it is filled even before either source emits.
        SetPlayer(player);
        playerChanged?.Dispose();
        playerChanged = player.Reference
        .Subscribe(_ => {
            SetPlayer(player);
        });

        abilitiesChanged?.Dispose();
        abilitiesChanged = player.OnPlayerAbilitiesChanged.AsObservable()
        .Subscribe(_ => {
            SetPlayer(player);
        });

        pointerTrigger.OnPointerDownAsObservable()
        .Subscribe(_ => {
            ShowToolTip();
        })
        .AddTo(disposables);
    }

    private void OnDisable() {
        turnChangedSubscription?.Dispose();
        playerChanged?.Dispose();
        abilitiesChanged?.Dispose();
        abilityEnabledChanged?.Dispose();
        disposables.Clear();
    }

    private void SetPlayer(PlayerVisual playerReference) {
        turnChangedSubscription?.Dispose();
        abilityEnabledChanged?.Dispose();
        // Cleared first so a shorter list empties the slot instead of keeping the old ability.
        // With abilityIndex 2 and two abilities, 2 < 2 fails and the slot hides.
        playerAbility = null;
        if(abilityIndex < playerReference.Abilities.Count) {
            playerAbility = playerReference.Abilities[abilityIndex];
            turnChangedSubscription = playerAbility.OnTurnChanged.AsObservable()
            .Subscribe(OnTurnCountChanged);
            abilityEnabledChanged = playerAbility.OnAbilityEnabledChanged.AsObservable()
            .Subscribe(OnAbilityEnabledChanged);
        }

        if(playerAbility != null) {
            abilityImage.sprite = playerAbility.AbilityScript.Icon;
            abilityImage.gameObject.SetActive(true);

            turnCountText.gameObject.SetActive(true);
            // Both handlers are called directly, so the new ability's turn text and visibility
            // show without waiting for its next event.
            OnTurnCountChanged(playerAbility.CurrentTurn);
            OnAbilityEnabledChanged(playerAbility.Ability.IsEnabled);
        } else {
            abilityImage.gameObject.SetActive(false);

            turnCountText.gameObject.SetActive(false);
        }
    }

    private void OnTurnCountChanged(int turnCount) {
        // Captured so the queued text keeps this ability even if SetPlayer swaps it before the
        // command runs.
        var ability = playerAbility;
        Singleton<Boot>.Instance.VisualSystem.AddNonBlocking(
            CommandLibrary.Commands.Sequence(
                CommandLibrary.Commands.WaitForSeconds(turnCountChangedDelay),
                CommandLibrary.Commands.Do(() => {
                    // The text shows turns left. NoOfTurnsAbility 4 with turnCount 1 gives "3".
                    turnCountText.text = (ability.NoOfTurnsAbility - turnCount).ToString();
                })
            ),
            CommandPlayback.Lane.Lane1
        );

        // The timeline is queued as a blocking command, with Lane1 and UI as its lane arguments.
        Singleton<Boot>.Instance.VisualSystem.AddBlocking(
            CommandLibrary.Commands.DOTimeline(playableDirector),
            CommandPlayback.Lane.Lane1, 
            CommandPlayback.Lane.UI
        );
    }

    private void OnAbilityEnabledChanged(bool isEnabled) {
        // Toggling root shows or hides the whole slot, leaving the icon and text active flags set
        // in SetPlayer as they are.
        if(isEnabled) {
            Show();
        } else {
            Hide();
        }
    }

    private void Show() {
        root.gameObject.SetActive(true);
    }

    private void Hide() {
        root.gameObject.SetActive(false);
    }

    private void ShowToolTip() {
        if(playerAbility != null) {
            toolTip.ShowText(playerAbility.AbilityScript.AbilityName, playerAbility.AbilityScript.AbilityDescription);
            toolTip.SetTargetPosition(abilityImage.rectTransform);
        }
    }
}
