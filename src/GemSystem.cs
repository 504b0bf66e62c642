/*
 * Odin-serialized asset holding the list of gem assets in the game, which GameStore exposes as
 * AllGemsInGame.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "GemSystem", menuName = "Puzzle/GemSystem")]
public class GemSystem : SerializedScriptableObject
{
    [SerializeField] private List<GemScriptableObject> allGemsInGame = new List<GemScriptableObject>();

    public List<GemScriptableObject> AllGemsInGame => allGemsInGame;
}
