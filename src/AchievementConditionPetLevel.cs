/*
 * Tracks pet level. Initialize subscribes one handler to the level-change streams of Pet1, Pet2
 * and Pet3, and each change writes the reported level straight into progress. Progress therefore
 * shows the level of whichever pet changed last, not the highest level.
 */
using NetworkMessages;
using UniRx;
using UnityEngine;

public class AchievementConditionPetLevel : BaseAchievementConditionScriptable
{
    [SerializeField] private int targetAmount = 1;

    private Achievement achievement;
    
    private object[] paramList;

    private CompositeDisposable compositeDisposable;

    public override void Initialize(IAchievement achievement) {
        this.achievement = (Achievement) achievement;
        
        // Clearing the existing composite disposes the old subscriptions, so repeated Initialize
        // calls keep three handlers and no more.
        if (compositeDisposable == null) {
            compositeDisposable = new CompositeDisposable();
        } else {
            compositeDisposable.Clear();
        }

        var gameStore = Singleton<Boot>.Instance.GameStore;
        gameStore.Pet1.OnLevelChanged.AsObservable().Subscribe(OnPlayerLevelup).AddTo(compositeDisposable);
        gameStore.Pet2.OnLevelChanged.AsObservable().Subscribe(OnPlayerLevelup).AddTo(compositeDisposable);
        gameStore.Pet3.OnLevelChanged.AsObservable().Subscribe(OnPlayerLevelup).AddTo(compositeDisposable);
        
        paramList = new object[]{targetAmount};
    }

    private void OnPlayerLevelup(int level) {
        // Level changes while the achievement is NONE, LOCKED or EXPIRED are ignored.
        if (achievement.StatusProperty.Value == AchievementStatusEnum.NONE
            || achievement.StatusProperty.Value == AchievementStatusEnum.LOCKED
            || achievement.StatusProperty.Value == AchievementStatusEnum.EXPIRED
        ) {
            return;
        }
        
        // For example, Pet1 reaching 12 and then Pet2 reaching 5 leaves progress at 5.
        achievement.ProgressProperty.Value = level;
        achievement.CheckCompletionAndUpdate();
    }

    public override bool IsSuccessful() {
        return achievement.StatusProperty.Value == AchievementStatusEnum.STARTED
               && achievement.Progress >= targetAmount;
    }

    public override int Target() {
        return targetAmount;
    }
    
    public override object[] DescriptionParams() {
        return paramList;
    }
}
