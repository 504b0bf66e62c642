/*
 * Creates, rolls, levels, evolves and releases pets stored in
 * Boot.Instance.Database.PetInventory.PetDictionary. Trait rolls read the pet gatcha pool entry
 * whose key Guid matches a pet's PlayerObjectId. The key supplies the base traits, and the value
 * is an array of slots, each a weighted pool from which one trait is drawn and then given a random
 * rating. Levelling and evolving spend inventory through InventoryService and check the cost
 * before changing the pet, while releasing pays currency out.
 */
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using PuzzleMMOServer;
using UnityEngine;
using Random = System.Random;

namespace PuzzleMMOServer
{
    public class PetService 
    {
        public static List<PetData> GetPetData()
        {
            return Boot.Instance.Database.PetInventory.PetDictionary.Values.ToList();
        }
        
        /// <summary>
        /// Gives the pet a new Guid as its key, the given level, zero progress, no slot traits and
        /// freshly rolled base traits, and stores it in the dictionary at once.
        /// </summary>
        public static PetData CapturePet(string playerObjectId, int level)
        {
            //Create pet data
            var captureData = new PetData
            {
                PetId = System.Guid.NewGuid().ToString(),
                Level = level,
                ProgressionPoints = 0,
                PlayerObjectId = playerObjectId,
                Traits = new List<TraitData>(),
                BaseTraits = RollForBaseTraits(playerObjectId)
            };

            //Save to DB
            Boot.Instance.Database.PetInventory.PetDictionary.Add(captureData.PetId, captureData);
            return captureData;
        }

        /// <summary>
        /// One shared generator serves every roll.
        /// </summary>
        private static readonly Random random = new Random();
        private static List<TraitData> RollForTraits(string playerObjectId)
        {
            var traitPool = Boot.Instance.TraitSystem.TraitPetGatcha.PetTraitPool
                .Where(entry => entry.Key.Guid == playerObjectId).Select(entry => entry.Value).FirstOrDefault();

            var traitDataList = new List<TraitData>();
            if (traitPool != null)
            {
                foreach (var traitEntry in traitPool)
                {
                    TraitObject traitObject = RollForTrait(traitEntry);

                    if (traitObject != null)
                    {
                        int traitRating = RollForRating(traitObject);
                        traitDataList.Add(new TraitData { TraitId = traitObject.Id, TraitRating = traitRating });   
                    }   
                }   
            }
            return traitDataList;
        }
        
        /// <summary>
        /// Returns one TraitData for each base trait object on the matching pool key, each with its
        /// own random rating. With no matching key the list is empty.
        /// </summary>
        public static List<TraitData> RollForBaseTraits(string playerObjectId)
        {
            var baseTraitPool = Boot.Instance.TraitSystem.TraitPetGatcha.PetTraitPool
                .Where(entry => entry.Key.Guid == playerObjectId).Select(entry => entry.Key.BaseTraitObjects).FirstOrDefault();
            var traitDataList = new List<TraitData>();
            if (baseTraitPool == null)
                return traitDataList;

            foreach(var baseTraits in baseTraitPool)
            {
                int traitRating = RollForRating(baseTraits);
                traitDataList.Add(new TraitData { TraitId = baseTraits.Id, TraitRating = traitRating });  
            }

            return traitDataList;
        }

        /// <summary>
        /// Rolls only the given slot of the matching pool. It returns null when no pool matches,
        /// when the index is past the last slot, or when the slot yields no trait.
        /// </summary>
        private static TraitData? RollForTrait(string playerObjectId, int slotIndex)
        {

            var traitPool = Boot.Instance.TraitSystem.TraitPetGatcha.PetTraitPool
                .Where(entry => entry.Key.Guid == playerObjectId).Select(entry => entry.Value).FirstOrDefault();

            if(traitPool != null && slotIndex < traitPool.Length)
            {
                var traitObject = RollForTrait(traitPool[slotIndex]);
                if (traitObject != null)
                {
                    int traitRating = RollForRating(traitObject);
                    return new TraitData { TraitId = traitObject.Id, TraitRating = traitRating };
                }
            }

            return null;
        }

        /// <summary>
        /// Ratings are indices into EffectPowerPerRating, so with three powers the result is 0, 1
        /// or 2.
        /// </summary>
        private static int RollForRating(TraitObject traitObject)
        {
            return random.Next(traitObject.EffectPowerPerRating.Count);
        }

        /// <summary>
        /// Weighted draw over running totals. Weights 5, 3 and 2 give totals 5, 8 and 10, so
        /// Next(10) yields 0 to 9. A choice of 6 picks the first total above it, which is 8, so the
        /// second trait is chosen.
        /// </summary>
        private static TraitObject RollForTrait(TraitPoolEntry traitPoolEntry)
        {
            var cumulativeWeight = 0;
            var cumulative = new List<System.Tuple<TraitObject, int>>();
            foreach(var entry in traitPoolEntry.Pool)
            {
                cumulativeWeight += entry.Weight;
                cumulative.Add(new System.Tuple<TraitObject, int>(entry.TraitObject, cumulativeWeight));
            }

            int choice = random.Next(cumulativeWeight);
            return cumulative.First(pair => pair.Item2 > choice).Item1;
        }

        /// <summary>
        /// The refund is the EvolveForRelease value at the pet's level, paid in SoftCurrency1Id
        /// before the pet is removed. An unknown id throws Invalid_Id and changes nothing.
        /// </summary>
        public static int ReleasePet(string petId)
        {
            var releaseValue = 0;
            PetData pet;
            if (Boot.Instance.Database.PetInventory.PetDictionary.TryGetValue(petId, out pet))
            {
                releaseValue =
                    Boot.Instance.PetProgressionSystem.GetProgressionDataForPet(pet.PlayerObjectId).EvolveForRelease.
                        GetValue(pet.Level);
                InventoryService.AwardItem(Boot.Instance.ItemSystem.SoftCurrency1Id, releaseValue);
                Boot.Instance.Database.PetInventory.PetDictionary.Remove(petId);
            }
            else
            {
                throw new PuzzleException(ErrorCode.Invalid_Id, "Invalid Pet Id");
            }

            return releaseValue;
        }

        /// <summary>
        /// Counts the trait slots in the matching pool, or returns 0 when no pool matches.
        /// </summary>
        public static int TraitCount(string playerObjectId)
        {
            var traitPool = Boot.Instance.TraitSystem.TraitPetGatcha.PetTraitPool
                .Where(entry => entry.Key.Guid == playerObjectId).Select(entry => entry.Value).FirstOrDefault();

            return traitPool?.Length ?? 0;
        }

        /// <summary>
        /// An empty id returns a new PetData that is never stored. An id missing from the
        /// dictionary makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static PetData UpdateXpPet(string petId, int xp)
        {
            if(string.IsNullOrEmpty(petId))
            {
                return new PetData();
            }

            //Get pet
            var data = Boot.Instance.Database.PetInventory.PetDictionary[petId];
            data.ProgressionPoints = data.ProgressionPoints + xp;
            SavePet(petId, data);

            return data;
        }

        /// <summary>
        /// Needs points equal to the player object's LevelProgression value at the current level,
        /// plus PetFoodRequired units of SoftCurrency2Id. Leftover points carry over, so 150 points
        /// against a cost of 100 leave 50 at the next level.
        /// </summary>
        public static PetData LevelUpPet(string petId)
        {
            //Get pet
            var data = Boot.Instance.Database.PetInventory.PetDictionary[petId];
            var player = PlayerSystem.GetPlayerObject(data.PlayerObjectId);

            var requiredFood = Boot.Instance.PetProgressionSystem.GetProgressionDataForPet(data.PlayerObjectId).PetFoodRequired.GetValue(data.Level);
            var xpToLevel = player.LevelProgression.GetValue(data.Level);
            if(data.ProgressionPoints < xpToLevel)
            {
                throw new PuzzleException(ErrorCode.Insufficent_Xp, "Not enough xp to level up");
            }

            if(!InventoryService.HasEnough(Boot.Instance.ItemSystem.SoftCurrency2Id, requiredFood))
            {
                throw new PuzzleException(ErrorCode.Inventory_Insufficient_Items, "Not enough gold to level up");
            }

            //extract gold
            InventoryService.Consume(Boot.Instance.ItemSystem.SoftCurrency2Id, requiredFood);

            data.Level++;
            data.ProgressionPoints = data.ProgressionPoints - xpToLevel;

            SavePet(petId, data);
            return data;
        }

        /// <summary>
        /// Each evolve costs the EvolveCost value at TimesRerolled + 1. With three costs a pet can
        /// evolve twice, at indices 1 and 2, and the third try throws No_Valid_Evolve.
        /// </summary>
        public static PetData RollPetTrait(string petId)
        {
            var data = Boot.Instance.Database.PetInventory.PetDictionary[petId];
            var player = PlayerSystem.GetPlayerObject(data.PlayerObjectId);
            var progressionData = Boot.Instance.PetProgressionSystem.GetProgressionDataForPet(data.PlayerObjectId);
            
            if (data.TimesRerolled + 1 >= progressionData.EvolveCost.Count())
                throw new PuzzleException(ErrorCode.No_Valid_Evolve, "Cannot evolve further.");

            var cost = progressionData.EvolveCost.GetValue(data.TimesRerolled + 1);

            var evolveId = Boot.Instance.ItemSystem.SoftCurrency1Id;
            if(InventoryService.HasEnough(evolveId, cost))
            {
                var rollObjectId = data.PlayerObjectId;
                if (player.EvolvedPlayerObject != null)
                {
                    // Rolls from the evolved pool; the pet switches to the evolved object only
                    // when a trait was rolled.
                    rollObjectId = player.EvolvedPlayerObject.Guid;
                }

                // Only slot 0 is rolled; the result replaces the first trait, or is added when the
                // pet has none.
                var trait = RollForTrait(rollObjectId, 0);
                if (trait != null)
                {
                    data.PlayerObjectId = rollObjectId;
                    if (data.Traits.Any())
                        data.Traits[0] = trait.Value;
                    else
                        data.Traits.Add(trait.Value);
                    // Currency is spent and TimesRerolled is counted only after a trait was
                    // rolled. A failed roll logs an error and returns the pet unchanged.
                    InventoryService.Consume(evolveId, cost);
                    data.TimesRerolled++;
                }
                else
                {
                    Debug.LogError("Error while rolling for traits!");
                }
            }
            else
            {
                throw new PuzzleException(ErrorCode.Insufficient_Evolve, "Insufficient evolve points.");
            }

            return data;
        }

        /// <summary>
        /// Ids not already in the dictionary are ignored, so this never adds a pet.
        /// </summary>
        public static void SavePet(string petId, PetData petData)
        {
            if(Boot.Instance.Database.PetInventory.PetDictionary.ContainsKey(petId))
            {
                Boot.Instance.Database.PetInventory.PetDictionary[petId] = petData;
            }
        }
    }
}
