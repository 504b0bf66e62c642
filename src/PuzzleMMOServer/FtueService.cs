/*
 * Keeps Ftue progress in the database's FtueProgress record, which holds a list of FtueData
 * entries and four string lists: disabled triggers, board triggers, triggered abilities and
 * triggered match effects. Every method is static and reaches that record through
 * Boot.Instance.Database, so the getters return the same lists that the update methods change in
 * place. The disabled-trigger, ability and match-effect updates only append ids, and board
 * triggers are only ever removed.
 */
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;

namespace PuzzleMMOServer
{
    public class FtueService 
    {
        public static List<FtueData> GetFtues ()
        {
            return Boot.Instance.Database.FtueProgress.FtueProgressionData;
        }
        
        public static List<string> GetDisabledTriggers ()
        {
            return Boot.Instance.Database.FtueProgress.DisabledTriggers;
        }
        
        public static List<string> GetBoardTriggers ()
        {
            return Boot.Instance.Database.FtueProgress.BoardTriggers;
        }
        
        public static List<string> GetTriggeredAbilities ()
        {
            return Boot.Instance.Database.FtueProgress.TriggeredAbilities;
        }
        
        public static List<string> GetTriggeredMatchEffects ()
        {
            return Boot.Instance.Database.FtueProgress.TriggeredMatchEffects;
        }
        
        /// <summary>
        /// Finds the first entry whose FtueId matches and overwrites its status. An unknown id
        /// throws PuzzleException with Invalid_Id and leaves every entry unchanged.
        /// </summary>
        public static FtueData UpdateFtueProgress(string ftueId, FtueStatusEnum status) 
        {
            var ftueData = Boot.Instance.Database.FtueProgress.FtueProgressionData
                .FirstOrDefault(item => item.FtueId == ftueId);

            if(ftueData == null)
            {
                throw new PuzzleException(ErrorCode.Invalid_Id, "Invalid Ftue Id");
            }

            ftueData.Status = status;
            return ftueData;
        }
        
        public static void UpdateDisabledTrigger(string triggerId) 
        {
            var disableTriggerList = Boot.Instance.Database.FtueProgress.DisabledTriggers;
            // The Contains check keeps each id in the list at most once, so calling again with the
            // same trigger does nothing.
            if (!disableTriggerList.Contains(triggerId))
            {
                disableTriggerList.Add(triggerId);
            }
        }

        /// <summary>
        /// Removes each given id from the board-trigger list and returns what is left. Ids not in
        /// the list are skipped, and List.Remove drops only the first match of each id.
        /// </summary>
        public static List<string> UpdateBoardTriggers(IList<string> triggerIds)
        {
            var boardTriggerList = Boot.Instance.Database.FtueProgress.BoardTriggers;
            foreach (var triggerId in triggerIds)
            {
                if (boardTriggerList.Contains(triggerId))
                {
                    boardTriggerList.Remove(triggerId);
                }
            }

            return boardTriggerList;
        }

        public static void UpdateTriggeredAbility(string abilityId)
        {
            var triggeredAbilitiesList = Boot.Instance.Database.FtueProgress.TriggeredAbilities;
            // Uses the same add-if-absent rule as disabled triggers.
            if(!triggeredAbilitiesList.Contains(abilityId))
            {
                triggeredAbilitiesList.Add(abilityId);
            }
        }
        
        public static void UpdateTriggeredMatchEffect(string matchEffectId)
        {
            var triggeredMatchEffectsList = Boot.Instance.Database.FtueProgress.TriggeredMatchEffects;
            if(!triggeredMatchEffectsList.Contains(matchEffectId))
            {
                triggeredMatchEffectsList.Add(matchEffectId);
            }
        }
    }
}
