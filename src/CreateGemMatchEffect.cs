/*
 * Creates the configured gem on the board at one spot when a match happens. Without a position it
 * uses a random matched position; with one it uses the given position. Both paths create the gem
 * through the board with no direction.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SRF;
using UnityEngine;

public class CreateGemMatchEffect : BaseMatchEffect
{
    [NotNull]
    [SerializeField]
    private GemScriptableObject gem;

    public GemScriptableObject Gem => gem;

    public override void ApplyEffect(IList<Vector2Int> matchedGems, int level)
    {
        // Only one of the matched positions receives the new gem.
        var randomPosition = matchedGems.Random();
        CreateGemAtPositions(new List<Vector2Int> { randomPosition }, level);
    }

    public override void ApplyEffect(IList<Vector2Int> matchedGems, Vector2Int position, int level)
    {
        CreateGemAtPositions(new List<Vector2Int>() { position }, level);
    }

    private void CreateGemAtPositions(IEnumerable<Vector2Int> randomPositions, int level)
    {
        Board board = Boot.Instance.GameStore.board;
        board.CreateGems(gem, level, randomPositions.ToList(), GemCreationDirection.NoDirection);
    }
}
