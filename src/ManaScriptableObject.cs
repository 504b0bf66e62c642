using UnityEngine;

/// <summary>
/// Editor asset for one mana colour: its colour, the mana a pool starts with, and the error shown
/// when a pet of this mana is required.
/// </summary>
[CreateAssetMenu(menuName = "Puzzle/Mana")]
public class ManaScriptableObject : ScriptableObject
{
    /// <summary>
    /// Hidden and not assigned in this class.
    /// </summary>
    [SerializeField, HideInInspector] private string guid;
    [SerializeField] private Color color = Color.white;
    [SerializeField] private int initialMana;
    [SerializeField] private ErrorMessage requirePetOfCertainManaError;

    public string Guid => guid;
    public Color Color => color;
    public int InitialMana => initialMana;
    public ErrorMessage RequirePetOfCertainManaError => requirePetOfCertainManaError;
}
