/*
 * Tracks per-player achievement records held in Boot.Instance.Database, checking each one against
 * its definition from Boot.Instance.AchievementSystem. UpdateAchievementProgress writes progress
 * and status and stamps start and expiry times. ClaimAchievementReward pays out the current
 * level's rewards through InventoryService, then either advances a level or finishes. GetDailies
 * relocks lapsed daily entries and tops up the active daily set by random pick. Times are UTC file
 * times, and every daily expiry set here is the next UTC midnight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UnityEngine;

namespace PuzzleMMOServer
{
    public class AchievementService
    {
        static System.Random rnd = new System.Random();

        public static List<AchievementData> GetInventory()
        {
            return Boot.Instance.Database.AchievementProgress.AchievementProgressionData;
        }

        public static void SaveAchievement(List<AchievementData> achievement)
        {
            Boot.Instance.Database.AchievementProgress.AchievementProgressionData = achievement;
        }

        public static AchievementData UpdateAchievementProgress(string achievementId, int progress, AchievementStatusEnum status)
        {
            // An unknown id throws Invalid_Id before anything changes.
            var achievement = Boot.Instance.Database.AchievementProgress.AchievementProgressionData.FirstOrDefault(item => item.AchievementId == achievementId);
            if (achievement == null)
            {
                throw new PuzzleException(ErrorCode.Invalid_Id, "Invalid Achievement Id");
            }

            // A missing definition also throws with the record untouched, since the tag and expiry
            // checks below need it.
            var achievementScriptableObject = Boot.Instance.AchievementSystem.GetAchievement(achievement.AchievementId);

            if (achievementScriptableObject == null)
            {
                throw new PuzzleException(ErrorCode.Invalid_Id, "Invalid Achievement Scriptable Object Id");
            }

            var unix = DateTime.UtcNow;
            var previousStatus = achievement.Status;
            achievement.LastUpdateTime = unix.ToFileTimeUtc();
            achievement.Progress = progress;
            // The caller's status is written first; the checks below use previousStatus, captured
            // before this overwrite.
            achievement.Status = status;

            // Only the LOCKED to STARTED move stamps StartTime; a daily started at 15:30 on the
            // 4th expires at 00:00 on the 5th.
            if(previousStatus == AchievementStatusEnum.LOCKED && status == AchievementStatusEnum.STARTED)
            {
                achievement.StartTime = unix.ToFileTimeUtc();
                if (achievementScriptableObject.ContainsTag(Boot.Instance.AchievementSystem.dailyTag))
                {
                    var newDate = unix.Date.AddDays(1);
                    achievement.ExpiryTime = newDate.ToFileTimeUtc();
                }
            }
            else if(achievement.Status == AchievementStatusEnum.STARTED && achievementScriptableObject.HasExpiry 
                &&  (achievement.ExpiryTime - unix.ToFileTimeUtc() <= 0))
            {
                // Skipped on the unlock move, so a freshly started record is never expired in the
                // same call; otherwise a STARTED record whose expiry has been reached becomes
                // EXPIRED, overriding the caller's status.
                achievement.Status = AchievementStatusEnum.EXPIRED;
            }
                
            return achievement;
        }

        public static AchievementData ClaimAchievementReward(string achievementId, Action action = null)
        {
            var achievement = Boot.Instance.Database.AchievementProgress.AchievementProgressionData.FirstOrDefault(item => item.AchievementId == achievementId);
            if (achievement == null)
            {
                throw new PuzzleException(ErrorCode.Invalid_Id, "Invalid Achievement Id");
            }

            var achievementScriptableObject = Boot.Instance.AchievementSystem.GetAchievement(achievement.AchievementId);
            if (achievementScriptableObject == null)
            {
                throw new PuzzleException(ErrorCode.Invalid_Id, "Invalid Achievement Scriptable Object Id");
            }

            // Rewards come from the current Level, and a null result throws even when the record
            // is not COMPLETED.
            var rewards = achievementScriptableObject.Rewards(achievement.Level);
            if (rewards == null)
            {
                throw new PuzzleException(ErrorCode.Failure, "Invalid Reward setup");
            }

            // Any other status returns the record unchanged and never runs the callback.
            if (achievement.Status == AchievementStatusEnum.COMPLETED)
            {
                achievement.LastClaimedLevel++;
                InventoryService.AwardItems(rewards.Select(reward => new AwardData()
                {
                    ItemId = reward.ItemObject.ItemId,
                    ItemQty = reward.Qty
                }).ToList());

                // No rewards for the next level means the last tier was claimed; otherwise the
                // record advances one level and returns to STARTED.
                if (achievementScriptableObject.Rewards(achievement.Level + 1) == null)
                {
                    achievement.Status = AchievementStatusEnum.REWARDED;
                    // A daily is reset to LOCKED so GetDailies can pick it again, while other
                    // achievements restart at once.
                    if (achievementScriptableObject.ResetOnComplete)
                    {
                        achievement.Level = 0;
                        achievement.LastClaimedLevel = 0;
                        achievement.Progress = 0;
                        if (achievementScriptableObject.ContainsTag(Boot.Instance.AchievementSystem.dailyTag))
                        {
                            achievement.Status = AchievementStatusEnum.LOCKED;
                        }
                        else
                        {
                            achievement.Status = AchievementStatusEnum.STARTED;
                        }
                    }
                }
                else
                {
                    achievement.Status = AchievementStatusEnum.STARTED;
                    achievement.Level++;
                }

                action?.Invoke();
            }

            return achievement;
        }

        public static List<AchievementData> GetDailies()
        {
            var unix = DateTime.UtcNow;
            var newDate = unix.Date.AddDays(1);
        
            List<AchievementData> dailies = new List<AchievementData>();
            IList<AchievementData> unlockedDailies = new List<AchievementData>();
            foreach (var achievement in Boot.Instance.Database.AchievementProgress.AchievementProgressionData)
            {
                if (Boot.Instance.AchievementSystem.GetAchievement(achievement.AchievementId).ContainsTag(Boot.Instance.AchievementSystem.dailyTag))
                {
                    var isStarted = achievement.Status == AchievementStatusEnum.STARTED;
                    var isCompleted = achievement.Status == AchievementStatusEnum.COMPLETED;
                    var isExpired = achievement.Status == AchievementStatusEnum.EXPIRED;
                    var isRewarded = achievement.Status == AchievementStatusEnum.REWARDED;
                    var isLocked = achievement.Status == AchievementStatusEnum.LOCKED;
                    // True when the expiry is at or before now, e.g. a midnight expiry checked at
                    // 00:05 gives a negative difference.
                    var inTime = achievement.ExpiryTime - unix.ToFileTimeUtc() <= 0;
                    if (isLocked)
                    {
                        unlockedDailies.Add(achievement);
                    }
                    else if (isExpired || (isStarted && inTime) || (isRewarded && inTime))
                    {
                        // Expired dailies, and started or rewarded ones past expiry, are relocked
                        // but not added to this call's pool.
                        achievement.Status = AchievementStatusEnum.LOCKED;
                    }
                    else if ((isCompleted && inTime) || !isExpired)
                    {
                        // Expired entries were taken above, so every remaining status lands here:
                        // started or rewarded before expiry, and completed whatever its expiry.
                        dailies.Add(achievement);
                    }
                }
            }

            // Refill runs only when the active set is short and the locked pool covers the whole
            // gap; with maxDailies 3, one active and four locked fill two slots, one active and
            // one locked fill none.
            if (dailies.Count < Boot.Instance.AchievementSystem.maxDailies && dailies.Count + unlockedDailies.Count >= Boot.Instance.AchievementSystem.maxDailies)
            {
                IList<int> counter = new List<int>();
                var isTrue = false;
                int index;
                // Each pass fills one slot, and counter persists across passes so no pool index is
                // picked twice.
                for (var i = dailies.Count; i < Boot.Instance.AchievementSystem.maxDailies; i++)
                {
                    while (counter.Count < unlockedDailies.Count)
                    {
                        isTrue = false;
                        // A repeated index is redrawn; the while guard ends drawing once every
                        // pool index is used.
                        index = rnd.Next(unlockedDailies.Count);
                        if (counter.Count == 0)
                        {
                            counter.Add(index);
                            isTrue = true;
                        }
                        else if (!counter.Contains(index))
                        {
                            counter.Add(index);
                            isTrue = true;
                        }

                        if (isTrue)
                        {
                            // The pick is fully reset and started with expiry at the next UTC
                            // midnight.
                            var achievement = unlockedDailies[index];
                            achievement.StartTime = unix.ToFileTimeUtc();
                            achievement.LastUpdateTime = unix.ToFileTimeUtc();
                            achievement.ExpiryTime = newDate.ToFileTimeUtc();
                            achievement.Progress = 0;
                            achievement.Level = 0;
                            achievement.LastClaimedLevel = 0;
                            achievement.Status = AchievementStatusEnum.STARTED;
                            dailies.Add(achievement);
                            break;
                        }
                    }
                }
            }
            return dailies;
        }
    }
}
