/*
 * Holds the gem side of the board simulation: a grid of gem simulations and a reactive dictionary
 * of the same gems keyed by Id, both changed by GemAction messages. ProcessAction picks a handler
 * by the action's runtime type. Each handler updates the grid, the dictionary or the gem itself,
 * and returns the gems it touched, or nothing. A board-creation action has to come first, because
 * gemMap stays null until then and every grid access depends on it. The chain-health and
 * script-enable handlers dispatch further actions through Dispatcher, with this state as the
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class GemSimulationState : IState<IEnumerable<IGemSimulation>, IGemSimulation, GemAction>, IEnumerable<IGemSimulation> {

	#region Properties

	/// <summary>
	/// Reads one grid cell, where column is a gem Position's x and row its y. Indices outside the
	/// grid make the array access throw, and an empty cell returns null.
	/// </summary>
	public IGemSimulation this[int column, int row]
	{
		get { return gemMap[column, row]; }
	}

	#endregion

	#region Fields

	/// <summary>
	/// Gems by Id, in a reactive dictionary so that observers are notified of adds, removes and
	/// clears. Handlers that look a gem up with the indexer throw on an unknown Id. Handlers that
	/// use TryGetValue skip the update instead.
	/// </summary>
	[ShowInInspector]
	public UniRx.ReactiveDictionary<string, IGemSimulation> GemSimulations =
			new UniRx.ReactiveDictionary<string, IGemSimulation>();

	/// <summary>
	/// Guids of gem scripts switched off by GemActionScriptUpdateEnable. Creating a new board does
	/// not clear this set.
	/// </summary>
	public readonly HashSet<string> DisabledGems = new HashSet<string>();

	/// <summary>
	/// Grid of gems indexed [x, y] and sized by GemActionCreateBoard. A cell can be null, and each
	/// gem placed here is the same object held in GemSimulations.
	/// </summary>
	[TableMatrix(HorizontalTitle = "GemMap", DrawElementMethod = "DrawGemSimulation", SquareCells = true)]
	[ShowInInspector]
	private IGemSimulation[,] gemMap;

	#endregion

	#region Methods

	/// <summary>
	/// Calls OnRemove before dropping the gem from the dictionary. It leaves gemMap untouched, so
	/// callers must clear or overwrite the cell themselves.
	/// </summary>
	private void RemoveGem(IGemSimulation gem)
	{
		gem.OnRemove();
		GemSimulations.Remove(gem.Id);
	}

	/// <summary>
	/// Allocates a fresh Width x Height grid and empties the dictionary without calling OnRemove on
	/// the old gems. For example, a 7 x 9 action gives valid cells [0..6, 0..8]. Returns no gems.
	/// </summary>
	private IEnumerable<IGemSimulation> GemActionCreateBoard(GemActionCreateBoard gemActionCreateBoard)
	{
		GemSimulations.Clear();
		gemMap = new IGemSimulation[gemActionCreateBoard.Width, gemActionCreateBoard.Height];

		return Enumerable.Empty<IGemSimulation>();
	}

	/// <summary>
	/// Builds one gem from the script whose Guid matches the action. It then applies each of the
	/// player's match buffs and gem buffs that affect that gem, and finally places it on the grid.
	/// </summary>
	private IEnumerable<IGemSimulation> GemActionCreate(GemActionCreate gemActionCreate)
	{
		var gemScriptableObject = Singleton<Boot>.Instance.GameStore.AllGemsInGame.FirstOrDefault(gemScript => gemScript.Guid == gemActionCreate.GemScript);
		var gem = new GemSimulation(gemActionCreate.Id, gemScriptableObject, gemActionCreate.Level,gemActionCreate.Position);
	
		foreach (var gemMatchBuff in Singleton<Boot>.Instance.GameStore.Player.GemMatchBuffs)
		{
			if (gemMatchBuff.DoesAffect(gem.GemScript))
			{
				gem.AddGemMatchBuff(gemMatchBuff.MatchTypes, gemMatchBuff.BuffEffect);
			}
		}
		
		foreach (var gemBuff in Singleton<Boot>.Instance.GameStore.Player.GemBuffs)
		{
			if (gemBuff.CanBuffGem(gemScriptableObject))
			{
				gem.AddGemBuff(gemBuff);
			}
		}
		
		// If the target cell already holds a gem, that gem gets OnRemove and leaves the
		// dictionary, and the cell is then overwritten by the new gem.
		var existingGem = gemMap[gem.Position.x, gem.Position.y];
		if (existingGem != null)
		{
			RemoveGem(existingGem);
		}

		gemMap[gem.Position.x, gem.Position.y] = gem;
		// ReactiveDictionary.Add throws on a duplicate Id. InitializeEffects runs only after the
		// gem is registered in both the grid and the dictionary.
		GemSimulations.Add(gem.Id, gem);
		gem.InitializeEffects();
		return new[] {gem};
	}

	/// <summary>
	/// Looks the gem up with the indexer, so an unknown Id throws. After RemoveGem, the cell is
	/// cleared using the gem's own Position.
	/// </summary>
	private IEnumerable<IGemSimulation> GemActionRemove(GemActionRemove gemActionRemove)
	{
		var gem = GemSimulations[gemActionRemove.Id];

		RemoveGem(gem);

		gemMap[gem.Position.x, gem.Position.y] = null;

		return new[] { gem };
	}

	/// <summary>
	/// Runs the same steps as GemActionCreate for each entry in list order, so a later entry at the
	/// same position replaces an earlier one. Returns all created gems in that order.
	/// </summary>
	private IEnumerable<IGemSimulation> GemsActionCreate(GemsActionCreate gemsActionCreate)
	{
		IList<IGemSimulation> gems = new List<IGemSimulation>();
		foreach (var gemActionCreate in gemsActionCreate.GemActionsCreateList)
		{
			var gemScriptableObject = Singleton<Boot>.Instance.GameStore.AllGemsInGame.FirstOrDefault(gemScript => gemScript.Guid == gemActionCreate.GemScript);
			var gem = new GemSimulation(gemActionCreate.Id, gemScriptableObject, gemActionCreate.Level, gemActionCreate.Position);
			
			foreach (var gemMatchBuff in Singleton<Boot>.Instance.GameStore.Player.GemMatchBuffs)
			{
				if (gemMatchBuff.DoesAffect(gem.GemScript))
				{
					gem.AddGemMatchBuff(gemMatchBuff.MatchTypes,gemMatchBuff.BuffEffect);
				}
			}
		
			foreach (var gemBuff in Singleton<Boot>.Instance.GameStore.Player.GemBuffs)
			{
				if (gemBuff.CanBuffGem(gemScriptableObject))
				{
					gem.AddGemBuff(gemBuff);
				}
			}
			
			var existingGem = gemMap[gem.Position.x, gem.Position.y];
			if (existingGem != null)
			{
				RemoveGem(existingGem);
			}

			gemMap[gem.Position.x, gem.Position.y] = gem;
			GemSimulations.Add(gem.Id, gem);
			gems.Add(gem);
			gem.InitializeEffects();
		}

		return gems;
	}

	/// <summary>
	/// Writes the gem into its new cell, overwriting whatever was there without calling RemoveGem
	/// on it. The old cell is nulled only when IsLeavingHole is set; otherwise it still refers to
	/// this gem.
	/// </summary>
	private IEnumerable<IGemSimulation> GemActionUpdatePosition(GemActionUpdatePosition gemActionUpdatePosition)
	{
		var gem = GemSimulations[gemActionUpdatePosition.Id];
		var gemOldPosition = gem.Position;
		gem.Position = gemActionUpdatePosition.Position;

		gemMap[gem.Position.x, gem.Position.y] = gem;

		if (gemActionUpdatePosition.IsLeavingHole)
		{
			gemMap[gemOldPosition.x, gemOldPosition.y] = null;
		}
		return new[] { gem };
	}

	private IEnumerable<IGemSimulation> GemActionAddTag(GemActionAddTag gemActionAddTag)
	{
		// The tag, countdown, chain-health, health and enable handlers look up with TryGetValue,
		// so an unknown Id changes no gem.
		if (GemSimulations.TryGetValue(gemActionAddTag.Id, out var gem))
		{
			gem.AddGemTag(gemActionAddTag.GemTag);
		}

		return new[] {gem};
	}

	private IEnumerable<IGemSimulation> GemActionRemoveTag(GemActionRemoveTag gemActionRemoveTag)
	{
		if (GemSimulations.TryGetValue(gemActionRemoveTag.Id, out var gem))
		{
			gem.RemoveGemTag(gemActionRemoveTag.GemTag);
		}

		return new[] {gem};
	}

	private IEnumerable<IGemSimulation> GemActionUpdateCountdown(GemActionUpdateCountdown gemActionUpdateCountdown)
	{
		if (GemSimulations.TryGetValue(gemActionUpdateCountdown.Id, out var gem))
		{
			gem.SetCountdown(gemActionUpdateCountdown.Countdown);
		}

		return new[] { gem };
	}
	
	/// <summary>
	/// Stores the new chain health, then keeps the Chained tag in step with it. A value of zero
	/// dispatches a GemActionRemoveTag; any other value, negatives included, dispatches a
	/// GemActionAddTag. Both target the same Id.
	/// </summary>
	private IEnumerable<IGemSimulation> GemActionUpdateChainHealth(GemActionUpdateChainHealth gemActionUpdateChainHealth)
	{
		if (GemSimulations.TryGetValue(gemActionUpdateChainHealth.Id, out var gem))
		{
			gem.SetChainHealth(gemActionUpdateChainHealth.ChainHealth);

			if (gemActionUpdateChainHealth.ChainHealth == 0)
			{
				Dispatcher.Dispatch(this, new GemActionRemoveTag
				{
					Id       = gemActionUpdateChainHealth.Id,
					GemTag = GemTag.Chained
				});
			}
			else
			{
				Dispatcher.Dispatch(this, new GemActionAddTag
				{
					Id       = gemActionUpdateChainHealth.Id,
					GemTag = GemTag.Chained
				});
				
			}
			
		}

		return new[] { gem };
	}
	
	private IEnumerable<IGemSimulation> GemActionUpdateHealth(GemActionUpdateHealth gemActionUpdateHealth)
	{
		if (GemSimulations.TryGetValue(gemActionUpdateHealth.Id, out var gem))
		{
			gem.SetGemHealth(gemActionUpdateHealth.Health);
		}

		return new[] { gem };
	}

	private IEnumerable<IGemSimulation> GemActionUpdateEnable(GemActionUpdateEnable gemActionUpdateEnable)
	{
		if (GemSimulations.TryGetValue(gemActionUpdateEnable.Id, out var gem))
		{
			gem.SetIsEnabled(gemActionUpdateEnable.IsEnabled);
		}

		return new[] {gem};
	}

	/// <summary>
	/// HashSet Add and Remove ignore repeats and missing entries, so re-disabling a script leaves
	/// the set unchanged. The gems themselves are switched by GemUpdateEnabled.
	/// </summary>
	private IEnumerable<IGemSimulation> GemActionScriptUpdateEnable(GemActionScriptUpdateEnable gemActionScriptUpdateEnable)
	{
		if (gemActionScriptUpdateEnable.IsEnabled)
		{
			DisabledGems.Remove(gemActionScriptUpdateEnable.GemScriptId);
		}
		else
		{
			DisabledGems.Add(gemActionScriptUpdateEnable.GemScriptId);
		}

		return GemUpdateEnabled(gemActionScriptUpdateEnable);
	}

	/// <summary>
	/// Selects the gems of this script whose IsEnabled differs from the requested value, then
	/// dispatches a GemActionUpdateEnable for each. Example: a script with three gems, two of them
	/// enabled, receives a disable action; two gems are selected and two dispatches follow.
	/// </summary>
	private IEnumerable<IGemSimulation> GemUpdateEnabled(GemActionScriptUpdateEnable gemActionScriptUpdateEnable)
	{
		var result = GemSimulations.Where(pair =>
		                                              pair.Value.GemScript.Guid ==
		                                              gemActionScriptUpdateEnable.GemScriptId &&
		                                              pair.Value.IsEnabled != gemActionScriptUpdateEnable.IsEnabled).Select(pair => pair.Value).ToList();
		
		// ToList fixes the selection before the dispatches can change IsEnabled, so the returned
		// list still holds the gems that were toggled.
		foreach (var effect in result)
		{
			Dispatcher.Dispatch(this, new GemActionUpdateEnable {Id = effect.Id, IsEnabled = gemActionScriptUpdateEnable.IsEnabled});
		}

		return result;
	}

	private IEnumerable<IGemSimulation> GemActionOnCombine(GemActionOnCombine gemActionOnCombine)
	{
		var gem = GemSimulations[gemActionOnCombine.Id];
		gem.OnCombine(gemActionOnCombine.CombineEffects, gemActionOnCombine.Position);

		return new[] { gem };
	}
	
	private IEnumerable<IGemSimulation> GemActionOnMatch(GemActionOnMatch gemActionOnMatch)
	{
		var gem = GemSimulations[gemActionOnMatch.Id];
		gem.OnMatch(gemActionOnMatch.MatchList, gemActionOnMatch.PositionA, gemActionOnMatch.MatchLevel);

		return new[] { gem };
	}

	/// <summary>
	/// Modifiers are calculated from the gem's current state and passed in. DisableAfterActivation
	/// chooses ActivatedAndDisable over Activated.
	/// </summary>
	private IEnumerable<IGemSimulation> GemActionActivated(GemActionActivated gemActionActivated)
	{
		var gem = GemSimulations[gemActionActivated.Id];
		if (gemActionActivated.DisableAfterActivation)
		{
			gem.ActivatedAndDisable(gem.CalculateModifiers());
		}
		else
		{
			gem.Activated(gem.CalculateModifiers());
		}

		return new[] {gem};
	}

	/// <summary>
	/// Runs the gem's EnemyPassiveEffects. Like the other indexer lookups, an unknown Id throws.
	/// </summary>
	private IEnumerable<IGemSimulation> GemActionEndTurn(GemActionEndTurn gemActionEndTurn)
	{
		var gem = GemSimulations[gemActionEndTurn.Id];
		gem.EnemyPassiveEffects();

		return new[] { gem };
	}

	
	private IEnumerable<IGemSimulation> GemActionPositionEffect(GemActionPositionEffect gemActionPositionEffect)
	{
		var gem = GemSimulations[gemActionPositionEffect.Id];
		gem.PositionChanged();

		return new[] {gem};
	}

	private IEnumerable<IGemSimulation> GemActionAddMatchEffect([NotNull] GemActionAddMatchEffect gemActionAddMatchEffect)
	{
		var gem = GemSimulations[gemActionAddMatchEffect.Id];
		gem.AddMatchEffect(gemActionAddMatchEffect.Effect);

		return new[] {gem};
	}

	private IEnumerable<IGemSimulation> GemActionAddEndTurnEffect([NotNull] GemActionAddEndTurnEffect gemActionAddEndTurnEffect)
	{
		var gem = GemSimulations[gemActionAddEndTurnEffect.Id];
		gem.AddEndTurnEffect(gemActionAddEndTurnEffect.Effect);

		return new[] { gem };
	}

	private IEnumerable<IGemSimulation> GemActionAddPositionEffect(GemActionAddPositionEffect gemActionAddPosition)
	{
		var gem = GemSimulations[gemActionAddPosition.Id];
		gem.AddPositionEffect(gemActionAddPosition.Effect);

		return new[] { gem };
	}
	
	
	/// <summary>
	/// Cases are tried top to bottom against the action's runtime type. A GemAction that matches no
	/// case falls to default and yields no gems. Enumerable.Empty&lt;GemSimulation&gt; is accepted
	/// as IEnumerable&lt;IGemSimulation&gt; through covariance.
	/// </summary>
	public IEnumerable<IGemSimulation> ProcessAction(GemAction action)
	{
		switch (action)
		{
			case GemActionCreateBoard gemActionCreateBoard:
				return GemActionCreateBoard(gemActionCreateBoard);
			case GemActionCreate gemActionCreate:
				return GemActionCreate(gemActionCreate);
			case GemsActionCreate gemsActionCreate:
				return GemsActionCreate(gemsActionCreate);
			case GemActionUpdatePosition gemActionUpdatePosition:
				return GemActionUpdatePosition(gemActionUpdatePosition);
			case GemActionRemove gemActionRemove:
				return GemActionRemove(gemActionRemove);
			case GemActionAddTag gemActionAddTag:
				return GemActionAddTag(gemActionAddTag);
			case GemActionRemoveTag gemActionRemoveTag:
				return GemActionRemoveTag(gemActionRemoveTag);
			case GemActionUpdateCountdown gemActionUpdateCountdown:
				return GemActionUpdateCountdown(gemActionUpdateCountdown);
			case GemActionUpdateHealth gemActionUpdateHealth:
				return GemActionUpdateHealth(gemActionUpdateHealth);
			case GemActionUpdateChainHealth gemActionUpdateChainHealth:
				return GemActionUpdateChainHealth(gemActionUpdateChainHealth);
			case GemActionOnCombine gemActionOnCombine:
				return GemActionOnCombine(gemActionOnCombine);
			case GemActionOnMatch gemActionOnMatch:
				return GemActionOnMatch(gemActionOnMatch);
			case GemActionActivated gemActionActivated:
				return GemActionActivated(gemActionActivated);
			case GemActionEndTurn gemActionEndTurn:
				return GemActionEndTurn(gemActionEndTurn);
			case GemActionPositionEffect gemActionPositionEffect:
				return GemActionPositionEffect(gemActionPositionEffect);
			case GemActionAddMatchEffect gemActionAddMatchEffect:
				return GemActionAddMatchEffect(gemActionAddMatchEffect);
			case GemActionAddEndTurnEffect gemActionAddEndTurnEffect:
				return GemActionAddEndTurnEffect(gemActionAddEndTurnEffect);
			case GemActionAddPositionEffect gemActionAddPositionEffect:
				return GemActionAddPositionEffect(gemActionAddPositionEffect);
			case GemActionUpdateEnable gemActionUpdateEnable:
				return GemActionUpdateEnable(gemActionUpdateEnable);
			case GemActionScriptUpdateEnable gem:
				return GemActionScriptUpdateEnable(gem);
			default:
				return Enumerable.Empty<GemSimulation>();
		}
	}

	/// <summary>
	/// Any action that is not a GemAction yields an empty sequence instead of throwing.
	/// </summary>
	public IEnumerable<IGemSimulation> ProcessAnyAction(IAction action)
	{
		return action is not GemAction gemAction ? Enumerable.Empty<IGemSimulation>() : ProcessAction(gemAction);
	}

	public bool CanProcessAction(IAction action)
	{
		return action is GemAction;
	}

	#endregion

	/// <summary>
	/// Enumerates the dictionary values, so iteration follows the dictionary and not the grid
	/// order.
	/// </summary>
	public IEnumerator<IGemSimulation> GetEnumerator()
	{
		return GemSimulations.Values.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
