using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Catalog of every trait, looked up by id, and the pools pets roll their traits in.
/// </summary>
[CreateAssetMenu(menuName = "Systems/TraitSystem")]
public class TraitSystem : SerializedScriptableObject
{
    [SerializeField]
    private List<TraitObject> allTraits = new List<TraitObject>();
    [SerializeField]
    private TraitPetGatcha traitPetGatcha = new TraitPetGatcha();

    private Dictionary<string, TraitObject> traitDictionary;

    public IEnumerable<TraitObject> AllTraits => allTraits;
    public TraitPetGatcha TraitPetGatcha => traitPetGatcha;

    public void Init()
    {
        traitDictionary = allTraits.ToDictionary(trait => trait.Id, trait => trait);
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public TraitObject GetTrait(string traitId)
    {
        if (traitDictionary == null)
        {
            Init();
        }

        return traitDictionary.TryGetValue(traitId, out var trait) ? trait : null;
    }
}
