using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    /// <summary>
    /// What the playback phases share: the board and controller they drive, and the cast, target
    /// and hints that one phase leaves for a later one.
    /// </summary>
    public class BlockContext {
        public AbilityVisualCastAction AbilityVisualCastAction;
        public Vector2Int? TargetPosition;
        public readonly List<BoardHint> DeferredHints = new List<BoardHint>();

        public BoardVisual BoardVisual { get; }
        public VisualController VisualController { get; }

        public BlockContext(BoardVisual boardVisual, VisualController visualController) {
            BoardVisual = boardVisual;
            VisualController = visualController;
        }

        /// <summary>
        /// Returns null for a guid that no gem in the game has.
        /// </summary>
        public static GemScriptableObject GetGemScriptableObjectFromGuid(string guid) {
            return Boot.Instance.GameStore.AllGemsInGame.FirstOrDefault(gem => gem.Guid == guid);
        }
    }
}
