/*
 * Holds the player's pets as a dictionary from PetId to PetData and moves it to and from
 * Database.PlayerSaveGame.PetInventory through Convert. Load builds the inventory from the save
 * and seeds one starting pet when the save is empty. It can then prune pets and traits that no
 * longer match the given game data, and it returns the result as an observable. Save writes the
 * converted inventory back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;
using NetworkMessages;
using PuzzleMMOServer;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UniRx;
using UnityEngine;

namespace PuzzleMMOServer
{
    [Serializable]
    public class PetInventory 
    {
        #region PetDictionary
        public Dictionary<string,PetData> PetDictionary = new Dictionary<string, PetData>();
        public const string SaveKey = "PetInventoryDB";

        /// <summary>
        /// Every Load call sets this to the defaultPetData passed in, which may be null.
        /// </summary>
        public static PetData DefaultData = new PetData();

        /// <summary>
        /// Builds a one-entry dictionary holding an equipped, following pet for the given object.
        /// Any field missing from defaultPetData falls back to level 1, zero points, no traits and
        /// freshly rolled base traits.
        /// </summary>
        private static Dictionary<string,PetData> AddDefaultPetData(string startingPetObjectId, PetData defaultPetData = null)
        {
            
            var defaultPet = new PetData() {PetId = Guid.NewGuid().ToString(),
                Level = defaultPetData?.Level ?? 1,
                ProgressionPoints = defaultPetData?.ProgressionPoints ?? 0,
                Traits = defaultPetData?.Traits ?? new List<TraitData>(),
                BaseTraits = defaultPetData?.BaseTraits 
                             ?? PetService.RollForBaseTraits(startingPetObjectId),
                PlayerObjectId = startingPetObjectId, IsEquipped = true, IsFollowing = true
            };
            
            return new Dictionary<string, PetData> { { defaultPet.PetId, defaultPet } };
        }
        #endregion

        public static IObservable<PetInventory> Load(string startingPetId, PetData defaultPetData,
            List<PlayerObject> playersInGame = null, IEnumerable<TraitObject> allTraits = null)
        {
            var saveData = Database.PlayerSaveGame.PetInventory.Convert();
            DefaultData = defaultPetData;

            if (saveData.PetDictionary.Count == 0)
            {
                //Default data
                saveData.PetDictionary = AddDefaultPetData(startingPetId, defaultPetData);
            }

            // Patching runs before the trait cleanup, so pets dropped here are never examined
            // there.
            if (playersInGame != null)
            {
                PatchData(saveData, playersInGame);
            }

            if (allTraits != null)
            {
                foreach(var pet in saveData.PetDictionary.Values)
                {
                    // Drops trait entries whose TraitId matches no known TraitObject. A pet left
                    // with no base traits gets a new roll.
                    pet.BaseTraits?.RemoveAll(x => !allTraits.Any(y => y.Id == x.TraitId));
                    pet.Traits.RemoveAll(x => !allTraits.Any(y => y.Id == x.TraitId));
                    //If a pet has no base trait for whatever reason, give them a set
                    if (pet.BaseTraits == null || pet.BaseTraits.Count == 0)
                        pet.BaseTraits = PetService.RollForBaseTraits(pet.PlayerObjectId);
                }
            }

            return Observable.Return(saveData);
        }

        /// <summary>
        /// Removes pets whose PlayerObjectId matches none of the given player objects. For the
        /// remaining pets whose player object has a null abilityLoadout, it points them at that
        /// player's PetObject instead.
        /// </summary>
        private static void PatchData(PetInventory data, List<PlayerObject> playersInGame)
        {

            // ToList copies the values first, so entries can be removed from the dictionary while
            // the filtered copy is walked.
            data.PetDictionary.Values.ToList().Where(x => !playersInGame.Exists(y => y.Guid == x.PlayerObjectId))
                .ForEach(pet => { data.PetDictionary.Remove(pet.PetId);
                });

            foreach(var petData in data.PetDictionary.Values)
            {
                var player = playersInGame.FirstOrDefault(playerObject => playerObject.Guid == petData.PlayerObjectId);
                if(player != null && player.abilityLoadout == null)
                {
                    petData.PlayerObjectId = player.PetObject.Guid;
                }
            }
        }

        /// <summary>
        /// The conversion is assigned before returning, and the observable only signals completion.
        /// </summary>
        public IObservable<Unit> Save()
        {
            Database.PlayerSaveGame.PetInventory = this.Convert();
            return Observable.ReturnUnit();
        }
    }
}
