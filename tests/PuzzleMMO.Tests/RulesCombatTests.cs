/*
 * Exercises combat through a whole started Game rather than single classes. Each test starts the
 * game, opens a battle and lays a known board with the Rules helpers, then sets health, shield,
 * mana or turn counters by dispatching actions to the store. It then makes one swap, cast or item
 * use and reads health, shield, mana, gem ids per cell or the list of dispatched actions. The
 * targeted ability and item must be registered in the Game.Start setup callback, which is where
 * AddAPick and the Pluck asset are added.
 */
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UnityEngine;
using Xunit;

/// <summary>
/// Combat: damage through the shield, heals and shields, a targeted ability's cost and a targeted
/// item's use, and how a battle ends.
/// </summary>
public class RulesCombatTests
{
    /// <summary>
    /// Both rows imply the red row's match deals 6: a shield of 4 absorbs 4 and health loses 2,
    /// while a shield of 10 absorbs all 6 and keeps 4.
    /// </summary>
    [Theory]
    [InlineData(4, 0, 2)]
    [InlineData(10, 4, 0)]
    public void MatchDamageTakesTheShieldFirst(int shield, int shieldLeft, int healthLost)
    {
        using var game = Game.Start();
        game.StartBattle();
        game.Lay(Rules.RedRow);
        var enemy = game.Scene.Enemy;
        // The shield is set after laying and before the swap, so the enemy meets the match with
        // exactly this much shield.
        Dispatcher.Dispatch(game.Store.playerEntityState, new PlayerActionGiveShield { Id = enemy.PlayerEntityId, ShieldIncrement = shield, Shield = shield });

        // Moving the red at (2,1) down to (2,0) completes the row of three reds that RedRow
        // prepares.
        game.SwapInRedRow();

        Assert.Equal(shieldLeft, enemy.Shield);
        Assert.Equal(enemy.MaxHealth - healthLost, enemy.CurrentHealth);
    }

    /// <summary>
    /// With a power of 15 and a maximum of 100: 60 becomes 75, while 95 would become 110 and stops
    /// at 100.
    /// </summary>
    [Theory]
    [InlineData(60, 75)]
    [InlineData(95, 100)]
    public void AHealIsCappedAtTheMissingHealth(int health, int healed)
    {
        using var game = Game.Start();
        game.StartBattle();
        var player = game.Scene.Player;
        Dispatcher.Dispatch(game.Store.playerEntityState, new PlayerActionUpdateHealth { Id = player.PlayerEntityId, Health = health });
        // Fields.New sets the effect's private fields by name; the same player is both source and
        // target, and Rules.Float gives a power with no per-level increase.
        var heal = Fields.New<HealPlayerEffect>("player", player, "fromPlayer", player, "effectPower", Rules.Float(15f));

        // Because increasePerLevel is 0, the level passed here leaves the power at 15.
        heal.ApplyAbilityEffect(1);

        Assert.Equal(100, player.MaxHealth);
        Assert.Equal(healed, player.CurrentHealth);
    }

    [Fact]
    public void AShieldAddsToTheShieldThePassiveGave()
    {
        using var game = Game.Start();
        game.StartBattle();
        // The battle start has already given the player 5 shield through a passive.
        Assert.Equal(5, game.Scene.Player.Shield);

        game.Scene.Guard.EffectScriptable[0].ApplyAbilityEffect(1);

        // 5 plus the guard's 5 gives 10, showing the effect adds to the shield rather than
        // replacing it.
        Assert.Equal(10, game.Scene.Player.Shield);
    }

    [Fact]
    public void ATargetedCastWaitsForItsCellSpendsItsCostThenAndACancelSpendsNothing()
    {
        AbilityScriptableObject pluck = null;
        using var game = Game.Start(g =>
        {
            // Pluck costs 2 of the fire mana, and its one effect removes the gem at the chosen
            // cell.
            pluck = g.Scene.Asset<AbilityScriptableObject>("Pluck", "guid", "ability.pluck", "mana", g.Scene.Fire, "cost", 2,
                "effectScriptable", new BaseEffectScriptable[] { Fields.New<RemoveGemAt>() });
            Rules.Field<List<AbilityScriptableObject>>(g.Store.abilityData, "abilitiesInGame").Add(pluck);
        });
        game.StartBattle();
        game.Lay(Rules.Base);
        // Dispatch returns what the action created; Single also asserts that exactly one cast
        // simulation was made.
        var cast = Dispatcher.Dispatch(game.Store.abilitySimulationState,
            new AbilityActionCreate { Id = "pluck", AbilityScriptId = pluck.Guid }).Single();
        var fire = game.Store.GetManaSimulation(game.Scene.Fire);
        // Fire is set to 5 so the cost of 2 is affordable and its spend shows as 5 to 3.
        Dispatcher.Dispatch(game.Store.manaSimulationState, new ManaActionUpdate { Id = fire.Id, Mana = 5 });
        var board = game.Store.board;

        // Casting a targeted ability only enters the targeting state; no mana moves until a cell
        // is picked.
        board.CastAbility(cast);
        Assert.True(board.IsInTargetingState());
        // A cancel leaves targeting, stops the cast and keeps all 5 mana.
        Dispatcher.Dispatch(game.Store.abilitySimulationState, new AbilityActionCancelCast());
        Assert.False(board.IsInTargetingState());
        Assert.False(cast.IsCasting);
        Assert.Equal(5, fire.Mana);

        // Ids are taken before the second cast so the removed and dropped gems can be traced by
        // id.
        var before = game.Ids();
        board.CastAbility(cast);
        Assert.Equal(5, fire.Mana);
        board.SelectGem(new Vector2Int(3, 3));

        var after = game.Ids();
        Assert.DoesNotContain(before[new Vector2Int(3, 3)], after.Values);
        // The gem from (3,4) falls into the emptied (3,3), while the neighbouring column at (4,3)
        // keeps its gem.
        Assert.Equal(before[new Vector2Int(3, 4)], after[new Vector2Int(3, 3)]);
        Assert.Equal(before[new Vector2Int(4, 3)], after[new Vector2Int(4, 3)]);
        // The cost is spent only once the cell is chosen: 5 - 2 = 3.
        Assert.Equal(3, fire.Mana);
        Assert.False(board.IsInTargetingState());
        // The cast is not counted as a turn, unlike the item use asserted below.
        Assert.Equal(0, board.TotalTurns);
    }

    /// <summary>A targeted battle item that removes the gem it lands on; one is held and in the battle loadout.</summary>
    private static ItemScriptableObject AddAPick(Game g)
    {
        // The item's effect component removes a gem, with the player as source and the enemy as
        // target.
        var pick = g.Scene.Asset<ItemScriptableObject>("Pick", "itemId", "item.pick", "itemName", "Pick", "components",
            new BaseItemComponentScriptable[]
            {
                Fields.New<ItemEffectComponent>("itemEffects", new BaseEffectScriptable[] { Fields.New<RemoveGemAt>() },
                    "sourcePlayer", g.Scene.Player, "targetPlayer", g.Scene.Enemy)
            });
        // The item is registered with the item system, put in the battle loadout and given one
        // starting copy on the server, so the battle holds exactly one.
        Rules.Field<List<ItemScriptableObject>>(g.Boot.ItemSystem, "itemsInGame").Add(pick);
        Rules.Field<List<ItemScriptableObject>>(g.Scene.ItemCollection, "battleLoadout").Add(pick);
        Rules.Field<List<ItemInventoryEntry>>(g.Scene.Database, "startingInventory").Add(new ItemInventoryEntry(pick.ItemId, 1));
        return pick;
    }

    [Fact]
    public void ATargetedItemWaitsForItsCellAndIsConsumedOnlyWhenItLands()
    {
        ItemScriptableObject pick = null;
        using var game = Game.Start(g => pick = AddAPick(g));
        game.StartBattle();
        game.Lay(Rules.Base);
        // Single asserts that exactly one held battle item wraps the pick.
        var item = game.Scene.ItemCollection.BattleItems.Values.Single(held => held.ItemObject == pick);
        var board = game.Store.board;

        board.UseItem(item.BattleItem);
        Assert.True(board.IsInTargetingState());
        // Entering targeting does not consume the item: the server still holds 1.
        Assert.Equal(1, game.Qty(pick));
        var before = game.Ids();
        board.SelectGem(new Vector2Int(3, 3));

        var after = game.Ids();
        Assert.DoesNotContain(before[new Vector2Int(3, 3)], after.Values);
        Assert.Equal(before[new Vector2Int(3, 4)], after[new Vector2Int(3, 3)]);
        // The server's quantity and the held item's own quantity both reach 0 once the effect
        // lands.
        Assert.Equal(0, game.Qty(pick));
        Assert.Equal(0, item.ItemQty.Value);
        Assert.False(board.IsInTargetingState());
        // Unlike the targeted cast, the item use counts as one turn.
        Assert.Equal(1, board.TotalTurns);
    }

    /// <summary>
    /// The rows give one wolf at 1 health, which wins; two wolves, where the battle goes on to the
    /// second; and a player at 1 health, which loses.
    /// </summary>
    [Theory]
    [InlineData(false, 1, "won")]
    [InlineData(false, 2, "next enemy")]
    [InlineData(true, 1, "lost")]
    public void ABattleEndsWhenTheLastEnemyOrThePlayerFalls(bool playerFalls, int enemies, string outcome)
    {
        using var game = Game.Start();
        // The battle's enemy list is the wolf repeated once per enemy.
        game.StartBattle(Enumerable.Repeat(game.Scene.Wolf, enemies).ToArray());
        game.Lay(Rules.RedRow);
        // The current enemy is kept so it can be compared with whoever holds the reference after
        // the swap.
        var enemy = game.Scene.Enemy.Reference.Value;
        var player = game.Scene.Player;
        if (playerFalls)
        {
            Dispatcher.Dispatch(game.Store.playerEntityState, new PlayerActionUpdateHealth { Id = player.PlayerEntityId, Health = 1 });
            // With 1 health and no shield, the claw's hit is enough to bring the player to 0.
            Dispatcher.Dispatch(game.Store.playerEntityState, new PlayerActionGiveShield { Id = player.PlayerEntityId, Shield = 0 });
            // The wolf's claw comes every second enemy turn: this one.
            Dispatcher.Dispatch(game.Store.playerAbilityState, new PlayerAbilityActionSetTurn { Id = enemy.Abilities[0].Id, Turn = 1 });
        }
        else
        {
            // The enemy is left at 1 health so the red row's hit brings it to 0.
            Dispatcher.Dispatch(game.Store.playerEntityState, new PlayerActionUpdateHealth { Id = enemy.PlayerId, Health = 1 });
        }
        // Only actions dispatched from this count on belong to the swap.
        int seen = game.Actions.Count;

        game.SwapInRedRow();

        var end = game.Since<BlockEndGame>(seen);
        // A fall that brings in the next enemy dispatches no end of battle; the other outcomes
        // dispatch exactly one.
        Assert.Equal(outcome == "next enemy" ? 0 : 1, end.Count);
        if (end.Count == 1) Assert.Equal(outcome == "won", end[0].IsWin);
        // The finishing hit is told (and played) before the end of the battle.
        var fallenId = playerFalls ? player.PlayerEntityId : enemy.PlayerId;
        // The first damage to the fallen entity after the mark must come before the end-of-battle
        // action in the action list.
        if (end.Count == 1) Assert.True(game.Actions.FindIndex(seen, action => action is PlayerActionTakeDamage hit && hit.Id == fallenId) < game.Actions.IndexOf(end[0]));
        Assert.Equal(0, playerFalls ? player.CurrentHealth : enemy.CurrentHealth);
        var next = game.Scene.Enemy.Reference.Value;
        // A different enemy holds the reference only when the second wolf came in, and it starts
        // at full health.
        Assert.Equal(outcome == "next enemy", next != enemy);
        if (outcome == "next enemy") Assert.Equal(next.MaxHealth, next.CurrentHealth);

        // The spare move at (6,2) matches greens: an ended battle takes no more moves.
        var before = game.Ids();
        game.Store.board.Swap(new Vector2Int(6, 2), new Vector2Int(7, 2));
        // The board's ids change after this swap only while the battle goes on; after a win or
        // loss they stay the same.
        Assert.Equal(outcome == "next enemy", !before.SequenceEqual(game.Ids()));
    }

    [Fact]
    public void ATargetedItemCancelledByUsingItAgainIsNotAppliedByTheNextPick()
    {
        ItemScriptableObject pick = null;
        using var game = Game.Start(g => pick = AddAPick(g));
        game.StartBattle();
        game.Lay(Rules.Base);
        var item = game.Scene.ItemCollection.BattleItems.Values.Single(held => held.ItemObject == pick);
        var board = game.Store.board;

        board.UseItem(item.BattleItem);
        // Using the item a second time while it waits for a cell cancels the targeting.
        board.UseItem(item.BattleItem);
        var before = game.Ids();
        // A cell picked after the cancel should reach neither the item nor the board.
        board.SelectGem(new Vector2Int(3, 3));

        Assert.Equal(1, game.Qty(pick));
        Assert.Equal(1, item.ItemQty.Value);
        Assert.Equal(before, game.Ids());
        // The item stays at 1 on both the server and the held item, the board is unchanged and no
        // turn was counted.
        Assert.Equal(0, board.TotalTurns);
    }
}
