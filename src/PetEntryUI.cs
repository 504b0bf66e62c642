/*
 * One pooled grid cell for a pet. Init fills the icon, level, power, mana color, stars and
 * notification dot from a PlayerEntity, and subscribes to the pet's level changes and object
 * changes. The subscriptions live in a composite that is cleared on re-init and on disable, so a
 * reused entry stops tracking its earlier pet. A click clears the pet's new-pet notification,
 * raises a change event, then hands this entry to the callback set by the owning list.
 */
using System;
using UniRx;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

public class PetEntryUI : SerializedMonoBehaviour
{
    [NotNull] [SerializeField] private GameEvent gameEventPetNotificationChanged = null;
    [NotNull] [SerializeField] private Image petImage = null;
    [NotNull] [SerializeField] private GameObject selectedFrame = null;
    [NotNull] [SerializeField] private Image levelImage = null;
    [NotNull] [SerializeField] private TextMeshProUGUI level = null;
    [NotNull] [SerializeField] private TextMeshProUGUI petPowerText = null;
    [NotNull] [SerializeField] private UnlockableCollection unlockableCollection = null;
    [NotNull] [SerializeField] private Image notification = null;
    [NotNull] [SerializeField] private PetUiStyles petUiStyles = null;
    [NotNull] [SerializeField] private GameObject[] stars = null;
    
    public PlayerEntity Reference => reference;
    private PlayerEntity reference = null;

    private readonly CompositeDisposable composite = new CompositeDisposable();
    private Action<PetEntryUI> onClick = null;

    public void Init(PlayerEntity reference)
    {
        // The reference is stored before the null check. An entry given a null pet, or a pet
        // without a player object, keeps that reference but still shows the visuals from its last
        // use.
        this.reference = reference;
        if (reference == null || reference.PlayerObject == null)
        {
            return;
        }
        
        OnPlayerObjectChanged();
        // The color comes from the style's mana color table, keyed by the ability script's mana.
        levelImage.color = petUiStyles.ManaColors.ManaColors[reference.AbilityLoadout.AbilityScript.Mana];
        OnLevelChanged(reference.Level);
        SetupPetStars();
        
        // Drops the subscriptions to any previous pet before subscribing to this one.
        composite.Clear();
        reference.OnLevelChanged
                 .AsObservable()
                 .Subscribe(OnLevelChanged)
                 .AddTo(composite);

        reference.OnPlayerObjectChanged
                 .AsObservable()
                 .Subscribe(_ => OnPlayerObjectChanged())
                 .AddTo(composite);

        RefreshNotification();
    }

    void OnDisable()
    {
        composite.Clear();
    }

    void OnLevelChanged(int newLevel)
    {
        level.text = $"{newLevel}";
        // Power is recomputed on every level change, because it is read from the pet rather than
        // passed in.
        petPowerText.text = $"PP {reference.CalculatePower()}";
    }

    void OnPlayerObjectChanged()
    {
        petImage.sprite = reference.PlayerObject.PlayerIcon;
    }

    public void Kill()
    {
        // Clearing the callback before the despawn keeps a reused instance from invoking the old
        // list's handler.
        onClick = null;
        PoolManager.Despawn(transform);
    }

    public void SetOnClickAction(Action<PetEntryUI> clickAction)
    {
        onClick = clickAction;
    }

    public void OnClick()
    {
        // Clears the NEW_PET notification whose id is this pet's object Guid in the store's
        // notification state, before the click callback runs.
        Dispatcher.Dispatch<NotificationSimulation, NotificationAction>(Singleton<Boot>.Instance.GameStore.notificationSimulationState,
            new NotificationClearUnlockables
            {
                Topic = NotificationBadgeTopic.NEW_PET,
                NotificationId = this.reference.PlayerObject.Guid
            });
        gameEventPetNotificationChanged.Raise();
        onClick?.Invoke(this);
    }

    public void RefreshNotification()
    {
        notification.gameObject.SetActive(unlockableCollection.ShowNotification(this.reference.PlayerObject.Guid));   
    }

    public void ToggleSelected(bool selected)
    {
        selectedFrame.SetActive(selected);
    }

    private void SetupPetStars()
    {
        // The star rating is offset by one, so a rating of 0 lights one star and a rating of 2
        // lights three. Stars beyond the array length are ignored.
        var starCount = Singleton<Boot>.Instance.SaveSystem
                                       .PetCollection.GetPetStarRating(this.reference) + 1;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < starCount)   ;
        }
    }
}
