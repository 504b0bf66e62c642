/*
 * Turns pointer input on the board into gem actions: tooltips on press, select-then-swap or tap
 * activation on click, and one-step swaps on drag. Each screen point is cast as a ray onto a plane
 * at the board's depth, converted to local space and mapped to a cell using offsets that fit the
 * board inside the fixed visual area. Pointer-down stores the cell a drag starts from, and a click
 * or drag consumes it. Selection state lives in lastSelectedPosition, and BoardVisual draws the
 * highlight.
 */
using System;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

public class BoardControl : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler
{
    [NotNull]
    [SerializeField] 
    private Board board;
    
    [NotNull]
    [SerializeField]
    private BoxCollider boardCollider;
    
    [NotNull]
    [SerializeField] 
    private BoardVisual boardVisual;
    
    [NotNull]
    [SerializeField]
    private ItemCollection itemCollection;
    
    [NotNull]
    [SerializeField] 
    private GameEventString gameEventShowTooltip;
    
    [NotNull]
    [SerializeField] 
    private GameEvent gameEventHideTooltip;
    
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    
    private Plane plane;

    /// <summary>
    /// Cell where the current press started; cleared after a drag swap so that one press makes at
    /// most one swap.
    /// </summary>
    private Vector2Int? currentGridPos;
    /// <summary>
    /// Cell selected by a first click and waiting for a second click.
    /// </summary>
    private Vector2Int? lastSelectedPosition;

    private void OnEnable()
    {
        Boot.Instance.GameStore.boardControl = this;
        // Plane facing along Z through the board's depth, which ray casts use to find where the
        // pointer meets the board.
        plane = new Plane(Vector3.forward, new Vector3(0, 0, transform.position.z));
        
        disposables.Clear();
        // Clear before subscribing so that re-enabling never stacks duplicate board-created
        // handlers.
        board.OnBoardCreated.AsObservable().Subscribe(_ => OnBoardCreated()).AddTo(disposables);
    }

    private void OnDisable()
    {
        disposables.Clear();
    }

    /// <summary>
    /// Sizes the collider to the board and shifts it by the same offsets BoardPosToGridPos uses.
    /// For example, a 6 by 5 board gives widthOffset ceil(1) = 1 and heightOffset 2, so the center
    /// is (3 + 1, 2.5 + 2) = (4, 4.5).
    /// </summary>
    private void OnBoardCreated()
    {
        boardCollider.size = new Vector3(board.Width, board.Height);
        
        int totalWidth = BoardConfig.VisualWidth;
        int totalHeight = BoardConfig.VisualHeight;
        int widthOffset = (int) Math.Ceiling((totalWidth - board.Width) / 2f);
        int heightOffset = totalHeight - board.Height;
        
        boardCollider.center = new Vector3(
            boardCollider.size.x * 0.5f + widthOffset, 
            boardCollider.size.y * 0.5f + heightOffset
            );
    }
    
    /// <summary>
    /// Subtracts the fitting offsets and floors the result. With a 6 by 5 board the offsets are 1
    /// and 2, so local (4.3, 2.7) maps to cell (3, 0). An odd gap rounds up: width 7 gives
    /// ceil(0.5) = 1.
    /// </summary>
    private static Vector2Int BoardPosToGridPos(Vector2 localPos)
    {
        int totalWidth = BoardConfig.VisualWidth;
        int totalHeight = BoardConfig.VisualHeight;
        
        Board board = Boot.Instance.GameStore.board;
        int widthOffset = (int)Math.Ceiling((totalWidth - board.Width) / 2f);
        int heightOffset = totalHeight - board.Height;

        return new Vector2Int(Mathf.FloorToInt(localPos.x - widthOffset),
            Mathf.FloorToInt(localPos.y - heightOffset));
    }

    /// <summary>
    /// Returns null when the ray misses the plane or lands outside the grid.
    /// </summary>
    private Vector2Int? ScreenPosToGridPos(Vector2 screenPos)
    {
        var ray = Singleton<CameraManager>.Instance.ActiveCamera.ScreenPointToRay(screenPos);
        if (plane.Raycast(ray, out var intersection))
        {
            Vector3 worldPos = ray.GetPoint(intersection);
            Vector2 localPos = transform.InverseTransformPoint(worldPos);
            Vector2Int gridPos = BoardPosToGridPos(localPos);
            if (Board.IsInGrid(gridPos))
            {
                return gridPos;
            }
        }

        return null;
    }

    public bool IsScreenPointInGrid(Vector2 screenPos)
    {
        Vector2Int? gridPos = ScreenPosToGridPos(screenPos);
        return gridPos != null && Board.IsInGrid(gridPos.Value);
    }

    private const string BlockInputTag = "BlockRayCast";
    
    public void OnPointerDown(PointerEventData eventData)
    { 
        Vector2Int? gridPos = ScreenPosToGridPos(eventData.position);
        // When the hit object carries the blocking tag, the press goes on only if both the pressed
        // cell and the gem's own position are highlighted.
        var isGameObject = eventData.pointerCurrentRaycast.gameObject.tag == BlockInputTag;
        if (gridPos != null)
        {
            // Stored even for empty cells, so a drag can start from any cell in the grid.
            currentGridPos = gridPos;
            var gem = Boot.Instance.GameStore.gemSimulationState[currentGridPos.Value.x, currentGridPos.Value.y];
            if (gem != null)
            {
                if (isGameObject)
                {
                    if (!boardVisual.IsGemHighlighted(gridPos.Value.x, gridPos.Value.y) || !boardVisual.IsGemHighlighted(gem.Position.x, gem.Position.y))
                        return;
                }
                
                Debug.LogFormat("Pointer Down > Grid pos {0} {1} {2} {3} {4}", gridPos, gem.Position, gem.GemScript, gem.Level, gem.GemHealth);
                // Pressing an enemy gem drops any pending selection before showing its tooltip.
                if (Boot.Instance.GameStore.IsEnemyGem(gem.GemScript) && lastSelectedPosition != null)
                {
                    boardVisual.UnselectGem(lastSelectedPosition.Value);
                    lastSelectedPosition = null;
                }
                TryShowTooltip(gridPos.Value);
            }
        }
    }
    
    public void ClearSelectedGem()
    {
        if (lastSelectedPosition != null)
        {
            boardVisual.UnselectGem(lastSelectedPosition.Value);
            lastSelectedPosition = null; 
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Vector2Int? gridPos = ScreenPosToGridPos(eventData.position);
        if (gridPos == null) return;
        
        if (eventData.pointerCurrentRaycast.gameObject.tag == BlockInputTag)
        {
            if (!boardVisual.IsGemHighlighted(gridPos.Value.x, gridPos.Value.y))
                return;
        }
        
        // A release that ends a drag is left to OnDrag, so it never counts as a selection click.
        if (!eventData.dragging)
        {
            if(Boot.Instance.GameStore.IsInteractable())
                TrySelectGem(gridPos.Value);
        }
    }

    private void TryShowTooltip(Vector2Int position)
    {
        var gem = Boot.Instance.GameStore.gemSimulationState[position.x, position.y];
        if (gem != null)
        {
            this.gameEventShowTooltip.Raise(gem.Id);
        }
    }
    
    /// <summary>
    /// Checks the clicked gem in order: targeting mode sends the cell to the board, a
    /// tap-activatable gem activates when nothing is selected, and otherwise the click runs the
    /// selection steps. Clicking the selected cell again deselects it, an adjacent cell swaps with
    /// it, and any other cell moves the selection there.
    /// </summary>
    private void TrySelectGem(Vector2Int position)
    {
        var gem = Boot.Instance.GameStore.gemSimulationState[position.x, position.y];
        if (gem != null)
        {
            if (board.IsInTargetingState())
            {
                board.SelectGem(position);
                return;
            }
            if(gem.CanTapToActivate && lastSelectedPosition == null){
                ClearSelectedGem();
                board.Activate(position);
                return;
            }
        
            if (lastSelectedPosition == null)
            {
                boardVisual.SelectGem(position);
                lastSelectedPosition = position;
                return;
            }

            Vector2Int lastSelected = lastSelectedPosition.Value;
            boardVisual.UnselectGem(lastSelected);
            if (lastSelected.x == position.x && lastSelected.y == position.y)
            {
                lastSelectedPosition = null;
            }
            else if (IsAdjacent(lastSelected, position))
            {
                lastSelectedPosition = null;

                board.Swap(lastSelected, position);
            }
            else
            {
                boardVisual.SelectGem(position);
                lastSelectedPosition = position;
            }
        }
    }

    /// <summary>
    /// Manhattan distance of exactly 1, so (2,3) and (3,3) are adjacent but the diagonal (2,3) and
    /// (3,4), at distance 2, is not.
    /// </summary>
    private bool IsAdjacent(Vector2Int posA, Vector2Int posB)
    {
        return 0 + Mathf.Abs(posA.x - posB.x) + Mathf.Abs(posA.y - posB.y) == 1;
    }

    /// <summary>
    /// Inspector button that builds an item from the given asset and uses its battle form if
    /// allowed.
    /// </summary>
    [Button]
    private void TestUseItem(ItemScriptableObject itemObject)
    {
        var item = new Item(itemObject, 10, itemCollection);
        
        if(item.CanUseInBattle())
            board.UseItem(item.BattleItem);
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Raised on every drag event, so a tooltip shown on press hides once the pointer moves.
        gameEventHideTooltip.Raise();
        
        Vector2Int? gridPos = ScreenPosToGridPos(eventData.position);
        if (currentGridPos == null || gridPos == null)
        {
            return;
        }
        
        Vector2Int newPosition = currentGridPos.Value;
        if (eventData.pointerCurrentRaycast.gameObject == null) return;

        if (eventData.pointerCurrentRaycast.gameObject.tag == BlockInputTag)
        {
            if (!boardVisual.IsGemHighlighted(gridPos.Value.x, gridPos.Value.y) || !boardVisual.IsGemHighlighted(newPosition.x, newPosition.y))
                return;
        }
        
        // Moves one cell toward the pointer, with horizontal movement taking priority. From (2,2),
        // a pointer in (4,3) gives (3,2).
        if (gridPos.Value.x > currentGridPos.Value.x)
        {
            newPosition.x = currentGridPos.Value.x + 1;
        }
        else if (gridPos.Value.x < currentGridPos.Value.x)
        {
            newPosition.x = currentGridPos.Value.x - 1;
        }
        else if (gridPos.Value.y > currentGridPos.Value.y)
        {
            newPosition.y = currentGridPos.Value.y + 1;
        }
        else if (gridPos.Value.y < currentGridPos.Value.y)
        {
            newPosition.y = currentGridPos.Value.y - 1;
        }

        // Still equal when the pointer has not left the starting cell, so no swap happens yet.
        if (newPosition.Equals(currentGridPos))
            return;

        if (Board.IsInGrid(newPosition) && Boot.Instance.GameStore.IsInteractable())
        {
            ClearSelectedGem();
            board.Swap(currentGridPos.Value, newPosition);
            
            // Cleared so that further drag events do nothing until the next pointer-down.
            currentGridPos = null;
        }
    }
}
