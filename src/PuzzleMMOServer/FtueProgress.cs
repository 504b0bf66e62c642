/*
 * Holds the player's ftue progress, which is per-ftue data plus lists of trigger ids, and moves it
 * between Database.PlayerSaveGame and memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;

namespace PuzzleMMOServer
{
    [Serializable]
    public class FtueProgress
    {
        public const string SaveKey = "FtueProgression";

        public List<FtueData> FtueProgressionData = new List<FtueData>();
        public List<string> DisabledTriggers = new List<string>();
        public List<string> BoardTriggers = new List<string>();
        public List<string> TriggeredAbilities = new List<string>();
        public List<string> TriggeredMatchEffects = new List<string>();

        /// <summary>
        /// Every ftue of the game gets an entry. A first start arms every board trigger; they are
        /// consumed as they fire, so later loads keep the saved list.
        /// </summary>
        public static IObservable<FtueProgress> Load(IEnumerable<FtueScriptableObject> allFtues, IEnumerable<FtueBoardTriggerData> allBoardTriggers)
        {
            // This must be read before converting, because a null FtueProgressInfo is the only
            // sign that the save never held ftue info.
            var isFirstStart = Database.PlayerSaveGame.FtueProgressInfo == null;
            var ftueProgress = Database.PlayerSaveGame.FtueProgressInfo.Convert();
            foreach (var ftue in allFtues)
            {
                // Adds an entry for each catalog ftue the save lacks, so an ftue added after the
                // save was made starts fresh. Saved entries for ftues missing from the catalog are
                // kept.
                if (ftueProgress.FtueProgressionData.All(data => data.FtueId != ftue.FtueId))
                {
                    ftueProgress.FtueProgressionData.Add(new FtueData(ftue.FtueId));
                }
            }

            if (isFirstStart)
            {
                // Replaces the list outright with every trigger's Guid.
                ftueProgress.BoardTriggers = allBoardTriggers.Select(trigger => trigger.Guid).ToList();
            }

            return Observable.Return(ftueProgress);
        }

        public IObservable<Unit> Save()
        {
            // This overwrites the save's ftue info, which reaches disk only when Database.Save
            // serializes the whole save.
            Database.PlayerSaveGame.FtueProgressInfo = this.Convert();
            return Observable.ReturnUnit();
        }
    }
}
