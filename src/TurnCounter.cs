/*
 * Shows the board's total turn count in a label while enabled, subscribing on enable and disposing
 * on disable.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UnityEngine;

public class TurnCounter : MonoBehaviour
{
    [SerializeField, NotNull] private TextMeshProUGUI turnCounterText;

    private IDisposable turnSubscription;

    private void Awake()
    {
    }

    private void OnEnable() 
    {
        // Drops any earlier subscription so that re-enabling never leaves two.
        turnSubscription?.Dispose();
        // With no board yet, nothing is subscribed and the label keeps its text until the next
        // enable.
        if (Boot.Instance.GameStore.board != null)
        {
            turnSubscription = Boot.Instance.GameStore.board.OnTotalTurnsChanged.AsObservable().Subscribe(OnTotalTurnsChanged);
        }
    }

    private void OnTotalTurnsChanged(int turn)
    {
        turnCounterText.text = turn.ToString();
    }

    private void OnDisable() 
    {
        turnSubscription?.Dispose();
    }

}
