/*
 * Draws one pet row on the pet setup screen from a shared PlayerReference: power, level,
 * experience text and bar, level-up cost and stars. Init hides the row when the reference has no
 * pet; otherwise it draws the row and subscribes to level and progression-point changes so the row
 * redraws itself. prevXp remembers the points last drawn, so each redraw can animate the gain
 * since the previous draw. Disabling resets prevXp, drops subscriptions and resets both timelines.
 */
using System;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using TMPro;
using UnityEngine.Playables;
using UnityEngine.UI;

public class PetSetupEntryUI : MonoBehaviour
{
    [NotNull]
    [SerializeField] private PlayerReference petReference;
    [NotNull]
    [SerializeField] private PlayableDirector expGainDirector;
    [NotNull]
    [SerializeField] private PlayableDirector lvlDirector;
    [NotNull]
    [SerializeField] private TextMeshProUGUI ppText;
    [NotNull]
    [SerializeField] private TextMeshProUGUI xpText;
    [NotNull]
    [SerializeField] private TextMeshProUGUI xpGainText;
    [NotNull]
    [SerializeField] private TextMeshProUGUI lvlText;
    [NotNull]
    [SerializeField] private TextMeshProUGUI lvlCostText;
    [NotNull]
    [SerializeField] private ProgressBarPro xpProgressBar;
    [NotNull]
    [SerializeField] private Image xpBar;
    [NotNull]
    [SerializeField] private Image levelImage;
    [NotNull]
    [SerializeField] private Button lvlUpButton;
    [NotNull]
    [SerializeField] private PetCollection petCollection;
    [NotNull]
    [SerializeField] private CharacterRuntimeDictionary characters;
    [NotNull][SerializeField] private PetUiStyles petUiStyles;
    [NotNull]
    [SerializeField] private GameObject[] stars;
    [NotNull]
    [SerializeField] private ObjectTag shopFoodCategory;
    [NotNull]
    [SerializeField] private GameEventTag gameEventUiScrollToCategory;
    [NotNull] 
    [SerializeField] private GameEvent gameEventUiShowShopPanel;
    [NotNull]
    [SerializeField] private ErrorMessage insufficientGoldErrorMessage;
    
    /// <summary>
    /// -1 means no baseline yet; the first draw after enabling takes the current points as
    /// baseline, so it shows no gain.
    /// </summary>
    private int prevXp = -1;

    private readonly CompositeDisposable subscriptions = new CompositeDisposable();

    private void OnDisable()
    {
        prevXp = -1;
        subscriptions.Clear();
        expGainDirector.Reset();
        lvlDirector.Reset();
    }

    /// <summary>
    /// Draws before subscribing, so the first SetupPetLevel call sets the prevXp baseline.
    /// </summary>
    public void Init()
    {
        if (petReference.Reference.Value == null)
        {
            gameObject.SetActive(false);
            return;
        }
        var player = petReference.Reference.Value;
        SetupPetLevel();
        SetupPetStars();
        player.OnLevelChanged.AsObservable().Subscribe(OnPetLevelChanged)
            .AddTo(subscriptions);
        player.OnProgressionPointChanged.AsObservable().Subscribe(_ => SetupPetLevel()).AddTo(subscriptions);
        gameObject.SetActive(true);
        expGainDirector.Reset();
    }

    /// <summary>
    /// Draws the bar at the old value, then animates it to the new one. With prevXp 40, 70 points
    /// now and a requirement of 100, the bar is set to 40, the text reads "Exp +30" and the bar
    /// animates to 70. With no gain, the gain timeline is reset and the bar is set directly.
    /// </summary>
    private void SetupPetLevel()
    {
        var player = petReference.Reference.Value;
        if (prevXp == -1)
        {
            prevXp = player.ProgressionPoints;
        }
        ppText.text = $"PP {player.CalculatePower()}";
        xpText.text = $"Exp {player.ProgressionPoints} / {player.PlayerObject.LevelProgression.GetValue(player.Level) }";
        lvlText.text = $"{player.Level}";
        lvlCostText.text = $"{PetCollection.GetLevelUpGoldCost(petReference.Reference.Value)}";
        
        xpProgressBar.AnimateBar = false;
        var maxLevelProgression = player.PlayerObject.LevelProgression.GetValue(player.Level);
        xpProgressBar.SetValue(Math.Min(prevXp, maxLevelProgression), maxLevelProgression);
        var xpGained = player.ProgressionPoints - prevXp;
        prevXp = player.ProgressionPoints;
        if (xpGained > 0)
        {
            xpGainText.text = $"Exp +{xpGained}";
            expGainDirector.Play();
            xpProgressBar.AnimateBar = true;
            xpProgressBar.SetValue(Math.Min(player.ProgressionPoints, maxLevelProgression), maxLevelProgression);
        }
        else
        {
            this.expGainDirector.Reset();
            xpProgressBar.SetValue(Math.Min(player.ProgressionPoints, maxLevelProgression), maxLevelProgression);
        }

        // The row's level-up button is hidden on every redraw, and nothing in this class shows it
        // again.
        lvlUpButton.gameObject.SetActive(false);
        levelImage.color = petUiStyles.ManaColors.ManaColors[petReference.ManaType];

        // At or above the requirement the bar turns FullXpColor and the level timeline plays;
        // below it the bar takes the mana color and that timeline is stopped.
        if (player.ProgressionPoints >= maxLevelProgression)
        {
            xpBar.color = petUiStyles.FullXpColor;
            lvlDirector.Play();
        }
        else
        {
            xpBar.color = petUiStyles.ManaColors.ManaColors[petReference.ManaType];
            lvlDirector.Stop();
        }
    }
    
    /// <summary>
    /// Uses the same zero-based rating as the details panel: a rating of 0 lights one star.
    /// </summary>
    private void SetupPetStars()
    {
        var petLevel = petCollection.GetPetStarRating(petReference.Reference.Value) + 1;
        for (var i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < petLevel);
        }
    }

    /// <summary>
    /// Redraws the row and calls the matching character's OnLevelUp; the level argument itself is
    /// not used.
    /// </summary>
    private void OnPetLevelChanged(int petLevel)
    {
        SetupPetLevel();
        var player = petReference.Reference.Value;
        characters.Get(player.PlayerId).OnLevelUp();
    }
    
    /// <summary>
    /// Level up button in UI is pressed
    /// </summary>
    public void OnLevelUp()
    {
        // Does nothing when the reference is empty; otherwise it passes PetCollection the same
        // insufficient-gold overlay used on the details panel.
        if (petReference.Reference.HasValue)
        {
            petCollection.OnLevelUp(petReference.Reference.Value, () => UIMessageBox.Instance.ShowOverlay(insufficientGoldErrorMessage.ErrorTitle,
                insufficientGoldErrorMessage.ErrorBody, () =>
                {
                    gameEventUiShowShopPanel.Raise();
                    gameEventUiScrollToCategory.Raise(shopFoodCategory);
                }));
        }
    }
}
