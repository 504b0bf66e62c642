/*
 * Keeps every mana pool in a reactive dictionary keyed by a generated Id and changes it through
 * ManaAction messages. ProcessAction routes create, batch-create and update actions to their
 * handlers, and each handler returns the pools it touched. Other ManaActions and all non-mana
 * actions give an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;

[Serializable]
public class ManaSimulationState : IState<IEnumerable<ManaSimulation>, ManaSimulation, ManaAction> {

	[ShowInInspector]
	public readonly UniRx.ReactiveDictionary<string, ManaSimulation> ManaSimulations =
			new UniRx.ReactiveDictionary<string, ManaSimulation>();


	/// <summary>
	/// The pool Id is a new Guid rather than a value taken from the action, so callers learn it
	/// only from the returned pool.
	/// </summary>
	private IEnumerable<ManaSimulation> ManaActionCreate(ManaActionCreate manaActionCreate)
	{
		var manaScriptableObject = Singleton<Boot>.Instance.GameStore.BoardConfig.ManaScriptableObjects.FirstOrDefault(mana => mana.Guid == manaActionCreate.ManaScript);
		
		var manaSimulation = new ManaSimulation(Guid.NewGuid().ToString(), manaScriptableObject);
		ManaSimulations.Add(manaSimulation.Id, manaSimulation);

		return new[] {manaSimulation};
	}

	/// <summary>
	/// Creates one pool per entry in list order and returns the pools in that same order.
	/// </summary>
	private IEnumerable<ManaSimulation> ManasActionCreate(ManasActionCreate manasActionCreate)
	{
		IList<ManaSimulation> simulationsList = new List<ManaSimulation>();
		foreach (var manaAction in manasActionCreate.ManaActions)
		{
			var manaScriptableObject = Singleton<Boot>.Instance.GameStore.BoardConfig.ManaScriptableObjects.FirstOrDefault(mana => mana.Guid == manaAction.ManaScript);
		
			var manaSimulation = new ManaSimulation(Guid.NewGuid().ToString(), manaScriptableObject);
			ManaSimulations.Add(manaSimulation.Id, manaSimulation);
			simulationsList.Add(manaSimulation);
		}

		return simulationsList;
	}

	/// <summary>
	/// The indexer lookup throws on an unknown Id. The Mana setter raises OnManaChanged only when
	/// the amount differs.
	/// </summary>
	private IEnumerable<ManaSimulation> ManaActionUpdate(ManaActionUpdate manaActionUpdate)
	{
		var manaSimulation = ManaSimulations[manaActionUpdate.Id];
		manaSimulation.Mana = manaActionUpdate.Mana;

		return new[] {manaSimulation};
	}

	public IEnumerable<ManaSimulation> ProcessAction(ManaAction action)
	{
		switch (action)
		{
			case ManaActionCreate manaActionCreate:
				return ManaActionCreate(manaActionCreate);
			case ManaActionUpdate manaActionUpdate:
				return ManaActionUpdate(manaActionUpdate);
			case ManasActionCreate manasActionCreate:
				return ManasActionCreate(manasActionCreate);
			default:
				return Enumerable.Empty<ManaSimulation>();
		}
	}

	public IEnumerable<ManaSimulation> ProcessAnyAction(IAction action)
	{
		return action is not ManaAction manaAction ? Enumerable.Empty<ManaSimulation>() : ProcessAction(manaAction);
	}

	public bool CanProcessAction(IAction action)
	{
		return action is ManaAction;
	}
}
