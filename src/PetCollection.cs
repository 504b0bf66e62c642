/*
 * Holds the player's pet roster as a reactive list and keeps it in step with the game server.
 * LoadDatabase fetches all pet data, rebuilds Pets and the per-pet data cache, pushes trait state
 * through the dispatcher and fills the per-mana equip slots. Refresh and RefreshObservable wrap
 * that load, and the capture, release, level-up and trait-roll requests call it again before
 * raising their game events. Equip and follow state live both in cached PetData flags and in
 * equippedPets and currentFollow, and the equip and follow methods update them together. Cost and
 * reward helpers read progression tables at the pet's level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using NetworkMessages;
using Networking;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

/// <summary>
/// Created as an asset from the Player/PetCollection menu, so everything referencing that asset
/// shares one roster, cache and set of equip slots.
/// </summary>
[CreateAssetMenu(menuName = "Player/PetCollection")]
public class PetCollection : SerializedScriptableObject
{
  [NotNull]
  [SerializeField]
  private GameEvent gameEventPetCollectionChanged;

  [NotNull]
  [SerializeField]
  private GameEventString gameEventPetEquipped;

  [NotNull]
  [SerializeField]
  private GameEventString gameEventPetUnequipped;

  [NotNull]
  [SerializeField]
  private GameEventString gameEventPetLevelUp;

  [NotNull]
  [SerializeField]
  private GameEventString gameEventPetFollowed;

  [NotNull]
  [SerializeField]
  private GameEventString gameEventPetUnfollowed;

  [NotNull]
  [SerializeField]
  private GameEventString gameEventPetReleased;

  [NotNull]
  [SerializeField]
  private GameEventString gameEventPetCaptured;

  [NotNull]
  [SerializeField]
  private GameEventString gameEventPetEvolved;

  /// <summary>
  /// Carries the failure messages and also the release success message.
  /// </summary>
  [NotNull]
  [SerializeField]
  private GameEventErrorMessage gameEventErrorMessage;

  [NotNull]
  [SerializeField]
  private AbilityLoadoutData abilityLoadout;

  [NotNull]
  [SerializeField]
  private ItemCollection itemCollection;

  /// <summary>
  /// Roster cap reported by MaxPet and HasMaxPet.
  /// </summary>
  [SerializeField]
  private int maxPet = 50;

  /// <summary>
  /// One equip slot per mana, set up in the inspector. Only manas present as keys can hold an
  /// equipped pet, and OnEquip throws KeyNotFoundException for any other mana.
  /// </summary>
  [SerializeField]
  private Dictionary<ManaScriptableObject, PlayerReference> equippedPets = new();

  [SerializeField]
  private ErrorMessage releasePetSuccessMessage;

  [SerializeField]
  private ErrorMessage levelUpInsufficientGoldErrorMessage;

  [SerializeField]
  private ErrorMessage levelUpInsufficientXpErrorMessage;

  [SerializeField]
  private ErrorMessage rollInsufficientPetEssenceErrorMessage;

  /// <summary>
  /// Rebuilt on every load: cleared when the server reply arrives, then one entity is added per pet
  /// whose player object resolves.
  /// </summary>
  public ReactiveCollection<PlayerEntity> Pets { get; } = new();

  /// <summary>
  /// At most one pet follows at a time, compared by reference. During a load it is set only for
  /// pets flagged IsFollowing.
  /// </summary>
  private PlayerEntity currentFollow;

  private PlayerEntity highlightedPet;

  private Item petFood;

  private Item evolvePoints;

  /// <summary>
  /// petFood and evolvePoints are resolved on the first LoadDatabase, so these properties throw
  /// NullReferenceException if read before it.
  /// </summary>
  public IntReactiveProperty OnPetFoodChanged => petFood.ItemQty;

  public IntReactiveProperty OnEvolvePointsChanged => evolvePoints.ItemQty;

  public Item PetFoodResource => petFood;

  public Item EvolveResource => evolvePoints;

  public int MaxPet => maxPet;

  /// <summary>
  /// With the default cap of 50, the fiftieth pet already makes this true.
  /// </summary>
  public bool HasMaxPet => Pets.Count >= maxPet;

  public PlayerEntity HighlightedPet => highlightedPet;

  private PetData defaultPetData;

  /// <summary>
  /// Server PetData keyed by PetId. The equip, follow, save and cost methods read and change these
  /// objects, and level-up and trait-roll replies replace single entries.
  /// </summary>
  private Dictionary<string, PetData> petDataDictionary = new();

  /// <summary>
  /// Returns null for unknown ids instead of throwing.
  /// </summary>
  private PetData GetPetData(string petId)
  {
    if (!petDataDictionary.TryGetValue(petId, out var value)) return null;
    return value;
  }

  [CanBeNull]
  public PlayerObject GetPetPlayerObject(string petId)
  {
    // Linear search by PlayerId; null when no pet in the roster matches.
    var petEntity = Pets.FirstOrDefault(entity => entity.PlayerId == petId);
    return petEntity?.PlayerObject;
  }

  public IObservable<Unit> LoadDatabase()
  {
    // Item lookups are kept after the first call, so later reloads skip them.
    if (petFood is null)
    {
      petFood = itemCollection.FindItem(Boot.Instance.ItemSystem.SoftCurrency2Id);
    }

    if (evolvePoints is null)
    {
      evolvePoints = itemCollection.FindItem(Boot.Instance.ItemSystem.SoftCurrency1Id);
    }

    return GameServer.GetPlayerService()
                     .RequestPetData()
                     .ContinueWith(message =>
                                   {
                                     // Cleared inside the reply handler, so the roster keeps its
                                     // old contents until the server answers.
                                     Pets.Clear();
                                     var petDataResponse = (PetDataResponse)message.Payload;
                                     return LoadDatabaseInternal(petDataResponse);
                                   });
  }

  /// <summary>
  /// Completes synchronously with a single Unit after the roster, slots and loadout are rebuilt and
  /// the change event is raised.
  /// </summary>
  private IObservable<Unit> LoadDatabaseInternal([NotNull] PetDataResponse petDataResponse)
  {
    defaultPetData = petDataResponse.DefaultPetData;
    foreach (var petData in petDataResponse.PetDataList)
    {
      var playerObject = PlayerSystem.GetPlayerObject(petData.PlayerObjectId);
      // Pets whose player object is unknown locally are skipped: no entity, no slot, no trait
      // update.
      if (playerObject == null)
      {
        continue;
      }

      // Rebuilt from the whole response list, skipped entries included, so GetPetData still finds
      // pets that never reached Pets. It is only reassigned once some entry resolves.
      petDataDictionary = petDataResponse.PetDataList.ToDictionary(entry => entry.PetId, entry => entry);
      // The entity's PlayerId is the PetId, which is how GetPetData and the other lookups join
      // entities to cached data.
      var playerEntity = PlayerEntityFactory.CreatePlayerEntity(petData.PetId, playerObject, petData.Level, false);
      playerEntity.ProgressionPoints = petData.ProgressionPoints;
      // Traits and base traits are rebuilt from their ids and ratings and sent through the
      // dispatcher rather than set on the entity directly.
      var traits = petData.Traits.Select(petDataTrait =>
                                         new Trait(Boot.Instance.TraitSystem
                                                       .GetTrait(petDataTrait.TraitId),
                                                   petDataTrait.TraitRating,
                                                   playerEntity))
                          .ToList();
      var baseTraits = petData.BaseTraits.Select(petDataTrait =>
                                                 new Trait(Boot.Instance.TraitSystem
                                                               .GetTrait(petDataTrait.TraitId),
                                                           petDataTrait.TraitRating,
                                                           playerEntity))
                               .ToList();
      Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState,
                          new PlayerActionUpdateTraits
                          {
                            Id = playerEntity.PlayerId,
                            Traits = traits,
                            BaseTraits = baseTraits
                          });
      // Only pets the server marks equipped, whose player object has an ability loadout and whose
      // mana has a slot, claim that slot here. A later equipped pet of the same mana overwrites an
      // earlier one.
      if (playerEntity.PlayerObject.abilityLoadout != null && petData.IsEquipped &&
          equippedPets.ContainsKey(playerEntity.AbilityLoadout.ManaScript))
      {
        if (equippedPets.TryGetValue(playerEntity.AbilityLoadout.ManaScript, out var manaPlayerRef))
        {
          manaPlayerRef.SetReference(playerEntity);
          UpdateAbilityLoadout(playerEntity);
        }
        else
        {
          petData.IsEquipped = false;
        }
      }

      Pets.Add(playerEntity);
      // If several pets are flagged following, the last one in the list wins.
      if (petData.IsFollowing) currentFollow = playerEntity;
    }

    // Second pass: any slot that is empty or holds a pet no longer in Pets takes the first pet of
    // that mana in Pets order and marks it equipped. As a result, every mana that has at least one
    // pet ends up with an equipped pet.
    foreach (var manaPlayerRef in equippedPets)
    {
      if (manaPlayerRef.Value.Reference.Value != null && Pets.Contains(manaPlayerRef.Value.Reference.Value)) continue;
      var petEntity = Pets.FirstOrDefault(x => x.AbilityLoadout.ManaScript == manaPlayerRef.Key);
      if (petEntity is null) continue;
      // The flag is set on the response's own PetData object, which is the same object the cache
      // holds, so IsEquipped reports the new pick.
      var petData = petDataResponse.PetDataList.Find(x => x.PetId == petEntity.PlayerId);
      if (petData == null) continue;
      petData.IsEquipped = true;
      manaPlayerRef.Value.SetReference(petEntity);
      UpdateAbilityLoadout(petEntity);
    }

    // Raised once per load after both passes, so listeners see the finished roster.
    gameEventPetCollectionChanged.Raise();
    return Observable.ReturnUnit();
  }

  public void Refresh(Action callback = null)
  {
    // The subscription is not kept; the callback runs only after a load that emits.
    LoadDatabase().Subscribe(_ => { callback?.Invoke(); });
  }

  public IObservable<Unit> RefreshObservable()
  {
    return LoadDatabase();
  }

  /// <summary>
  /// Reads the cached flag, not the slots; false for null or uncached pets.
  /// </summary>
  public bool IsEquipped(PlayerEntity petEntity)
  {
    if (petEntity is null) return false;
    var petData = GetPetData(petEntity.PlayerId);
    return petData?.IsEquipped ?? false;
  }

  public bool IsReleaseAllowed(PlayerEntity petEntity)
  {
    // Counts the pets sharing this pet's mana, itself included, so release needs at least one
    // other pet of that mana and is refused for the default pet's player object. For example, with
    // two water pets either may be released unless it uses the default object.
    return Pets.Count(pet =>
                        pet.PlayerObject.abilityLoadout.Mana == petEntity.PlayerObject.abilityLoadout.Mana) > 1 &&
           petEntity.PlayerObjectId != defaultPetData.PlayerObjectId;
  }

  public bool IsFollowing(PlayerEntity petEntity)
  {
    if (petEntity is null) return false;
    // A separate entity object for the same pet does not count.
    return ReferenceEquals(currentFollow, petEntity);
  }

  public bool CanUnlock(PlayerEntity petEntity)
  {
    if (petEntity is null) return false;
    // True only while the pet has no traits.
    return petEntity.Traits.Count < 1;
  }

  public bool HasEnoughToRollTrait(PlayerEntity petEntity)
  {
    if (petEntity is null) return false;
    // GetTraitRollCost returns 0 once its cost table is used up, so this is then true even with no
    // evolve points.
    return evolvePoints.ItemQty.Value >= GetTraitRollCost(petEntity);
  }

  /// <summary>
  /// Copies the entity's level and progression points into the cached PetData and sends that
  /// object. Pets not in the cache complete at once without a request.
  /// </summary>
  public IObservable<Unit> Save(PlayerEntity petEntity)
  {
    var petData = GetPetData(petEntity.PlayerId);
    if (petData != null)
    {
      petData.Level = petEntity.Level;
      petData.ProgressionPoints = petEntity.ProgressionPoints;
      petData.IsEquipped = IsEquipped(petEntity);
      return GameServer.GetPlayerService().RequestPetSave(petEntity.PlayerId, petData).Select(_ => Unit.Default);
    }

    return Observable.ReturnUnit();
  }

  public static int GetFeedAmount(PlayerEntity petEntity)
  {
    // Pet food needed at the current level; the same table as GetLevelUpGoldCost, looked up by
    // player object instead of Guid.
    if (petEntity is null) return 0;
    var progressionData = Boot.Instance.PetProgressionSystem.GetProgressionDataForPet(petEntity.PlayerObject);
    return progressionData.PetFoodRequired.GetValue(petEntity.Level);
  }

  public bool CanEvolve(PlayerEntity petEntity)
  {
    if (petEntity is null) return false;
    var progressionData = Boot.Instance.PetProgressionSystem.GetProgressionDataForPet(petEntity.PlayerObject);
    var petData = GetPetData(petEntity.PlayerId);
    // Needs enough pet food for the current level and progression points at or above that level's
    // threshold. For example, with a food cost of 30 and a threshold of 100 at level 4, it takes
    // 30 food and 100 points.
    return petFood.ItemQty.Value >= progressionData.PetFoodRequired.GetValue(petEntity.Level) &&
           petData.ProgressionPoints >= petEntity.PlayerObject.LevelProgression.GetValue(petEntity.Level);
  }

  //Get all pet caught and save
  public IObservable<Unit> SaveDatabase()
  {
    // Saves every pet in parallel; WhenAll emits once all saves have finished.
    return Pets.Select(Save)
               .WhenAll();
  }

  [NotNull]
  public IObservable<PetData> OnCapture(PlayerEntity petEntity, [NotNull] ItemScriptableObject itemObject)
  {
    // A null pet yields one null PetData rather than an error.
    if (petEntity is null) return Observable.Return<PetData>(null);
    return GameServer.GetPlayerService()
                     .RequestCapturePet(petEntity.PlayerObject.Guid, petEntity.Level)
                     .ContinueWith(message =>
                                   {
                                     // A captured pet is equipped only if its mana's slot is
                                     // empty. An unresolved player object leaves it marked
                                     // equipped.
                                     var isEquipped = true;
                                     var response = (PetCaptureResponse)message.Payload;
                                     var playerObject = PlayerSystem.GetPlayerObject(response.PetData.PlayerObjectId);
                                     if (playerObject != null)
                                     {
                                       foreach (var manaPlayerRef in equippedPets)
                                       {
                                         if (manaPlayerRef.Value.Reference.Value != null &&
                                             manaPlayerRef.Key == playerObject.abilityLoadout.Mana)
                                         {
                                           isEquipped = false;
                                           break;
                                         }
                                       }
                                     }

                                     // Set on the reply's PetData, which is what the caller
                                     // receives after the roster reload.
                                     response.PetData.IsEquipped = isEquipped;
                                     // The catch notification and the emitted value wait for the
                                     // reload to finish.
                                     return RefreshObservable().ContinueWith(_ =>
                                      {
                                        Dispatcher.Dispatch(Boot.Instance.GameStore.notificationSimulationState,
                                          new NotificationPetCatch
                                          {
                                            PetObject = petEntity.PlayerObject,
                                            ItemObject = itemObject
                                          });
                                        return Observable.Return(response.PetData);
                                      });
                                   });
  }

  /// <summary>
  /// Nothing reaches the caller. The outcome shows only through the released event, the success
  /// message and the notification.
  /// </summary>
  public void OnRelease(PlayerEntity petEntity)
  {
    if (petEntity is null) return;
    GameServer.GetPlayerService()
              .RequestReleasePet(petEntity.PlayerId)
              .Subscribe(message =>
                         {
                           // Replies whose payload is not a release response are dropped without a
                           // reload.
                           if (!(message.Payload is PetReleaseResponse response)) return;
                           // Events fire only after the reload completes.
                           Refresh(() =>
                                   {
                                     gameEventPetReleased.Raise(petEntity.PlayerId);
                                     itemCollection.Refresh();
                                     gameEventErrorMessage.Raise(releasePetSuccessMessage);
                                     Dispatcher.Dispatch(Boot.Instance.GameStore.notificationSimulationState,
                                       new NotificationPetRelease
                                       {
                                         PetObject = petEntity.PlayerObject,
                                         CurrencyAmount = response.SoftCurrencyQty
                                       });
                                   });
                         });
  }

  /// <summary>
  /// The pet is not null-checked. An item shortage is handed to the caller's onError, while an XP
  /// shortage raises the XP message here.
  /// </summary>
  public void OnLevelUp(PlayerEntity petEntity, Action onError)
  {
    GameServer.GetPlayerService()
              .RequestLevelUpPet(petEntity.PlayerId)
              .Subscribe(message =>
                         {
                           if (message.ErrorCode == ErrorCode.Inventory_Insufficient_Items)
                           {
                             onError?.Invoke();
                             return;
                           }

                           if (message.ErrorCode == ErrorCode.Insufficent_Xp)
                           {
                             gameEventErrorMessage.Raise(levelUpInsufficientXpErrorMessage);
                             return;
                           }

                           // On success the reply's PetData replaces the cache entry, and its
                           // level and points are copied onto the entity.
                           var response = (PetLevelUpResponse)message.Payload;
                           var petData = response.PetData;
                           petDataDictionary[response.PetData.PetId] = petData;
                           petEntity.Level = petData.Level;
                           petEntity.ProgressionPoints = petData.ProgressionPoints;
                           // Re-points the entity's script to the player object id in the reply,
                           // so an id change there reaches the entity.
                           Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState,
                                               new PlayerActionUpdatePlayerScript
                                               {
                                                 Id = petEntity.PlayerId,
                                                 PlayerScriptId = petData.PlayerObjectId
                                               });
                           itemCollection.Refresh();
                           Dispatcher.Dispatch(Boot.Instance.GameStore.notificationSimulationState,
                                               new NotificationPetLevelUp
                                               {
                                                 PetObject = petEntity.PlayerObject
                                               });
                           // The notification above goes out at once, but the level-up event waits
                           // for the full reload.
                           Refresh(() =>
                                   {
                                     gameEventPetLevelUp.Raise(petData.PetId);
                                   });
                         });
  }

  /// <summary>
  /// Replaces the pet's traits and script with the server's result, then drops the pet from its
  /// slot if its mana changed.
  /// </summary>
  public void OnRollTrait(PlayerEntity petEntity)
  {
    if (petEntity is null) return;
    GameServer
      .GetPlayerService()
      .RequestRollTraitPet(petEntity.PlayerId)
      .Subscribe(message =>
                 {
                   if (message.ErrorCode == ErrorCode.Insufficient_Evolve)
                   {
                     gameEventErrorMessage.Raise(rollInsufficientPetEssenceErrorMessage);
                     return;
                   }

                   var response = (PetRollTraitResponse)message.Payload;
                   var petData = response.PetData;
                   // Replacing the cache entry lets later cost lookups use the reply's
                   // TimesRerolled.
                   petDataDictionary[response.PetData.PetId] = petData;
                   var traits = petData.Traits
                                       .Select(petDataTrait =>
                                               new Trait(Boot.Instance.TraitSystem
                                                             .GetTrait(petDataTrait.TraitId),
                                                         petDataTrait.TraitRating,
                                                         petEntity))
                                       .ToList();
                   var baseTraits = petData.BaseTraits
                                           .Select(petDataTrait =>
                                                   new Trait(Boot.Instance.TraitSystem
                                                                 .GetTrait(petDataTrait.TraitId),
                                                             petDataTrait.TraitRating,
                                                             petEntity))
                                           .ToList();
                   Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState,
                                       new PlayerActionUpdateTraits
                                       {
                                         Id = petEntity.PlayerId,
                                         Traits = traits,
                                         BaseTraits = baseTraits
                                       });
                   Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState,
                                       new PlayerActionUpdatePlayerScript
                                       {
                                         Id = petEntity.PlayerId,
                                         PlayerScriptId = petData.PlayerObjectId
                                       });
                   // When the pet holds no slot this is the default pair with a null key, which
                   // skips the mana check.
                   var equippedPair = equippedPets.FirstOrDefault(pair => pair.Value.Reference.Value == petEntity);

                   // Compared after the script update is dispatched. If the pet's mana no longer
                   // matches its slot, it is unequipped, which also stops it following and removes
                   // that mana's loadout ability.
                   if (equippedPair.Key != null && equippedPair.Key != petEntity.AbilityLoadout.ManaScript
                   ) UnequipPet(petEntity);
                   itemCollection.Refresh();
                   Dispatcher.Dispatch(Boot.Instance.GameStore.notificationSimulationState, new NotificationPetEvolve
                   {
                     PetId = petEntity.PlayerId
                   });
                   // The evolved event waits for the reload to complete.
                   Refresh(() =>
                           {
                             gameEventPetEvolved.Raise(petData.PetId);
                           });
                 });
  }

  /// <summary>
  /// Keeps one loadout entry per mana: removes the first entry whose ability mana matches, then
  /// appends this pet's loadout. A player object without an ability loadout leaves the loadout
  /// untouched.
  /// </summary>
  private void UpdateAbilityLoadout(PlayerEntity petEntity)
  {
    if (petEntity.PlayerObject.abilityLoadout)
    {
      var ability = abilityLoadout.AbilityLoadout.FirstOrDefault(ability =>
                                                                   ability.AbilityScript.Mana ==
                                                                   petEntity.PlayerObject.abilityLoadout.Mana);
      abilityLoadout.AbilityLoadout.Remove(ability);
      abilityLoadout.AbilityLoadout.Add(petEntity.AbilityLoadout);
    }
  }

  /// <summary>
  /// No-op for a pet in no slot. Otherwise clears the cached equip flag, stops following, removes
  /// the mana's ability and empties the slot before raising the event.
  /// </summary>
  private void UnequipPet(PlayerEntity unequipPet)
  {
    var equippedPair = equippedPets.FirstOrDefault(pair => pair.Value.Reference.Value == unequipPet);
    if (equippedPair.Key == null) return;
    GetPetData(unequipPet.PlayerId).IsEquipped = false;
    OnUnfollow(unequipPet);
    var ability =
      abilityLoadout.AbilityLoadout.FirstOrDefault(ability =>
                                                     ability.AbilityScript.Mana ==
                                                     unequipPet.PlayerObject.abilityLoadout.Mana);
    abilityLoadout.AbilityLoadout.Remove(ability);
    equippedPets[equippedPair.Key].SetReference(null);
    gameEventPetUnequipped.Raise(unequipPet.PlayerId);
  }

  public void OnEquip(PlayerEntity newPetEntity)
  {
    // The indexer throws KeyNotFoundException if the pet's mana has no slot.
    var manaPlayerRef = equippedPets[newPetEntity.AbilityLoadout.ManaScript];
    // The previous holder only loses its cached flag. OnFollow below moves the single follow to
    // the new pet, whichever pet held it.
    if (manaPlayerRef.Reference.HasValue)
    {
      var oldPetData = GetPetData(manaPlayerRef.Reference.Value.PlayerId);
      if (oldPetData != null) oldPetData.IsEquipped = false;
    }

    var newPetData = GetPetData(newPetEntity.PlayerId);
    // The new pet must be in the cache, since GetPetData returns null otherwise.
    newPetData.IsEquipped = true;
    // Equipping also makes the pet the one that follows.
    OnFollow(newPetEntity);
    equippedPets[newPetEntity.AbilityLoadout.ManaScript].SetReference(newPetEntity);
    UpdateAbilityLoadout(newPetEntity);
    gameEventPetEquipped.Raise(newPetData.PetId);
  }

  /// <summary>
  /// Keeps a single follower: the current one is unfollowed before switching. Calling with the pet
  /// already following does nothing.
  /// </summary>
  public void OnFollow(PlayerEntity petEntity)
  {
    if (petEntity is null) return;
    if (ReferenceEquals(currentFollow, petEntity)) return;
    OnUnfollow(currentFollow);
    currentFollow = petEntity;
    // The follow still switches for an uncached pet, but then no flag is set and no event is
    // raised.
    var data = GetPetData(petEntity.PlayerId);
    if (data != null)
    {
      data.IsFollowing = true;
      gameEventPetFollowed.Raise(data.PetId);
    }
  }

  private void OnUnfollow(PlayerEntity petEntity)
  {
    // Only the pet currently following is affected; any other pet or null is ignored.
    if (petEntity is null || !ReferenceEquals(currentFollow, petEntity)) return;
    currentFollow = null;
    var data = GetPetData(petEntity.PlayerId);
    if (data != null)
    {
      data.IsFollowing = false;
      gameEventPetUnfollowed.Raise(data.PetId);
    }
  }

  public static int GetReleaseReward(PlayerEntity petEntity)
  {
    if (petEntity is null) return 0;
    // Evolve points given for releasing a pet at its current level.
    return Boot.Instance.PetProgressionSystem.GetProgressionDataForPet(petEntity.PlayerObject.Guid)
               .EvolveForRelease.GetValue(petEntity.Level);
  }

  /// <summary>
  /// Looks up the cost of the next reroll at index TimesRerolled + 1 and returns 0 once that index
  /// reaches the table length. For example, with a 4-entry table, TimesRerolled 2 costs entry 3,
  /// and TimesRerolled 3 costs 0.
  /// </summary>
  public int GetTraitRollCost(PlayerEntity petEntity)
  {
    if (petEntity is null) return 0;
    var petData = GetPetData(petEntity.PlayerId);
    var progressionData = Boot.Instance.PetProgressionSystem.GetProgressionDataForPet(petEntity.PlayerObject.Guid);
    if (petData.TimesRerolled + 1 >= progressionData.EvolveCost.Count()) return 0;
    return progressionData.EvolveCost.GetValue(petData.TimesRerolled + 1);
  }

  public static int GetLevelUpGoldCost(PlayerEntity petEntity)
  {
    if (petEntity is null) return 0;
    // Reads the pet food table at the current level, the same value CanEvolve and GetFeedAmount
    // use.
    return Boot.Instance.PetProgressionSystem.GetProgressionDataForPet(petEntity.PlayerObject.Guid)
               .PetFoodRequired.GetValue(petEntity.Level);
  }

  public static int GetLevelUpXpCost(PlayerEntity petEntity)
  {
    if (petEntity is null) return 0;
    // Progression-point threshold for the current level, the second condition in CanEvolve.
    return petEntity.PlayerObject.LevelProgression.GetValue(petEntity.Level);
  }

  public PlayerEntity GetPetForMana(ManaScriptableObject mana)
  {
    // Null for manas without a slot or with an empty slot.
    if (!equippedPets.TryGetValue(mana, out var manaPlayerRef)) return null;
    return manaPlayerRef.Reference.Value;
  }

  public static int GetPetStarRating(PetData petData)
  {
    // Rounds the mean base-trait rating up and clamps it to 1..5; ratings 2, 3 and 3 average 2.67
    // and give 3. At least one base trait is needed, as Average throws on an empty sequence.
    return Mathf.Clamp(
      (int)Math.Ceiling(petData.BaseTraits.Select(x => x.TraitRating)
                                .Average()),
      1,
      5);
  }

  public int GetPetStarRating(PlayerEntity playerEntity)
  {
    var petData = GetPetData(playerEntity.PlayerId);
    // Returns 0 for pets not in the cache, a value the static overload never produces.
    if (petData == null) return 0;
    return GetPetStarRating(petData);
  }
}
