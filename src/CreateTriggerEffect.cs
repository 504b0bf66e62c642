/*
 * Keeps at most one live trigger per instance for the referenced player. Each application first
 * dispatches a removal of the trigger it created last. It then dispatches a creation action for a
 * randomly chosen entry of triggerEffect and keeps the first simulation returned, so the next call
 * can remove it. Position- and gem-based calls forward to the level-only path, and position
 * effects do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SRF;
using UnityEngine;

[System.Serializable]
public class CreateTriggerEffect : NonTargetedEffect
{
    [UnityEngine.SerializeField]
    private PlayerReference playerReference;

    [SerializeField]
    private List<BaseTriggerEffect> triggerEffect = new List<BaseTriggerEffect>();

    /// <summary>
    /// Holds -1 until an entry is chosen, and stays -1 while triggerEffect is empty, so no trigger
    /// is created.
    /// </summary>
    private int currentIndex = -1;
    private TriggerSimulation currentTrigger = null;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        if (currentTrigger != null)
        {
            var simulations = Dispatcher.Dispatch<TriggerSimulation, TriggerAction>(
                Boot.Instance.GameStore.triggerSimulationState,
                new TriggerActionRemove { Id = currentTrigger.Id });
        }

        currentIndex = GetRandomIndex(currentIndex);
        if (currentIndex != -1)
        {
            var simulationQueries = Dispatcher.Dispatch<TriggerSimulation, TriggerAction>(
                Boot.Instance.GameStore.triggerSimulationState,
                new TriggerActionCreate
                {
                    PlayerId = playerReference.PlayerEntityId,
                    TriggerEffect = triggerEffect[currentIndex],
                });
            currentTrigger = simulationQueries.FirstOrDefault();
        }
    }

    /// <summary>
    /// Avoids repeating prevIndex when another entry exists: with three entries and prevIndex 1 it
    /// picks from {0, 2}. With one entry and prevIndex 0 the candidate list is empty, so 0 is
    /// returned again.
    /// </summary>
    private int GetRandomIndex(int prevIndex)
    {
        List<int> indexList = Enumerable.Range(0, triggerEffect.Count).Where(index => index != prevIndex).ToList();
        if (indexList.Count > 0)
        {
            return indexList.Random();
        }

        return prevIndex;
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null) => ApplyAbilityEffect(level, modifiers);

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null) => ApplyAbilityEffect(level, modifiers);

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }
}
