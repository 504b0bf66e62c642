using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Board-side model of one gem, addressed by Vector2Int grid cells, with property getters, tags and
/// effect hooks.
/// </summary>
public interface IGemSimulation
{
	string Id { get; }
	/// <summary>
	/// Settable by callers; PositionChanged is the separate hook for reacting to a move.
	/// </summary>
	Vector2Int Position { get; set; }

    /// <summary>
    /// Return an editor script for use in experimental simulations.  
    /// </summary>
    GemScriptableObject GemScript { get; }
    string GemScriptId { get; }

    ///////////////////////////////////////////////////////////////
    // Gem Properties
    ///////////////////////////////////////////////////////////////
	bool ReduceGemHealthOnNearbyMatched { get; }
	bool CanBeReplaced { get; }
	bool CanTapToActivate { get; }
	/// <summary>
	/// These flags are read-only here; this interface changes IsMovable, IsEnabled and
	/// IsDestructible only through their Set* methods.
	/// </summary>
	bool IsDestructible { get; }
	bool IsMovable { get; }
	bool CanActivateOnDestroy { get; }

	/// <summary>
	/// Can this gem be used in a board shuffle. Not to be confused with CanBeReplaced
	/// </summary>
	bool CanShuffle { get; }
	/// <summary>
	/// The counters, health values and level are read-only here as well; SetCountdown,
	/// SetChainHealth, SetGemHealth and SetLevel are their only setters on this interface.
	/// </summary>
	int CountDown { get; }
	bool IsBurning { get; }
	int ChainHealth { get; }
	int GemHealth { get; }

	/// <summary>
	/// Level of the gem.
	/// </summary>
	int Level { get; }
	bool IsEnabled { get; }
	/// <summary>
	/// Typed as int, not GemMatchPriority; a cast to that enum relies on its implicit numbering,
	/// which runs from Match3 = 0 to MatchT = 6.
	/// </summary>
	int MatchPriority { get; }
	/// <summary>
	/// A set, so adding a tag that is already present changes nothing.
	/// </summary>
	HashSet<GemTag> GemTags { get; }
	List<GemScriptableObject> ReducedGemHealthWhenMatchingGems { get; }

	/// <summary>
	/// Invoked for activated gems.
	/// </summary>
	/// <param name="modifiers"></param>
	void Activated(EffectModifiers modifiers = null);

	/// <summary>
	/// Invoked for activated gems that should be disabled when activated.
	/// </summary>
	/// <param name="modifiers"></param>
	void ActivatedAndDisable(EffectModifiers modifiers = null);

	/// <summary>
	/// Invoked for gems that activate on destroy.
	/// </summary>
	void ActivateOnDestroy();

	/// <summary>
	/// Invoked after this gem is created through a combo merge.
	/// </summary>
	/// <param name="comboEffects"></param>
	/// <param name="position"></param>
	void OnCombine(IList<BaseEffectScriptable> comboEffects, Vector2Int position);

	/// <summary>
	/// Invoked when this is gem is touched a match is made.
	/// </summary>
	/// <param name="matchList"></param>
	/// <param name="positionA"></param>
	void OnMatch(IList<IGemSimulation> matchList, Vector2Int positionA, int matchLevel);

    void OnCreate();
	void OnRemove();

    void EnemyPassiveEffects();
    void PlayerPassiveEffects();
	void PositionChanged();

	/// <summary>
	/// Add an Effect that will be applied when this gem makes a match.
	/// There are some game mechanics that will add an effect to an existing gem.  One example
	/// is burning. The effect will persist for the duration of the burning.
	/// </summary>
	/// <param name="effect"></param>
	void AddMatchEffect(BaseEffectScriptable effect);

	/// <summary>
	/// Add an effect that will be applied when the turn ends.
	/// </summary>
	/// <param name="effect"></param>
	void AddEndTurnEffect(BaseEffectScriptable effect);
	void AddPositionEffect(BaseEffectScriptable effect);

	/// <summary>
	/// Returns true if the match pair contains this gem. False otherwise.
	/// </summary>
	/// <param name="gem"></param>
	/// <returns></returns>
	bool MatchWith(IGemSimulation gem);

	/// <summary>
	/// Called at the start of battle.
	/// </summary>
	void InitializeEffects();

	/// <summary>
	/// EDITOR INVOKE ONLY. Used to test out various gem values in the game.
	/// </summary>
	/// <param name="gemObject"></param>
	/// <returns></returns>
	IGemSimulation EditorGemChanged(GemScriptableObject gemObject);

	/// <summary>
	/// Return the objects modifiers
	/// </summary>
	/// <returns>EffectModifier</returns>
	EffectModifiers CalculateModifiers();

	/// <summary>
	/// Applies matchModifiers to the objects own EffectModifinters
	/// </summary>
	/// <param name="matchModifiers"></param>
	void ApplyMatchModifiers(EffectModifiers matchModifiers);

	/// <summary>
	/// [Hacky] Sets the health of the gem
	/// Should not be called externally 
	/// </summary>
	/// <param name="gemHealth"></param>
	void SetGemHealth(int gemHealth);

	/// <summary>
	/// [Hacky] Sets the health of the chain
	/// Should not be called externally 
	/// </summary>
	/// <param name="chainHealth"></param>
	void SetChainHealth(int chainHealth);

	/// <summary>
	/// [Hacky] Sets the countdown of the gem
	/// Should not be called externally 
	/// </summary>
	/// <param name="countdown"></param>
	void SetCountdown(int countdown);

	/// <summary>
	/// [Hacky] Sets the level of the gem
	/// Should not be called externally 
	/// </summary>
	/// <param name="level"></param>
	void SetLevel(int level);

	/// <summary>
	/// [Hacky] Sets the isMovable flag of the gem
	/// Should not be called externally 
	/// </summary>
	/// <param name="isMovable"></param>
	void SetIsMovable(bool isMovable);

	/// <summary>
	/// [Hacky] Sets the isEnabled flag of the gem
	/// Should not be called externally 
	/// </summary>
	/// <param name="isEnabled"></param>
	void SetIsEnabled(bool isEnabled);

	/// <summary>
	/// [Hacky] Sets the isDestructible flag of the gem
	/// Should not be called externally 
	/// </summary>
	/// <param name="isDestructible"></param>
	void SetIsDestructible(bool isDestructible);
	void AddGemTag(GemTag gemTag);
	void RemoveGemTag(GemTag gemTag);
	/// <summary>
	/// Returns a mutable List; nothing in this interface says whether it is a copy or the live
	/// collection.
	/// </summary>
	List<BaseEffectScriptable> GetAllEffects();
}
