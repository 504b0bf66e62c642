/*
 * Holds one progress record per achievement and copies the whole set from and to the player save
 * game. Load and Save each return an observable that already holds its result. Load converts the
 * saved info first, then pads it with entries for achievement ids it lacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;

namespace PuzzleMMOServer
{
    [Serializable]
    public class AchievementProgress
    {
        public const string SaveKey = "AchievementProgression";

        public List<AchievementData> AchievementProgressionData = new List<AchievementData>();

        /// <summary>
        /// Every achievement of the game gets an entry, so an achievement added since the last
        /// save starts locked.
        /// </summary>
        public static IObservable<AchievementProgress> Load(IEnumerable<AchievementScriptableObject> allAchievements)
        {
            var achievementProgress = Database.PlayerSaveGame.AchievementProgressInfo.Convert();
            foreach (var achievement in allAchievements)
            {
                // All is true on an empty list, so with no saved entries every achievement gets
                // one; each check scans the whole list.
                if (achievementProgress.AchievementProgressionData.All(data => data.AchievementId != achievement.AchievementId))
                {
                    achievementProgress.AchievementProgressionData.Add(new AchievementData(achievement.AchievementId));
                }
            }

            return Observable.Return(achievementProgress);
        }

        public IObservable<Unit> Save()
        {
            Database.PlayerSaveGame.AchievementProgressInfo = this.Convert();
            return Observable.ReturnUnit();
        }
    }
}
