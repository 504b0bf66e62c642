/*
 * Style asset, created from the Style/PetUIStyle menu, holding mana colours and FullXpColor.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Style/PetUIStyle")]
public class PetUiStyles : SerializedScriptableObject
{
    public ManaUIStyle ManaColors;
    public Color32 FullXpColor;
}
