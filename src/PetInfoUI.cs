/*
 * Drives the details panel for a single pet: name, level, experience bar, power, star rating,
 * ability icon, trait, and the cost and availability of level-up, trait roll and release. Init and
 * InitSuccessCapture both go through Setup, which stores the pet in reference and fills the panel
 * through UpdatePetInfo. They differ only in how the base stats are then drawn. UpdatePetInfo
 * subscribes to the pet's level, progression-point and trait events, so the panel redraws itself
 * as the pet changes. Those subscriptions are dropped on each setup and on disable. Button
 * handlers hand the actual actions to PetCollection, and most members dereference reference, so
 * they need a prior setup with a non-null pet.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class PetInfoUI : MonoBehaviour
{
    [NotNull]
    [SerializeField] private TextMeshProUGUI petName;
    [NotNull]
    [SerializeField] private TextMeshProUGUI level;
    [NotNull]
    [SerializeField] private TextMeshProUGUI experience;
    [NotNull]
    [SerializeField] private TextMeshProUGUI powerText;
    [NotNull]
    [SerializeField] private TextMeshProUGUI evolveCostText;
    [NotNull]
    [SerializeField] private TextMeshProUGUI levelUpCostText;
    [NotNull]
    [SerializeField] private Image petImage;
    [NotNull]
    [SerializeField] private Image levelImage;
    [NotNull]
    [SerializeField] private Image xpBarImage;
    [NotNull]
    [SerializeField] private Button buttonEvolve;
    [NotNull]
    [SerializeField] private Button buttonRelease;
    [NotNull]
    [SerializeField] private Button buttonLevelUp;
    [NotNull]
    [SerializeField] private ProgressBarPro xpProgressBar;
    [NotNull]
    [SerializeField] private ToolTipPet toolTip;
    [NotNull]
    [SerializeField] private Image abilityIcon;
    [NotNull]
    [SerializeField] private GameObject popupPetRollTrait;
    [NotNull]
    [SerializeField] private TextMeshProUGUI popupEvolveCostText;
    [NotNull]
    [SerializeField] private Button popupButtonEvolve;
    [NotNull]
    [SerializeField] private TextMeshProUGUI popupButtonEvolveText;
    [NotNull]
    [SerializeField] private PetInfoPassiveUI petInfoPassiveUi;
    [NotNull]
    [SerializeField] private Image traitImage;
    [NotNull]
    [SerializeField] private PlayableDirector levelUpDirector;
    [NotNull]
    [SerializeField] private GameObject[] stars;
    [NotNull]
    [SerializeField] private ObjectTag shopFoodCategory;

    [Header("Pet Passives")]
    [NotNull]
    [SerializeField] private PetStatsUI petStatsUi;
    [Header("Data")]
    [NotNull]
    [SerializeField] private PetCollection petCollection;
    [NotNull]
    [SerializeField] private CharacterRuntimeDictionary characters;
    [NotNull][SerializeField] private PetUiStyles petUiStyles;
    [Header("Game Events")]
    [NotNull]
    [SerializeField] private GameEventErrorMessage gameEventErrorMessage;
    [SerializeField] private ErrorMessage releasePetErrorMessage;
    [NotNull]
    [SerializeField] private GameEventTag gameEventUiScrollToCategory;
    [NotNull]
    [SerializeField] private GameEvent gameEventUiShowShopPanel;
    [NotNull]
    [SerializeField] private ErrorMessage insufficientGoldErrorMessage;
    
    [NotNull, ValueDropdown("LocalizationValues"), SerializeField]
    private string localizedUnlockID;
    [NotNull, ValueDropdown("LocalizationValues"), SerializeField]
    private string localizedRerollID;

    /// <summary>
    /// Feeds the Odin ValueDropdown on the two localization ID fields; it is read by the inspector
    /// through reflection, which is why it is marked UsedImplicitly.
    /// </summary>
    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    /// <summary>
    /// Holds every subscription tied to the pet on show; clearing it before subscribing again stops
    /// a previously shown pet's events from updating this panel.
    /// </summary>
    private readonly CompositeDisposable subscriptions = new CompositeDisposable();
    /// <summary>
    /// The pet currently shown; Setup assigns it before its null check, so it can be null after
    /// Setup received null.
    /// </summary>
    private PlayerEntity reference;

    /// <summary>
    /// Closes the roll popup and resets the level-up timeline, then drops subscriptions so a hidden
    /// panel no longer reacts to pet events.
    /// </summary>
    private void OnDisable()
    {
        Hide();
        subscriptions.Clear();
    }

    /// <summary>
    /// Common start of both Init paths; a null pet is still stored, but the UI state change and the
    /// panel fill are skipped.
    /// </summary>
    private void Setup(PlayerEntity playerEntity)
    {
        subscriptions.Clear();
        Singleton<Boot>.Instance.GameStore.ResetPlayers();
        reference = playerEntity;
        if (playerEntity == null)
        {
            return;
        }
        Singleton<GameStateManager>.Instance.ChangeUIState();
        UpdatePetInfo(playerEntity);
    }

    public void Init(PlayerEntity playerEntity)
    {
        Setup(playerEntity);
        UpdateBaseTraits();
    }

    public void InitSuccessCapture(PlayerEntity playerEntity)
    {
        Setup(playerEntity);
        ShowRollingOfBaseTraits();
    }

    /// <summary>
    /// Clears before subscribing, so calling it again (as OnEvolved does once its trait animation
    /// finishes) replaces the handlers instead of stacking duplicates.
    /// </summary>
    private void UpdatePetInfo(PlayerEntity playerEntity)
    {
        subscriptions.Clear();
        playerEntity.OnLevelChanged.AsObservable().Subscribe(OnPetLevelChanged).AddTo(subscriptions);
        playerEntity.OnProgressionPointChanged.AsObservable().Subscribe(OnProgressionPointsChanged).AddTo(subscriptions);
        // A trait change only redraws base stats here; the trait area itself is redrawn when
        // UpdatePetInfo runs again.
        playerEntity.OnTraitsChanged.AsObservable().Subscribe(_ => UpdateBaseTraits()).AddTo(subscriptions);
        
        petName.text = playerEntity.PlayerName;
        SetupPetLevel();
        SetupPetStars();
        petImage.sprite = playerEntity.PlayerObject.PlayerIcon;
        UpdateTraitStatus();
        var ability = playerEntity.AbilityLoadout.AbilityScript;
        abilityIcon.sprite = ability.SkillIcon;
        UpdateButtonRelease();
        UpdateButtonLevelUp();
    }

    private void UpdateButtonRelease()
    {
        buttonRelease.interactable = petCollection.IsReleaseAllowed(reference);
    }

    /// <summary>
    /// Enabled once progression points reach the current level's requirement: 120 against 100
    /// enables it, 99 does not. The gold cost text is written either way.
    /// </summary>
    private void UpdateButtonLevelUp()
    {
        var progressionPoints = reference.ProgressionPoints;
        var maxLevelProgression = reference.PlayerObject.LevelProgression.GetValue(reference.Level);
        buttonLevelUp.interactable = progressionPoints >= maxLevelProgression;
        levelUpCostText.text = $"{PetCollection.GetLevelUpGoldCost(reference)}";
    }

    private void UpdateBaseTraits()
    {
        petStatsUi.InitStats(reference, false);
    }

    /// <summary>
    /// Same call as UpdateBaseTraits but with the flag set to true, used by InitSuccessCapture.
    /// </summary>
    private void ShowRollingOfBaseTraits()
    {
        petStatsUi.InitStats(reference, true);
    }

    /// <summary>
    /// When CanUnlock is true, shows the unlock button, the default trait and the unlock label;
    /// otherwise shows the first trait, its icon and the reroll label. The popup's button is always
    /// shown but only clickable when HasEnoughToRollTrait holds. The else branch reads Traits[0],
    /// so a pet that cannot unlock is expected to have at least one trait.
    /// </summary>
    private void UpdateTraitStatus()
    {
        if (reference == null)
        {
            return;
        }
        var evolveAllowed = petCollection.CanUnlock(reference);
        evolveCostText.text = $"{petCollection.GetTraitRollCost(reference)}";
        popupEvolveCostText.text = $"{petCollection.GetTraitRollCost(reference)}";
        buttonEvolve.gameObject.SetActive(evolveAllowed);
        popupButtonEvolve.gameObject.SetActive(true);
        popupButtonEvolve.interactable = petCollection.HasEnoughToRollTrait(reference);

        if (evolveAllowed)
        {
            petInfoPassiveUi.InitDefaultTrait();
            popupButtonEvolveText.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(localizedUnlockID);
        }
        else
        {
            var trait = reference.Traits[0];
            petInfoPassiveUi.InitTrait(trait, reference.Level, -1f);
            traitImage.sprite = trait.TraitObject.Icon;
            popupButtonEvolveText.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(localizedRerollID);
        }
    }
    
    public void ShowConfirmationRollTrait()
    {
        popupPetRollTrait.SetActive(true);
    }

    /// <summary>
    /// Only forwards the roll to PetCollection; nothing on the panel is redrawn here.
    /// </summary>
    public void OnRolledTrait()
    {
        petCollection.OnRollTrait(reference);
    }

    /// <summary>
    /// Shows the default trait and locks the popup button until the trait observable emits, then
    /// unlocks it and rebuilds the whole panel. The subscription sits in subscriptions, so
    /// disabling or re-setting the panel first drops it.
    /// </summary>
    public void OnEvolved()
    {
        if (reference == null)
        {
            return;
        }

        petInfoPassiveUi.InitDefaultTrait();
        popupButtonEvolve.interactable = false;
        petInfoPassiveUi.InitTraitObservable(reference.Traits[0], reference.Level)
            .Subscribe(_ => {
                popupButtonEvolve.interactable = true;
                UpdatePetInfo(reference);
            }).AddTo(subscriptions);
    }

    /// <summary>
    /// A null or empty id does nothing. Reset before Play restarts the level-up timeline from its
    /// beginning even if it is already playing.
    /// </summary>
    public void OnLevelUp(string petId)
    {
        if (string.IsNullOrEmpty(petId))
        {
            return;
        }
        UpdateBaseTraits();
        characters.Get(petId).OnLevelUp();
        levelUpDirector.Reset();
        levelUpDirector.Play();
    }

    /// <summary>
    /// Re-checks the release rule so a call that bypasses the disabled button still raises the
    /// release error; the release itself only happens when the overlay is confirmed.
    /// </summary>
    public void OnRelease()
    {
        if (!petCollection.IsReleaseAllowed(reference))
        {
            gameEventErrorMessage.Raise(releasePetErrorMessage);
            return;
        }
        UIMessageBox.Instance.ShowOverlay("Release Pet?", $"Release this pet to gain {PetCollection.GetReleaseReward(reference)} pet essence? Pet release will be gone forever",
            () => petCollection.OnRelease(reference)
        );
    }

    /// <summary>
    /// The level badge takes the color for the ability's mana type. The bar value is clamped: 150
    /// points against a requirement of 100 draws a full 100/100 bar in FullXpColor. AnimateBar is
    /// off so the bar jumps to the value.
    /// </summary>
    private void SetupPetLevel()
    {
        level.text = $"{reference.Level}";
        experience.text = $"Exp {reference.ProgressionPoints} / {reference.PlayerObject.LevelProgression.GetValue(reference.Level)}";
        var ability = reference.AbilityLoadout.AbilityScript;
        var color = petUiStyles.ManaColors.ManaColors[ability.Mana];
        levelImage.color = color;
        
        // Unity's object bool check skips the bar when its component is missing or destroyed.
        if (xpProgressBar)
        {
            xpProgressBar.AnimateBar = false;
            var progressionPoints = reference.ProgressionPoints;
            var maxLevelProgression = reference.PlayerObject.LevelProgression.GetValue(reference.Level);
            xpProgressBar.SetValue(Math.Min(progressionPoints, maxLevelProgression), maxLevelProgression);
            xpBarImage.color = progressionPoints >= maxLevelProgression ? petUiStyles.FullXpColor : color;
        }
        
        powerText.text = $"{reference.CalculatePower()}";
    }

    /// <summary>
    /// The rating is zero-based: a rating of 2 shows the first three star objects, and every later
    /// star is hidden.
    /// </summary>
    private void SetupPetStars()
    {
        var stars = petCollection.GetPetStarRating(reference) + 1;
        for (var i = 0; i < this.stars.Length; i++)
        {
            this.stars[i].SetActive(i < stars);
        }
    }

    /// <summary>
    /// The level argument is ignored; everything is redrawn from reference, and the matching
    /// character's OnLevelUp is called.
    /// </summary>
    private void OnPetLevelChanged(int petLevel)
    {
        SetupPetLevel();
        UpdateButtonLevelUp();
        characters.Get(reference.PlayerId).OnLevelUp();
    }

    private void OnProgressionPointsChanged(int progressionPoints)
    {
        SetupPetLevel();
        UpdateButtonLevelUp();
    }

    public void ShowToolTip()
    {
        toolTip.Show(reference.PlayerName, reference.PlayerDescription, reference.PlayerObject.FavouriteConsumable.Icon, reference.PlayerObject.DislikeConsumable.Icon);
    }

    public void ShowAbilityToolTip()
    {
        var ability = reference.AbilityLoadout.AbilityScript;
        toolTip.ShowText(ability.AbilityName, ability.AbilityDescription, "");
    }
    
    /// <summary>
    /// PetCollection receives a callback that shows the insufficient-gold overlay; confirming that
    /// overlay opens the shop panel and scrolls it to the food category.
    /// </summary>
    public void OnLevelUpButtonPressed()
    {
        petCollection.OnLevelUp(reference, () => UIMessageBox.Instance.ShowOverlay(insufficientGoldErrorMessage.ErrorTitle,
            insufficientGoldErrorMessage.ErrorBody, () =>
            {
                gameEventUiShowShopPanel.Raise();
                gameEventUiScrollToCategory.Raise(shopFoodCategory);
            }));
    }

    /// <summary>
    /// Also run from OnDisable, so a disabled panel leaves no roll popup open and no level-up
    /// timeline mid-play.
    /// </summary>
    public void Hide()
    {
        popupPetRollTrait.SetActive(false);
        levelUpDirector.Reset();
    }
}
