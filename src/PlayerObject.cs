using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Editor asset for one character (the player, a pet or an enemy): looks, health, abilities and
/// progression.
/// </summary>
[CreateAssetMenu(menuName = "Player/PlayerObject")]
public class PlayerObject : SerializedScriptableObject
{
    [SerializeField, HideInInspector]
    private string guid;
    [SerializeField]
    private string playerName;
    [SerializeField, TextArea]
    private string playerDescription;
    [SerializeField]
    private Sprite playerIcon;
    [SerializeField, AssetsOnly]
    private GameObject characterPrefab;
    [SerializeField]
    private CharacterType characterType;
    [SerializeField]
    private RarityType rarity;
    [SerializeField]
    private ProgressionValueInt health = new ProgressionValueInt();
    /// <summary>
    /// Experience needed to leave each level.
    /// </summary>
    [SerializeField]
    private ProgressionValueInt levelProgression = new ProgressionValueInt();
    [SerializeField]
    private MatchEffectsObject gemMatchEffects;
    /// <summary>
    /// The ability cast with the mana of this character; null for the player and most enemies.
    /// </summary>
    public AbilityScriptableObject abilityLoadout;
    [SerializeField]
    private List<PlayerAbilityData> abilities = new List<PlayerAbilityData>();
    [SerializeField]
    private List<TraitObject> baseTraitObjects = new List<TraitObject>();
    /// <summary>
    /// The pet an enemy leaves behind to tame, or that a pet without a loadout becomes.
    /// </summary>
    [SerializeField]
    private PlayerObject petObject;
    [SerializeField]
    private PlayerObject evolvedPlayerObject;
    [SerializeField]
    private ItemScriptableObject favouriteConsumable;
    [SerializeField]
    private ItemScriptableObject dislikeConsumable;
    /// <summary>
    /// Catch chance multiplier per taming item; items not listed count as 1.
    /// </summary>
    [SerializeField]
    private Dictionary<ItemScriptableObject, float> consumableItemPreference = new Dictionary<ItemScriptableObject, float>();

    public string Guid => guid;
    public string PlayerName => playerName;
    public string PlayerDescription => playerDescription;
    public Sprite PlayerIcon => playerIcon;
    public GameObject CharacterPrefab => characterPrefab;
    public CharacterType CharacterType => characterType;
    public RarityType Rarity => rarity;
    public ProgressionValueInt Health => health;
    public ProgressionValueInt LevelProgression => levelProgression;
    public IMatchEffectsObject GemMatchEffects => gemMatchEffects;
    public IList<PlayerAbilityData> Abilities => abilities;
    public IList<TraitObject> BaseTraitObjects => baseTraitObjects;
    public PlayerObject PetObject => petObject;
    public PlayerObject EvolvedPlayerObject => evolvedPlayerObject;
    public ItemScriptableObject FavouriteConsumable => favouriteConsumable;
    public ItemScriptableObject DislikeConsumable => dislikeConsumable;
    public IReadOnlyDictionary<ItemScriptableObject, float> ConsumableItemPreference => consumableItemPreference;
}
