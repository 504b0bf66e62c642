/*
 * Toggles the UI root for the current battle type at the start and end of a battle and broadcasts
 * OnShow or OnHide to its components. It also offers a quit confirmation that ends the board game
 * as a loss, and shows at most one hint pointer on the board. The battle type is read from
 * GameStateManager on every call, so it must already be set when OnGameStart and OnGameEnd run.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

public class BattleUI : SerializedMonoBehaviour
{
    private const string OnShowMessage = "OnShow";
    private const string OnHideMessage = "OnHide";

    /// <summary>
    /// Battle types with no entry get no UI; OnGameStart and OnGameEnd then do nothing.
    /// </summary>
    [OdinSerialize]
    private Dictionary<BattleType, GameObject> battleUI = new Dictionary<BattleType, GameObject>();

    [NotNull]
    [SerializeField]
    private GameEvent gaeEventPlayerLose;

    [NotNull]
    [SerializeField]
    private Transform pointerRoot;

    [NotNull]
    [SerializeField]
    private Transform pointerTapPrefab;

    [NotNull]
    [SerializeField]
    private Transform pointerSwipePrefab;

    /// <summary>
    /// The one pointer currently shown, or null; BoardShowPointer replaces it and BoardHidePointer
    /// clears it.
    /// </summary>
    private Transform activePointer;

    public void OnGameStart()
    {
        if (this.battleUI.ContainsKey(Singleton<GameStateManager>.Instance.Battle)
            && !this.battleUI[Singleton<GameStateManager>.Instance.Battle].activeSelf)
        {
            // The root is activated before the broadcast so its components are active when OnShow
            // arrives; DontRequireReceiver keeps objects without an OnShow method from causing an
            // error.
            this.battleUI[Singleton<GameStateManager>.Instance.Battle].SetActive(true);
            this.battleUI[Singleton<GameStateManager>.Instance.Battle]
                .BroadcastMessage(OnShowMessage, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnGameEnd()
    {
        if (this.battleUI.ContainsKey(Singleton<GameStateManager>.Instance.Battle)
            && this.battleUI[Singleton<GameStateManager>.Instance.Battle].activeSelf)
        {
            // Only timers under this component's own hierarchy are found, and by default not those
            // on inactive children; they are killed before the hide broadcast and the
            // deactivation.
            foreach (var despawnTimer in this.GetComponentsInChildren<DespawnTimer>())
                despawnTimer.Kill();

            this.battleUI[Singleton<GameStateManager>.Instance.Battle]
                .BroadcastMessage(OnHideMessage, SendMessageOptions.DontRequireReceiver);

            this.battleUI[Singleton<GameStateManager>.Instance.Battle].SetActive(false);
        }
    }

    public void ShowQuitMessage()
    {
        UIMessageBox.Instance.Show("Retreat!", "Are you sure you want to quit the battle?", this.Lose,
            UIMessageBox.Instance.Hide, null);
    }

    private void Lose()
    {
        Singleton<Boot>.Instance.GameStore.board.EndGame(false);
    }

    public void BoardShowPointer(IList<Vector3> pointerPos)
    {
        // The old pointer is always removed first, so a null, empty or longer list leaves no
        // pointer at all.
        this.BoardHidePointer();

        if (pointerPos == null || pointerPos.Count == 0)
            return;

        // One position gives a tap hint placed there. Two positions give a swipe hint that ItemFly
        // plays from the first to the second. Any other count shows nothing.
        if (pointerPos.Count == 1)
        {
            this.activePointer = PoolManager.Spawn(this.pointerTapPrefab, this.pointerRoot);
            this.activePointer.transform.position = pointerPos[0];
            this.activePointer.transform.localScale = Vector3.one;
            return;
        }

        if (pointerPos.Count == 2)
        {
            this.activePointer = PoolManager.Spawn(this.pointerSwipePrefab, this.pointerRoot);
            this.activePointer.GetComponent<ItemFly>().Play(null, pointerPos[0], pointerPos[1]);
            this.activePointer.transform.localScale = Vector3.one;
        }
    }

    public void BoardHidePointer()
    {
        if (this.activePointer != null)
        {
            PoolManager.Despawn(this.activePointer);
            this.activePointer = null;
        }
    }
}
