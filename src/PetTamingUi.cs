/*
 * Runs the taming screen where the player feeds an item to a wild pet and a spinning wheel reveals
 * the outcome. OnEnable resolves the pet and player visuals, refreshes the collections and
 * schedules the appear timelines. OnFeedButtonClicked checks and consumes food, then rolls against
 * GetCatchChance. On a miss it spins to a try-again or escape slot; on a hit it asks PetCollection
 * to capture the pet and spins to the slot for its star rating. Coroutines are chained through
 * UniRx, and timer and animation subscriptions go into animationDisposables so OnDisable can
 * cancel them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Observable = UniRx.Observable;

public class PetTamingUi : MonoBehaviour
{
    public enum ResultState
    {
        Success,
        Fail,
        Escape,
    }

    public enum State
    {
        Normal,
        alwaysFail,
        alwaysEscape,
        alwaysSuccess_1_star,
        alwaysSuccess_2_star,
        alwaysSuccess_3_star,
        alwaysSuccess_4_star,
        alwaysSuccess_5_star,
    }

    [SerializeField]
    [NotNull]
    [Header("Taming Items")]
    private Button feedButton;
 
    [SerializeField] 
    [NotNull]
    private Button backButton;
    
    [SerializeField]
    [NotNull]
    private TextMeshProUGUI requiredFoodCountText;  
    
    [SerializeField]
    [NotNull]
    private TextMeshProUGUI availableFoodText;
    
    [SerializeField][NotNull] private int requiredFoodCount = 1;
    
    [Header("Texts")]
    [SerializeField]
    [NotNull]
    private TextMeshProUGUI petNameText;
    
    [SerializeField]
    [NotNull]
    private ErrorMessage insufficientItemErrorMessage;
    

    [SerializeField]
    [NotNull]
    private TextMeshProUGUI smallBannerText;
    
    /// <summary>
    /// Indexed by star rating from PetCollection.GetPetStarRating, as are the three lists below, so
    /// each needs an entry for every rating that can occur.
    /// </summary>
    [SerializeField][NotNull][ValueDropdown("LocalizationValues")] 
    [LocalizationRequired]
    private List<string> starsToBannerTexts;
    
    /// <summary>
    /// Percent values; a stored 80 becomes a glow alpha of 0.8.
    /// </summary>
    [SerializeField][NotNull] private List<int> starsToGlowsOpacity; 
    [SerializeField][NotNull] private List<Color32> starsToSmallBannerColors;
    [SerializeField][NotNull] private List<Color32> starsToBigBannerColors;
    
    [Header("Tooltip")]
    [SerializeField][NotNull] private ToolTip toolTip;

    [Header("Game Events")]
    [NotNull] [SerializeField] private GameEvent gameEventBattleEnd;
    [NotNull] [SerializeField] private GameEvent gameEventPlayerLose;
    [NotNull] [SerializeField] private GameEvent gameEventReturnToWorld;
    [NotNull] [SerializeField] private GameEventTag gameEventUiScrollToCategory;
    [NotNull] [SerializeField] private GameEvent gameEventUiShowShopPanel;
    
    [Header("Data")] 
    [NotNull] [SerializeField] private ItemCollection itemCollection;
    [NotNull] [SerializeField] private ItemScriptableObject tamingItem;
    [NotNull] [SerializeField] private ObjectTag shopFoodCategory;
    [NotNull] [SerializeField] private PetCollection petCollection;
    [NotNull] [SerializeField] private PlayerReference enemyReference;
    [NotNull] [SerializeField] private PlayerReference playerReference;
    [NotNull] [SerializeField] private CharacterRuntimeDictionary characters;
    
    private CompositeDisposable animationDisposables = new CompositeDisposable();
    
    [Header("Animations")]
    [SerializeField] private Transform circle;
    [SerializeField] private AnimationCurve animationCurve;
    [NotNull] [SerializeField] private Image glow;
    [NotNull] [SerializeField] private Image smallBanner;
    [NotNull] [SerializeField] private Image bigBanner;
    [SerializeField] private PlayableDirector spinningWheelDirector;
    [SerializeField] private PlayableDirector backButtonDirector;
    [SerializeField] private PlayableDirector appearDirector;
    [SerializeField] private PlayableDirector starsBannerDirector;
    [SerializeField] private PlayableDirector textBannerDirector;
    [SerializeField] private PlayableDirector[] starsDirectors;
    [SerializeField] private float starsDelayBeforeNext = 1.0f;
    [SerializeField] private float starsDelayAfterBanner = 1.0f;
    [SerializeField] private float delayForDeath = 1.0f;
    [SerializeField] private TimelineAsset escapeTimelineAsset;
    [SerializeField] private TimelineAsset failTimelineAsset;
    [SerializeField] private TimelineAsset successTimelineAsset;
    /// <summary>
    /// Wheel slot for each star rating, index 0 being the lowest rating; together with the
    /// try-again and fail slots this gives 5 + 2 + 1 = 8 slots by default, the count DoSpinWheel
    /// divides the circle into.
    /// </summary>
    [SerializeField] private int[] starCountToWheelPositions = { 3, 0, 4, 1, 6};
    /// <summary>
    /// Indexed by the try-again roll, which is 0 or 1.
    /// </summary>
    [SerializeField] private int[] tryAgainWheelPositions = {5, 7};
    [SerializeField] private int[] failWheelPositions = { 2 };
    /// <summary>
    /// Integer Random.Range excludes the max, so the defaults give 20 to 24 extra full turns.
    /// </summary>
    [SerializeField] private int[] minMaxAdditionalSpins = { 20, 25 };
    [SerializeField] private float spinningTime = 9.0f;
    [SerializeField] private bool disableRespawn = false;
    [SerializeField] private State state;

    private ResultState resultState = ResultState.Fail;
    private IDisposable disposable;
    private CharacterVisual petCharacterVisual;
    private CharacterVisual characterVisual;
    private bool isSuccess;
    private bool isSpun = false;
    /// <summary>
    /// Set through ToggleBackButtonVisible; it hides the back button for one opening and is cleared
    /// after the delayed appear, so the next opening shows it again.
    /// </summary>
    private bool hideBackButtonFtue;

    [UsedImplicitly]
    List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    /// <summary>
    /// enemyReference and playerReference must hold entities before the screen is enabled, since
    /// their visuals are looked up right away.
    /// </summary>
    private void OnEnable()
    {
        backButton.gameObject.SetActive(!hideBackButtonFtue);
        isSpun = false;
        isSuccess = false;
        resultState = ResultState.Fail;
        appearDirector.Reset();
        petCharacterVisual = characters.Get(enemyReference.Reference.Value.PlayerId);
        characterVisual = characters.Get(playerReference.Reference.Value.PlayerId);
        petCharacterVisual.SetBattleOrientation(BattleOrientation.FacingCamera);
        
        
        itemCollection.Refresh();
        petCollection.Refresh();
        
        Setup();

        petNameText.text = enemyReference.Reference.Value.PlayerName;

        // After half a second the appear timeline plays, and the back button animates only when it
        // was not hidden for this opening.
        Observable.Timer(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_ =>
            {
                appearDirector.Play();

                if (!hideBackButtonFtue)
                {
                    backButtonDirector.Play();
                }
                else
                {
                    hideBackButtonFtue = false;
                }
            })
            .AddTo(animationDisposables);
    }

    /// <summary>
    /// Also called at the start of each feed attempt, so the button is briefly re-enabled before
    /// the food check.
    /// </summary>
    private void Setup()
    {
        requiredFoodCountText.text = $"{requiredFoodCount}";
        availableFoodText.text = $"{itemCollection.FindItem(tamingItem.ItemId).ItemQty}";
        feedButton.interactable = true;
    }

    /// <summary>
    /// Chance is the item's effectiveness times the pet's preference for that item (1 when it has
    /// none), divided by the pet's resistance at its level, clamped to 0 to 100. Example:
    /// effectiveness 60, preference 1.5, resistance 2 gives 45.
    /// </summary>
    private float GetCatchChance(ItemScriptableObject itemObject)
    {
        var catchEffectiveness = itemObject.GetComponent<TamingDataComponent>().CatchEffectiveness;

        var petProgressionData = Boot.Instance.PetProgressionSystem.GetProgressionDataForPet(enemyReference.Reference.Value.PlayerObject); 
        var catchResistance = petProgressionData.CatchResistance.GetValue(enemyReference.Level);
        var potionModifier = 1.0f;

        //Check if current pet that we are going to fight with has a potion modifier. 
        if(enemyReference.Reference.Value.ConsumableItemPreference.ContainsKey(itemObject))
            potionModifier = enemyReference.Reference.Value.ConsumableItemPreference[itemObject];
        //chance to catch monster
        var finalCatchChance = catchEffectiveness * potionModifier  / catchResistance;
        return Mathf.Clamp(finalCatchChance, 0, 100);
    }

    /// <summary>
    /// Cancels pending spins, timers and capture subscriptions so no callback runs after the screen
    /// closes.
    /// </summary>
    private void OnDisable()
    {
        spinningWheelDirector.Reset();
        backButtonDirector.Reset();
        
        disposable?.Dispose();
        animationDisposables?.Clear();
        characterVisual.ResetDirector();
        petCharacterVisual.ResetDirector();

        itemCollection.Refresh();
        petCollection.Refresh();
    }

    /// <summary>
    /// The food is consumed before the outcome is known, so every attempt costs requiredFoodCount
    /// whatever the result.
    /// </summary>
    public void OnFeedButtonClicked()
    {
        isSpun = true;
        Setup();

        var ownedItem = itemCollection.FindItem(tamingItem.ItemId);

        // Without enough food the overlay's callback leaves the screen and opens the shop on the
        // food category instead of spinning.
        if (!ItemCollection.CanConsume(ownedItem, requiredFoodCount))
        {
            UIMessageBox.Instance.ShowOverlay(insufficientItemErrorMessage.ErrorTitle, insufficientItemErrorMessage.ErrorBody, () =>
            {
                OnBackButtonPressed();
                gameEventUiShowShopPanel.Raise();
                gameEventUiScrollToCategory.Raise(shopFoodCategory);
            });
            return;
        }
        
        // The try count goes up only after the food check passes.
        Singleton<SpawnManager>.Instance.SpawnPoint.IncreasePetTryCount();
        
        feedButton.interactable = false;

        itemCollection.Consume(ownedItem, requiredFoodCount);
        itemCollection.Refresh(() =>
        {
            availableFoodText.text = $"{itemCollection.FindItem(tamingItem.ItemId).ItemQty}";
        });
        
        // Stops any earlier food coroutine so only one question-mark animation runs at a time.
        StopAllCoroutines();
        StartCoroutine(DoShowTamingFood());
        
        var chance = GetCatchChance(ownedItem.ItemObject);
        // The roll is an integer 0 to 99 and success includes equality, so a chance of 45 succeeds
        // on rolls 0 to 45, that is 46 of 100.
        var random = Random.Range(0, 100);
        
        var itemNumber = failWheelPositions[0];
        isSuccess = random <= chance;
        
        // Spawn data can force success regardless of the roll.
        if (Singleton<SpawnManager>.Instance.SpawnPoint.SpawnData.IsAlwaysPetCaptureSuccess)
        {
            isSuccess = true;
        }
        
        //Run the animation based on if we succeed or not
        if (!isSuccess)
        {
            //Fail / Try again
            int tryAgainResult = Random.Range(0, 3);
            var canTryAgain = tryAgainResult < 2;
            
            if (canTryAgain)
            {
                characterVisual.ResetDirector();
                petCharacterVisual.ResetDirector();
                itemNumber = tryAgainWheelPositions[tryAgainResult];
                resultState = ResultState.Fail;
            }
            else
            {
                //Escape
                itemNumber = failWheelPositions[0];
                resultState = ResultState.Escape;
            }
            
            Observable.FromCoroutine(() => DoSpinWheel(itemNumber))
                .Subscribe(_ =>
                {
                    if (canTryAgain)
                    {
                        petCharacterVisual.PlayPetEmotionDuringTaming(TameVisualFx.PetEmotion.Irritated);
                        textBannerDirector.Play(failTimelineAsset);

                        // The feed button comes back once the fail banner's timeline duration has
                        // passed.
                        Observable.Timer(TimeSpan.FromSeconds(textBannerDirector.duration))
                            .Subscribe(__ =>
                            {
                                feedButton.interactable = true;
                            })
                            .AddTo(animationDisposables);
                        Debug.Log($"```Catch failed");
                    }
                    else
                    {
                        //Escaped
                        Singleton<SpawnManager>.Instance
                            .HandleAfterDefeatByEnemyPet(false);
    
                        petCharacterVisual.ChangeState(CharacterState.Dead);
                        
                        textBannerDirector.Play(escapeTimelineAsset);

                        Observable.Timer(TimeSpan.FromSeconds(delayForDeath))
                            .Subscribe(__ =>
                            {
                                feedButton.interactable = true;
                                gameEventPlayerLose.Raise();
                                isSuccess = false;
                                OnBackButtonPressed();
                                Debug.Log($"```Catch escaped");
                                Singleton<SpawnManager>.Instance.SpawnPoint.DespawnCharacters();
                                Singleton<SpawnManager>.Instance.SpawnPoint.DespawnEnemy();
                            })
                            .AddTo(animationDisposables);
                    }
                })
                .AddTo(animationDisposables);

            return;
        }
        
        // Drops any earlier capture subscription so its callback cannot fire alongside this one.
        disposable?.Dispose();

        // Capture is asynchronous; the star rating of the returned pet picks the banner text, glow
        // opacity, banner colours and the wheel slot before the wheel starts.
        disposable = petCollection.OnCapture(enemyReference.Reference.Value, tamingItem).Subscribe(petData =>
        {
            resultState = ResultState.Success;
            
            Singleton<SpawnManager>.Instance.HandleAfterVictory(false);
            
            int starsRating = PetCollection.GetPetStarRating(petData);

            smallBannerText.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(starsToBannerTexts[starsRating]);
            var glowColors = glow.color; 
            glowColors.a = starsToGlowsOpacity[starsRating] / 100.0f;
            glow.color = glowColors;
            smallBanner.color = starsToSmallBannerColors[starsRating];
            bigBanner.color = starsToBigBannerColors[starsRating];
            
            itemNumber = starCountToWheelPositions[starsRating];

            Observable.FromCoroutine(() => DoSpinWheel(itemNumber))
                .Subscribe(_ =>
                {
                    petCharacterVisual.PlayPetEmotionDuringTaming(TameVisualFx.PetEmotion.Happy);
                    isSuccess = true;
                    textBannerDirector.Play(successTimelineAsset);
                    Observable.FromCoroutine(() => DoShowStars(starsRating))
                        .Subscribe(__ =>
                        {
                            feedButton.interactable = true;
                        })
                        .AddTo(animationDisposables);
                    
                    // The wheel timeline plays after the spin coroutine has finished, alongside
                    // the stars.
                    spinningWheelDirector.Play();
                })
                .AddTo(animationDisposables);
        });
    }

    /// <summary>
    /// Spins to a target angle: numSpin full turns plus a random point inside the chosen slot, each
    /// slot being 360 / totalPositions degrees. Example: 8 slots, slot 3, offset 0.5 and 20 turns
    /// give 7200 + 3.5 × 45 = 7357.5 degrees.
    /// </summary>
    private IEnumerator DoSpinWheel(int itemNumber)
    {
        var numSpin = UnityEngine.Random.Range(minMaxAdditionalSpins[0] , minMaxAdditionalSpins[1]);

        var totalPositions = starCountToWheelPositions.Length + tryAgainWheelPositions.Length + failWheelPositions.Length;

        var maxAngle = 360 * numSpin +
                       (itemNumber + Random.Range(0.1f, 0.9f)) * 360f / totalPositions;

        var time = spinningTime;
        var timer = 0f;
        var startAngle = circle.eulerAngles.z;

        // The target is made relative to the current angle, so the eased rotation starts where the
        // circle stands and ends at the absolute target.
        maxAngle -= startAngle;
        
        while (timer < time)
        {
            var zRot = maxAngle * animationCurve.Evaluate(timer / time);
            
            circle.eulerAngles = new Vector3(0, 0, zRot + startAngle);

            timer += Time.deltaTime;
            yield return null;
        }
        
        // The last frame snaps to the exact target, since the loop exits before the normalized
        // time reaches 1.
        circle.eulerAngles = new Vector3(0, 0, maxAngle + startAngle);
        
        yield return null;
    }

    /// <summary>
    /// Ratings are zero-based, so starsNum + 1 timelines play one after another; rating 2 shows
    /// three stars, and Take stops at the array's length.
    /// </summary>
    private IEnumerator DoShowStars(int starsNum)
    {
        starsBannerDirector.Play();
        
        yield return new WaitForSeconds(starsDelayAfterBanner);

        foreach (var director in starsDirectors.Take(starsNum + 1))
        {
            director.Play();
            yield return new WaitForSeconds(starsDelayBeforeNext);
        }
        
        yield return null;
    }

    private IEnumerator DoShowTamingFood()
    {
        petCharacterVisual.PlayPetEmotionDuringTaming(TameVisualFx.PetEmotion.QuestionMark);
        // Waits for as many seconds as the pet's capture animation returns.
        yield return new WaitForSeconds(petCharacterVisual.TryCapturing());
    }

    /// <summary>
    /// Confirming leaves the screen and reports a loss; cancelling just closes the box.
    /// </summary>
    public void ShowQuitMessage()
    {
        UIMessageBox.Instance.Show("Retreat!", "Are you sure you don't want to try?",
            () =>
            {
                OnBackButtonPressed();
                gameEventPlayerLose.Raise();
            },
            () =>
            {
                UIMessageBox.Instance.Hide();
            }, null);
    }

    /// <summary>
    /// Always ends the battle and returns to the world, but despawns the encounter only when
    /// respawn is allowed and a spin ended in escape or success; a plain miss or leaving before
    /// feeding keeps the pet.
    /// </summary>
    public void OnBackButtonPressed()
    {
        gameEventBattleEnd.Raise();
        gameEventReturnToWorld.Raise();
        
        if (disableRespawn == false && isSpun && resultState != ResultState.Fail)
        {
            Singleton<SpawnManager>.Instance.SpawnPoint.DespawnCharacters();
            Singleton<SpawnManager>.Instance.SpawnPoint.DespawnEnemy();
        }
    }

    public void ToggleBackButtonVisible(bool isShow)
    {
        hideBackButtonFtue = !isShow;
    }
}
