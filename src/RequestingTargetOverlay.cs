/*
 * Shows a board mask while a gem target is requested and hides it when the selection is cancelled
 * or a target is picked. While the mask is shown, a left click outside the board grid dispatches a
 * cast cancellation to the ability simulation state.
 */
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;


public class RequestingTargetOverlay : MonoBehaviour
{
    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

    [SerializeField]
    [NotNull]
    private GameEventString gameEventRequestGemSelection;

    [SerializeField]
    [NotNull]
    private GameEvent gameEventCancelGemSelected;

    [SerializeField]
    [NotNull]
    private GameEventVector2Int gameEventTargetGemSelected;

    [SerializeField]
    [NotNull]
    private RectTransform boardMask;

    private void OnEnable()
    {
        // Clear disposes earlier subscriptions but, unlike Dispose, leaves the composite usable
        // for the next enable.
        compositeDisposable.Clear();
        gameEventRequestGemSelection.Event.AsObservable().Subscribe(_ =>
        {
            OnRequestGemSelected();
        }).AddTo(compositeDisposable);

        gameEventCancelGemSelected.Event.AsObservable().Subscribe(_ =>
        {
            OnGemSelectedCompleted();
        }).AddTo(compositeDisposable);
        
        gameEventTargetGemSelected.Event.AsObservable().Subscribe(_ =>
        {
            OnGemSelectedCompleted();
        }).AddTo(compositeDisposable);
    }

    private void OnDisable()
    {
        compositeDisposable.Clear();
    }
    
    private void OnGemSelectedCompleted()
    {
        boardMask.gameObject.SetActive(false);
    }

    private void OnRequestGemSelected()
    {
        boardMask.gameObject.SetActive(true);
    }
    
    void Update()
    {
        // Only the frame the left button goes down counts; clicks inside the grid, or while no
        // mask is shown, are ignored. This method does not hide the mask itself; it only
        // dispatches the cancel action.
        if (!Input.GetMouseButtonDown(0))
        {
            return;
        }
        if (Boot.Instance.GameStore.boardControl.IsScreenPointInGrid(Input.mousePosition))
        {
            return;
        }

        if (!boardMask.gameObject.activeSelf)
        {
            return;
        }
        Dispatcher.Dispatch(Boot.Instance.GameStore.abilitySimulationState, new AbilityActionCancelCast());
    }
}
