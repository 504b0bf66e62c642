/*
 * Plays a chest-opening timeline, then reveals the chest's rewards one entry at a time on a timer,
 * and on claim hands the shown entries and the chest on to the rest of the game. Initialize starts
 * the sequence. AddToAnimation spawns one entry per tick until the reward list runs out, then
 * shows the claim button. Clear returns the entries to the pool. One CompositeDisposable holds
 * whichever timer is running, so clearing it stops the reveal at any point.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.UI;

public class ChestRewardUI : MonoBehaviour
{
    [NotNull, SerializeField] private ChestCollection chestCollection = default;
    [NotNull, SerializeField] private UnityEngine.Playables.PlayableDirector buildIn = default;
    [NotNull, SerializeField] private TimelineAsset normalChestTimelineAsset = default;
    [NotNull, SerializeField] private TimelineAsset rareChestTimelineAsset = default;

    [NotNull, SerializeField] private RewardEntryUI entryPrefab = default;
    [NotNull, SerializeField] private Transform gridRoot = default;
    [NotNull, SerializeField] private Button claimButton = default;

    [SerializeField] private float itemDisplayDelay = 700f;
    [SerializeField] private float itemDisplayInterval = 300f;

    [NotNull, SerializeField] private GameEventChest gameEventClaimedChest = default;
    [NotNull, SerializeField] private GameEvent gameEventReturnToWorld = default;

    private readonly List<RewardEntryUI> entries = new List<RewardEntryUI>();
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    private Chest chest = default;

    public void Initialize(Chest chest)
    {
        Singleton<GameStateManager>.Instance.ChangeUIState();

        this.chest = chest;
        // Normal chests get one timeline and every other chest gets the rare one.
        buildIn.playableAsset = chest.IsNormal ? normalChestTimelineAsset : rareChestTimelineAsset;
        buildIn.Play();

        claimButton.gameObject.SetActive(false);
        // Drops any timer left over from a previous chest before a new one starts.
        disposables.Clear();
        // Sampling the per-frame stream fires once after itemDisplayDelay milliseconds, and the
        // handler then clears the set, which disposes this sampler, so it acts as a one-shot
        // delay.
        this.UpdateAsObservable()
            .Sample(System.TimeSpan.FromMilliseconds(itemDisplayDelay))
            .Subscribe(_ =>
           {
               disposables.Clear();
               AddToAnimation(0);
               
               Observable.Interval(System.TimeSpan.FromMilliseconds(itemDisplayInterval))
                    .Subscribe(idx =>
                    {
                        // Interval emits 0, 1, 2, so adding one continues after the entry shown at
                        // index 0: with three rewards, delay 700 and interval 300, entries appear
                        // near 700, 1000 and 1300 ms, and index 3 at 1600 ms shows the claim
                        // button.
                        var index = ((int)(idx + 1));
                        AddToAnimation(index);
                    }).AddTo(disposables);
           }).AddTo(disposables);
    }

    private void AddToAnimation(int index)
    {
        var rewardObject = RewardSystem.GetRewardObject(chest.RewardId);
        if (null != rewardObject && index < rewardObject.RewardData.Count)
        {
            var data = rewardObject.RewardData[index];

            // XP rewards get no entry, but the interval keeps running, so the next index is still
            // handled.
            if (data.ItemObject.ItemId == Singleton<Boot>.Instance.ItemSystem.XpId)
            {
                return;
            }                

            var spawnRoot = PoolManager.Spawn(entryPrefab.transform, Vector3.zero, Quaternion.identity, gridRoot);
            var rewardEntry = spawnRoot.GetComponent<RewardEntryUI>();
            rewardEntry.Initialize(data, chest.Level);
            entries.Add(rewardEntry);
        }
        else
        {
            // Past the last reward, or when there is no reward object, the claim button appears
            // and the timer is stopped.
            claimButton.gameObject.SetActive(true);
            disposables.Clear();
        }
    }

    public void Clear()
    {
        for (var i = 0; i < entries.Count; i++)
        {
            PoolManager.Despawn(entries[i].transform);
        }
        entries.Clear();
        // Also stops a reveal that is still in progress.
        disposables.Clear();
    }

    public void OnClick()
    {
        foreach(var entry in entries)
        {
            // Each entry records its rect transform under its item id before the events are
            // raised.
            entry.OnClaim();
        }

        gameEventClaimedChest.Raise(chest);
        gameEventReturnToWorld.Raise();

        // The database is saved only once the claim completes.
        chestCollection.Claim(chest, () =>
        {
            chestCollection.SaveDatabase();
        });
    }
}
