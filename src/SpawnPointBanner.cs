/*
 * Pooled world-space banner that follows a spawn point and shows its level, its boss name when the
 * boss is a player entity, and a boss or regular style. The banner tracks the point's locked state
 * and hands clicks back to the owning manager. Because instances are reused, SetContext resets
 * listeners and subscriptions, and Kill clears references before despawning.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SpawnPointBanner : MonoBehaviour
{
    [NotNull, SerializeField]
    private Button button;
    [NotNull, SerializeField]
    private FollowTransform follow;
    [NotNull, SerializeField]
    private TextMeshProUGUI bossName;
    [NotNull, SerializeField]
    private TextMeshProUGUI levelText;

    [NotNull, SerializeField]
    private Transform regularBanner;
    [NotNull, SerializeField]
    private Transform bossBanner;
    [NotNull, SerializeField]
    private Image selector;
    [NotNull, SerializeField]
    private Sprite lockedSprite;
    [NotNull, SerializeField]
    private Sprite attackSprite;
    [NotNull, SerializeField]
    private Transform bannerRoot;

    private Action<SpawnPoint> onClick;
    private SpawnPoint spawnPoint;
    /// <summary>
    /// Distance threshold applied while the banner is forced visible.
    /// </summary>
    private readonly float showDistanceThreshold = 100;
    private float defaultDistanceThreshold;
    private UILod lod;
    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

    private void Awake()
    {
        lod = GetComponent<UILod>();

        // The LOD's own threshold is captured so ForceShow(false) can restore it; without a UILod
        // it defaults to 100.
        defaultDistanceThreshold = lod != null
            ? lod.distanceThreshold
            : showDistanceThreshold;
    }

    private void OnDisable()
    {
        // Drops the locked-state subscription when the banner is disabled.
        compositeDisposable.Clear();
    }

    public void SetContext(SpawnPoint spawnPoint, Action<SpawnPoint> OnClick)
    {
        onClick = OnClick;
        // Listeners are removed first so a reused banner does not fire an earlier point's
        // callback.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(OnContextClick);

        this.spawnPoint = spawnPoint;

        CharacterVisual character = spawnPoint.GetWaveBossCharacter();

        if (PlayerEntityState.PlayerEntities.TryGetValue(character.InstanceId, out PlayerEntity playerEntity))
        {
            bossName.text = playerEntity.PlayerObject.PlayerName;
        }

        follow.Target = spawnPoint.SpawnPosition;
        if (lod)
            lod.Init(false);
        // Clearing before the new subscription detaches the previous spawn point's locked-state
        // stream.
        compositeDisposable.Clear();

        // An exact type check, so only SpawnObjectBoss itself selects the boss style.
        if (spawnPoint.SpawnData.GetType() == typeof(SpawnObjectBoss))
        {
            bossBanner.gameObject.SetActive(true);
            regularBanner.gameObject.SetActive(false);
        }
        else
        {
            bossBanner.gameObject.SetActive(false);
            regularBanner.gameObject.SetActive(true);
        }

        UpdateLockedState(spawnPoint.IsLocked);
        spawnPoint.OnLockedChanged.AsObservable().Subscribe(UpdateLockedState).AddTo(compositeDisposable);
        levelText.text = spawnPoint.SpawnData.LevelName;
    }

    private void UpdateLockedState(bool isLocked)
    {
        selector.sprite = isLocked
            ? lockedSprite
            : attackSprite;

        // A locked point hides the banner body and keeps the locked selector sprite.
        bannerRoot.gameObject.SetActive(!isLocked);
    }

    public void Kill()
    {
        follow.Target = null;
        spawnPoint = null;
        onClick = null;
        button.onClick.RemoveAllListeners();
        PoolManager.Despawn(transform);
    }

    public void ForceShow(bool alwaysShow)
    {
        if (lod)
            lod.distanceThreshold = alwaysShow
                ? showDistanceThreshold
                : defaultDistanceThreshold;
    }

    /// <summary>
    /// Restores the normal LOD distance, taps the followed target if it is tappable, and then
    /// reports the click.
    /// </summary>
    private void OnContextClick()
    {
        ForceShow(false);
        follow.Target.GetComponent<ITappable>()?.Tap();
        onClick?.Invoke(spawnPoint);
    }
}
