/*
 * Holds the live state of one board gem and runs the effects it carries. The constructor copies
 * the trigger effect lists and health values from a GemScriptableObject, initializes the effects,
 * builds buffs and then fires the on-create effects. Trigger methods such as OnMatch, the
 * passive-turn calls and PositionChanged each run their own list. Most of them do nothing once the
 * gem is disabled. OnMatch sorts the matched positions into a shape, using static checkers walked
 * in the board config's priority order. It applies that shape's match effect, activates every
 * matched gem with combined modifiers and then runs the first buff list found for a matching
 * shape. The cached allEffects list is built during construction, and AddMatchEffect,
 * AddEndTurnEffect, AddPositionEffect and OnRemove use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Gem state holder
/// </summary>
[Serializable]
public class GemSimulation : IGemSimulation
{
    public string Id { get; }
    public Vector2Int Position { get; set; }

    [ShowInInspector]
    [OnValueChanged(nameof(EditorGemChanged), false)]
    private GemScriptableObject gemScript;
    public GemScriptableObject GemScript => gemScript;
    public string GemScriptId => GemScript.Guid;
    public bool ReduceGemHealthOnNearbyMatched => GemScript.ReduceGemHealthOnNearbyMatched;
    public bool CanBeReplaced => GemScript.CanBeReplaced;
    public bool CanTapToActivate => GemScript.CanTapToActivate;

    private bool isDestructible = false;
    public bool IsDestructible => isDestructible;

    private bool isMovable = false;
    public bool IsMovable => isMovable;
    public bool CanActivateOnDestroy => GemScript.CanActivateOnDestroy;

    public bool CanShuffle => GemScript.CanShuffle;

    private int level;

    private int countdown;
    public int CountDown => countdown;
    /// <summary>
    /// True while either burning tag is present, so it changes only through AddGemTag and
    /// RemoveGemTag.
    /// </summary>
    public bool IsBurning => gemTags.Contains(GemTag.BurningNormal) || gemTags.Contains(GemTag.BurningHigh);

    private int chainHealth;
    public int ChainHealth => chainHealth;

    private int gemHealth;
    public int GemHealth => gemHealth;
    public int Level => level;

    public List<GemScriptableObject> ReducedGemHealthWhenMatchingGems => gemScript.ReducedGemHealthWhenMatchingGems;

    private bool isEnabled;
    public bool IsEnabled => isEnabled;
    public int MatchPriority => GemScript.MatchPriority;

    // effects list
    private readonly List<BaseEffectScriptable> matchEffects;
    private readonly List<BaseEffectScriptable> enemyPassiveTurnEffects;
    private readonly List<BaseEffectScriptable> positionEffects;
    private readonly List<BaseEffectScriptable> playerPassiveTurnEffects;
    private readonly List<BaseEffectScriptable> onCreateEffects;
    private readonly List<BaseEffectScriptable> onRemoveEffects;
    private readonly List<BaseEffectScriptable> onHealthChangedEffects;
    /// <summary>
    /// Extra effects keyed by match shape, filled by AddGemMatchBuff and used by OnMatch once a
    /// shape is matched.
    /// </summary>
    private readonly Dictionary<GemMatchPriority, List<BaseEffectScriptable>> matchEffectBuffs;
    /// <summary>
    /// Lazy union of the effect lists, built by GetAllEffects, extended by the Add*Effect methods
    /// and emptied by OnRemove.
    /// </summary>
    private List<BaseEffectScriptable> allEffects;
    private readonly List<GemBuff> gemBuffs;
    private readonly HashSet<GemTag> gemTags;
    public HashSet<GemTag> GemTags => gemTags;

    private delegate bool DoCheck(IList<Vector2Int> matchList);

    /// <summary>
    /// Every shape named in the board config's MatchPriority must have a key here, because OnMatch,
    /// FindMatchPriority and FindMatchEffect index this map directly and a missing key throws
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<GemMatchPriority, DoCheck> matchDictionary = new Dictionary<GemMatchPriority, DoCheck>()
    {
        {GemMatchPriority.Match3, CheckMatch3},
        {GemMatchPriority.Match4, CheckMatch4},
        {GemMatchPriority.Match5, CheckMatch5},
        {GemMatchPriority.Match6, CheckMatch6},
        {GemMatchPriority.Match7, CheckMatch7},
        {GemMatchPriority.Match2X2, CheckMatch2X2},
        {GemMatchPriority.MatchT, CheckMatchT},
    };

    /// <summary>
    /// Builds the union once and then returns the same cached list on later calls, so it does not
    /// show later edits to the separate lists unless they came through the Add*Effect methods.
    /// Union drops repeats, so an effect listed under two triggers appears once.
    /// </summary>
    public List<BaseEffectScriptable> GetAllEffects()
    {
        if (allEffects == null)
        {
            allEffects = enemyPassiveTurnEffects.Union(positionEffects)
                .Union(playerPassiveTurnEffects)
                .Union(onCreateEffects)
                .Union(onRemoveEffects)
                .Union(onHealthChangedEffects)
                .Union(matchEffects)
                .ToList();
        }

        return allEffects;
    }

    /// <summary>
    /// Builds a fresh list from the asset on each call without an instance; the order differs from
    /// the instance version, which puts match effects last.
    /// </summary>
    public static List<BaseEffectScriptable> GetAllEffects(GemScriptableObject gem)
    {
        return gem.MatchEffects
            .Union(gem.EnemyPassiveTurnEffects)
            .Union(gem.PositionEffects)
            .Union(gem.PlayerPassiveTurnEffects)
            .Union(gem.OnCreateEffects)
            .Union(gem.OnRemoveEffects)
            .Union(gem.OnHealthChangedEffects)
            .ToList();
    }

    /// <summary>
    /// The order matters here: isMovable is set before SetChainHealth, so a NotMovableWhenChained
    /// gem at, say, chain health 2 ends up not movable. Copying the lists means effects added later
    /// to this gem do not change the shared asset, and OnCreate runs last, after the effects are
    /// initialized and the gem is enabled.
    /// </summary>
    public GemSimulation(string id, GemScriptableObject gemScript, int level)
    {
        Id = id;
        this.gemScript = gemScript;
        this.level = level;
        isEnabled = true;
        isMovable = gemScript.IsMovable;
        isDestructible = gemScript.IsDestructible;
        SetChainHealth(GemScript.ChainHealthProgression.GetValue(level));
        gemHealth = GemScript.GemHealthProgression.GetValue(level);
        matchEffects = new List<BaseEffectScriptable>(GemScript.MatchEffects);
        positionEffects = new List<BaseEffectScriptable>(GemScript.PositionEffects);
        enemyPassiveTurnEffects = new List<BaseEffectScriptable>(GemScript.EnemyPassiveTurnEffects);
        playerPassiveTurnEffects = new List<BaseEffectScriptable>(GemScript.PlayerPassiveTurnEffects);
        onCreateEffects = new List<BaseEffectScriptable>(GemScript.OnCreateEffects);
        onRemoveEffects = new List<BaseEffectScriptable>(GemScript.OnRemoveEffects);
        onHealthChangedEffects = new List<BaseEffectScriptable>(GemScript.OnHealthChangedEffects);
        matchEffectBuffs = new Dictionary<GemMatchPriority, List<BaseEffectScriptable>>();
        gemBuffs = new List<GemBuff>();
        gemTags = new HashSet<GemTag>();

        InitializeEffects();
        foreach (BaseGemBuffObject gemBuff in gemScript.GemBuffObjects)
        {
            gemBuffs.Add(new GemBuff(gemBuff, level));
        }
        OnCreate();
    }

    public GemSimulation(string id, GemScriptableObject gemScript, int level, Vector2Int position)
        : this(id, gemScript, level)
    {
        // This runs after the chained constructor, so the on-create effects have already run while
        // Position was still the default zero vector.
        Position = position;
    }

    /// <summary>
    /// Runs the match effects and keeps the gem enabled, so it can be activated again; the
    /// modifiers go straight to each effect.
    /// </summary>
    public void Activated(EffectModifiers modifiers = null)
    {
        if (!isEnabled)
            return;
        foreach (BaseEffectScriptable effect in matchEffects)
        {
            effect.ApplyAbilityEffect(this, Level, modifiers);
        }
    }

    public void ActivatedAndDisable(EffectModifiers modifiers = null)
    {
        if (!isEnabled)
            return;
        // Disabling first means a nested activation of this gem during the loop below returns at
        // once, and any later call does nothing.
        SetIsEnabled(false);
        foreach (BaseEffectScriptable effect in matchEffects)
        {
            effect.ApplyAbilityEffect(this, Level, modifiers);
        }
    }

    public void OnCreate()
    {
        if (!isEnabled)
            return;
        foreach (BaseEffectScriptable effect in onCreateEffects)
        {
            effect.ApplyAbilityEffect(this, Level);
        }
    }

    /// <summary>
    /// A disabled gem skips both its on-remove effects and the clearing of the cache; the
    /// Add*Effect methods still work afterwards because the list stays non-null.
    /// </summary>
    public void OnRemove()
    {
        if (!isEnabled)
            return;
        foreach (BaseEffectScriptable effect in onRemoveEffects)
        {
            effect.ApplyAbilityEffect(this, Level);
        }
        allEffects.Clear();
    }

    public void ActivateOnDestroy()
    {
        // Uses the match effect list without modifiers, and only for assets flagged
        // CanActivateOnDestroy.
        if (!CanActivateOnDestroy || !isEnabled)
            return;
        foreach (BaseEffectScriptable effect in matchEffects)
        {
            effect.ApplyAbilityEffect(this, Level);
        }
    }

    /// <summary>
    /// Ignores the enabled flag and this gem's own lists, and applies the given combo effects at
    /// the given position using this gem's level.
    /// </summary>
    public void OnCombine(IList<BaseEffectScriptable> comboEffects, Vector2Int position)
    {
        foreach (BaseEffectScriptable effect in comboEffects)
        {
            effect.ApplyAbilityEffect(position, Level);
        }
    }

    public void OnMatch(IList<IGemSimulation> matchList, Vector2Int positionA, int matchLevel)
    {
        if (!isEnabled)
            return;

        // Positions are taken once, before any gem is activated, and the same list feeds the shape
        // checks below.
        var positionList = matchList.Select(gem => gem.Position).ToList();
        IMatchEffectsObject matchEffect = FindMatchEffect(positionList);
        if (matchEffect != null)
        {

            if (matchEffect is MatchEffectsObject mepAsset)
            {
                // Hint on first time
                if (mepAsset != null && mepAsset.MatchEffects.OfType<CreateGemMatchEffect>().Any())
                {
                    if (Singleton<Boot>.Instance.GameStore.GetMatchEffects(mepAsset.Guid) && 
                        !Singleton<Boot>.Instance.GameStore.FtueCollection.FtueGemToolTipTriggeredMatchEffects.
                        Contains(mepAsset))
                    {
                        Dispatcher.Dispatch<RootSimulation, BlockAction>(Singleton<Boot>.Instance.GameStore.rootSimulationState, 
                            new BoardHintMatchEffects()
                            {
                                GemPosition = positionA
                            });
                        
                        Singleton<Boot>.Instance.GameStore.FtueCollection.UpdateFtueMatchEffectProgress(mepAsset);
                    }
                }
            }

            matchEffect.OnMatch(positionList, positionA, matchLevel);
        }

        // Match-wide modifiers are worked out once for the whole group and then added to each
        // gem's own modifiers before that gem activates.
        EffectModifiers matchModifiers = CalculateMatchModifiers(matchList);
        foreach (IGemSimulation gem in matchList)
        {
            if (gem != null)
            {
                gem.Activated(gem.CalculateModifiers().Add(matchModifiers));
            }
            else
            {
                Debug.LogWarning("Gem should not be null on match");
            }
        }
        // This is a second, separate walk of the priority list, and it returns after the first
        // shape that matches and has buffs. Example: with priority [Match5, Match4, Match3], a
        // four-in-line whose asset maps only Match3 but which carries Match4 buffs gets the Match3
        // effect and the Match4 buffs.
        var priorityList = Singleton<Boot>.Instance.GameStore.BoardConfig.MatchPriority;
        foreach (GemMatchPriority matchPriority in priorityList)
        {
            if (matchDictionary[matchPriority](positionList) &&
                matchEffectBuffs.TryGetValue(matchPriority, out List<BaseEffectScriptable> buffEffects))
            {
                foreach (BaseEffectScriptable effect in buffEffects)
                {
                    effect.ApplyAbilityEffect(positionA, matchLevel);
                }
                return;
            }
        }
    }

    public void EnemyPassiveEffects()
    {
        if (!isEnabled)
            return;
        foreach (BaseEffectScriptable effect in enemyPassiveTurnEffects)
        {
            effect.ApplyAbilityEffect(this, Level);
        }
    }

    public void PlayerPassiveEffects()
    {
        if (!isEnabled)
            return;
        foreach (BaseEffectScriptable effect in playerPassiveTurnEffects)
        {
            effect.ApplyAbilityEffect(this, Level);
        }
    }

    public void PositionChanged()
    {
        if (!isEnabled)
            return;
        foreach (BaseEffectScriptable effect in positionEffects)
        {
            effect.ApplyPositionEffect(Position, Level);
        }
    }

    /// <summary>
    /// The effect is initialized at the current level. It is appended even if it is already in the
    /// list, so it can run twice. It is added to the cache only once. These methods need the cache
    /// built by the constructor.
    /// </summary>
    public void AddMatchEffect(BaseEffectScriptable effect)
    {
        effect.Initialize(this, Level);
        matchEffects.Add(effect);
        if (!allEffects.Contains(effect))
        {
            allEffects.Add(effect);
        }
    }

    /// <summary>
    /// End-turn effects go into the enemy passive list, so they run from EnemyPassiveEffects.
    /// </summary>
    public void AddEndTurnEffect(BaseEffectScriptable effect)
    {
        effect.Initialize(this, Level);
        enemyPassiveTurnEffects.Add(effect);
        if (!allEffects.Contains(effect))
        {
            allEffects.Add(effect);
        }
    }

    public void AddPositionEffect(BaseEffectScriptable effect)
    {
        effect.Initialize(this, Level);
        positionEffects.Add(effect);
        if (!allEffects.Contains(effect))
        {
            allEffects.Add(effect);
        }
    }

    public bool MatchWith(IGemSimulation gem)
    {
        // A null gem never matches; otherwise the two assets decide.
        return gem != null && GemScript.MatchWith(gem.GemScript);
    }

    /// <summary>
    /// Counts positions that share x with the first entry (rowCount) or share y with it (colCount),
    /// and passes when either count reaches matchCount. Example: [(2,0),(2,1),(2,2)] gives rowCount
    /// 3, so Match3 passes. An L of five with its corner first gives 3 and 3, so Match3 passes and
    /// Match5 fails. Because any longer line also passes the smaller checks, the priority order
    /// decides the result.
    /// </summary>
    private static bool CheckMatchX(IList<Vector2Int> matchList, int matchCount)
    {
        // This guard also keeps matchList[0] from being read on an empty list.
        if (matchList.Count < matchCount) return false;

        Vector2Int first = matchList[0];
        int rowCount = 1;
        int colCount = 1;
        for (int i = 1; i < matchList.Count; i++)
        {
            Vector2Int pos = matchList[i];
            if (pos.x == first.x) rowCount++;
            if (pos.y == first.y) colCount++;
        }

        if (rowCount < matchCount && colCount < matchCount) return false;
        return true;
    }

    private static bool CheckMatch3(IList<Vector2Int> matchList)
    {
        return CheckMatchX(matchList, 3);
    }

    private static bool CheckMatch4(IList<Vector2Int> matchList)
    {
        return CheckMatchX(matchList, 4);
    }

    private static bool CheckMatch5(IList<Vector2Int> matchList)
    {
        return CheckMatchX(matchList, 5);

    }
    private static bool CheckMatch6(IList<Vector2Int> matchList)
    {
        return CheckMatchX(matchList, 6);

    }
    private static bool CheckMatch7(IList<Vector2Int> matchList)
    {
        return CheckMatchX(matchList, 7);
    }

    private static bool CheckMatch2X2(IList<Vector2Int> matchList)
    {
        // Sorting a copy leaves the caller's position list in its order.
        var list = new List<Vector2Int>(matchList);
        list.Sort((pos1, pos2) => pos1.x * 10 + pos1.y - pos2.x * 10 - pos2.y);
        // Each other corner of a square has a larger sort key than its top-left corner (+1, +10
        // and +11), so that corner must have at least three entries after it. Example:
        // [(0,0),(0,1),(1,0),(1,1)] sorts to keys 0, 1, 10, 11, only i=0 is tried, and it passes.
        // With fewer than four entries the loop never runs.
        for (int i = 0; i < list.Count - 3; i++)
        {
            var pos = list[i];
            if (list.Contains(new Vector2Int(pos.x, pos.y + 1)) && list.Contains(new Vector2Int(pos.x + 1, pos.y)) &&
                list.Contains(new Vector2Int(pos.x + 1, pos.y + 1)))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Tries each entry as the pivot, so the order of the input does not matter; an empty list
    /// returns false.
    /// </summary>
    private static bool CheckMatchT(IList<Vector2Int> matchList)
    {
        for (int i = 0; i < matchList.Count; i++)
        {
            if (CheckT(i, matchList)) return true;
        }
        return false;
    }

    /// <summary>
    /// Both counts include the pivot, so it needs at least two others in its column and two in its
    /// row; this covers T, L and plus shapes. Example: with (0,1) as pivot,
    /// [(0,0),(0,1),(0,2),(1,1),(2,1)] gives 3 and 3.
    /// </summary>
    private static bool CheckT(int index, IList<Vector2Int> matchList)
    {
        Vector2Int first = matchList[index];
        int rowCount = 1;
        int colCount = 1;
        for (int i = 0; i < matchList.Count; i++)
        {
            if (i == index) continue;
            Vector2Int pos = matchList[i];
            if (pos.x == first.x) rowCount++;
            if (pos.y == first.y) colCount++;
        }

        if (rowCount < 3 || colCount < 3) return false;
        return true;
    }

    /// <summary>
    /// Returns the first shape in the board config's priority order that the positions satisfy, or
    /// null for an empty list or when no shape matches.
    /// </summary>
    private GemMatchPriority? FindMatchPriority(IList<Vector2Int> matchList)
    {
        if (matchList.Count == 0) return null;

        foreach (GemMatchPriority gemMatchPriority in Singleton<Boot>.Instance.GameStore.BoardConfig.MatchPriority)
        {
            if (matchDictionary[gemMatchPriority](matchList))
            {
                return gemMatchPriority;
            }
        }

        return null;
    }

    /// <summary>
    /// A shape is chosen only if it matches and the asset maps an effect to it, so a lower-priority
    /// shape with an entry wins over a higher one without an entry.
    /// </summary>
    private IMatchEffectsObject FindMatchEffect(IList<Vector2Int> matchList)
    {
        if (matchList.Count == 0) return null;

        var priorityList = Singleton<Boot>.Instance.GameStore.BoardConfig.MatchPriority;
        for (var i = 0; i < priorityList.Count; i++)
        {
            if (matchDictionary[priorityList[i]](matchList) && gemScript.MatchEffectsMap.ContainsKey(priorityList[i]))
            {
                return gemScript.MatchEffectsMap[priorityList[i]];
            }
        }
        return null;
    }

    /// <summary>
    /// Initializes the match, position and both passive-turn lists at the stored level, then makes
    /// sure the cache exists; calling it again does not rebuild an existing cache.
    /// </summary>
    public void InitializeEffects()
    {
        foreach (BaseEffectScriptable effect in matchEffects)
        {
            effect.Initialize(this, level);
        }
        foreach (BaseEffectScriptable effect in positionEffects)
        {
            effect.Initialize(this, level);
        }
        foreach (BaseEffectScriptable effect in enemyPassiveTurnEffects)
        {
            effect.Initialize(this, level);
        }
        foreach (BaseEffectScriptable effect in playerPassiveTurnEffects)
        {
            effect.Initialize(this, level);
        }
        GetAllEffects();
    }

    /// <summary>
    /// Called by the inspector when the asset field is edited. It dispatches a create action with a
    /// new GUID at this gem's level and position and returns the first gem that comes back. Only
    /// gemScript changes on this instance, so its flags, health and effect lists keep the values
    /// taken from the earlier asset.
    /// </summary>
    public IGemSimulation EditorGemChanged(GemScriptableObject gemObject)
    {
        if (gemScript != gemObject)
        {
            gemScript = gemObject;
            var gems = Dispatcher.Dispatch<IGemSimulation, GemAction>(Singleton<Boot>.Instance.GameStore.gemSimulationState, new GemActionCreate()
            {
                Id = Guid.NewGuid().ToString(),
                GemScript = gemObject.Guid,
                Level = level,
                Position = Position
            });
            return gems.First();
        }

        return this;
    }

    /// <summary>
    /// The same effect object is added under each listed shape, with lists created on demand; a
    /// shape listed twice gets the effect twice.
    /// </summary>
    public void AddGemMatchBuff(List<GemMatchPriority> matchTypes, BaseEffectScriptable buffEffect)
    {
        foreach (var matchType in matchTypes)
        {
            if (!matchEffectBuffs.ContainsKey(matchType))
            {
                matchEffectBuffs[matchType] = new List<BaseEffectScriptable>();
            }
            matchEffectBuffs[matchType].Add(buffEffect);
        }
    }

    public void AddGemBuff(GemBuff gemBuff)
    {
        gemBuffs.Add(gemBuff);
    }

    /// <summary>
    /// Starts from a multiplier of 1 and applies only the buffs that act on this gem alone;
    /// ApplyMatchModifiers handles the rest.
    /// </summary>
    public EffectModifiers CalculateModifiers()
    {
        var modifiers = new EffectModifiers()
        {
            Multiplier = 1
        };
        foreach (var gemBuff in gemBuffs)
        {
            if (gemBuff.AffectsAllMatchedGems) continue;
            gemBuff.ApplyBuff(this, modifiers);
        }

        return modifiers;
    }

    /// <summary>
    /// Changes the shared object passed in, so buffs from several gems stack on one set of
    /// modifiers.
    /// </summary>
    public void ApplyMatchModifiers(EffectModifiers matchModifiers)
    {
        foreach (var gemBuff in gemBuffs)
        {
            if (!gemBuff.AffectsAllMatchedGems) continue;
            gemBuff.ApplyBuff(this, matchModifiers);
        }
    }

    /// <summary>
    /// One modifiers object is passed through every matched gem in turn, so each gem's group-wide
    /// buffs add up in it.
    /// </summary>
    public EffectModifiers CalculateMatchModifiers(IList<IGemSimulation> matchedGems)
    {
        var matchModifiers = new EffectModifiers()
        {
            Multiplier = 1
        };
        foreach (var matchedGem in matchedGems)
        {
            matchedGem.ApplyMatchModifiers(matchModifiers);
        }

        return matchModifiers;
    }

    public void SetGemHealth(int gemHealth)
    {
        // An unchanged value returns early without effects. A new value is stored even while the
        // gem is disabled, but effects run only while it is enabled, and they see the value
        // already stored.
        if (this.gemHealth == gemHealth)
            return;
        this.gemHealth = gemHealth;
        if (!isEnabled)
            return;
        foreach (BaseEffectScriptable effect in onHealthChangedEffects)
        {
            effect.ApplyAbilityEffect(this, Level);
        }
    }

    public void SetChainHealth(int chainHealth)
    {
        this.chainHealth = chainHealth;
        // Only assets flagged NotMovableWhenChained tie movement to chains. Example: chain health
        // 2 makes the gem not movable, and 0 makes it movable again; for other assets isMovable is
        // left alone.
        if(gemScript.NotMovableWhenChained) isMovable = chainHealth == 0;
    }

    public void SetCountdown(int countdown)
    {
        this.countdown = countdown;
    }

    /// <summary>
    /// Both health values are written directly, so this skips the movability rule in SetChainHealth
    /// and the health-changed effects. Effects are not initialized again, although later effect
    /// calls pass the new level.
    /// </summary>
    public void SetLevel(int level)
    {
        this.level = level;
        chainHealth = GemScript.ChainHealthProgression.GetValue(level);
        gemHealth = GemScript.GemHealthProgression.GetValue(level);
    }

    public void AddGemTag(GemTag gemTag)
    {
        // Tags form a set, so adding a tag twice or removing an absent one changes nothing.
        gemTags.Add(gemTag);
    }

    public void RemoveGemTag(GemTag gemTag)
    {
        gemTags.Remove(gemTag);
    }

    public void SetIsMovable(bool isMovable)
    {
        // This overrides the chain-based value until the next SetChainHealth call on a
        // NotMovableWhenChained asset.
        this.isMovable = isMovable;
    }

    public void SetIsEnabled(bool isEnabled)
    {
        // Turning this off stops almost every trigger method; OnCombine is the exception.
        this.isEnabled = isEnabled;
    }

    public void SetIsDestructible(bool isDestructible)
    {
        this.isDestructible = isDestructible;
    }
}
