using System.Collections.Generic;
using System.Linq;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

public class JobsBattleTests
{
    /// <summary>Whether any three visible cells in a row or column hold the same gem type (once a and b are swapped).</summary>
    private static bool HasLine(Game game, Vector2Int a = default, Vector2Int b = default)
    {
        var (w, h) = (game.Store.BoardConfig.Width, game.Store.BoardConfig.Height);
        Vector2Int Swapped(Vector2Int c) => c == a ? b : c == b ? a : c;
        GemScriptableObject At(int x, int y) => x < w && y < h ? game.Gem(Swapped(new Vector2Int(x, y)))?.GemScript : null;
        for (int x = 0; x < w; x++)
            for (int y = 0; y < h; y++)
                if (At(x, y) != null && (At(x, y) == At(x + 1, y) && At(x, y) == At(x + 2, y) || At(x, y) == At(x, y + 1) && At(x, y) == At(x, y + 2)))
                    return true;
        return false;
    }

    /// <summary>The board is dealt full and without a ready match, the mana is at 0, the passives are on.</summary>
    [Fact]
    public void StartingABattleDealsABoardWithoutAMatch()
    {
        using var game = Game.Start();
        game.StartBattle();

        Assert.Equal(8 * 7, Enumerable.Range(0, 8 * 7).Count(i => game.Gem(new Vector2Int(i % 8, i / 8)) != null));
        Assert.False(HasLine(game));
        Assert.Equal(2, game.Store.manaSimulationState.ManaSimulations.Count);
        Assert.All(game.Store.manaSimulationState.ManaSimulations.Values, mana => Assert.Equal(0, mana.Mana));
        Assert.Equal(5, game.Scene.Player.Shield);
        Assert.Equal(30, game.Scene.Enemy.CurrentHealth);
    }

    /// <summary>A drag that makes no match swaps back and no turn passes; a drag that matches removes the gems,
    /// refills the board, damages the enemy and ends the turn.</summary>
    [Fact]
    public void ADragSwapsBackWithoutAMatchAndResolvesOne()
    {
        using var game = Game.Start();
        Fields.Set(game.Scene.Wolf.Health, "baseValue", 500);
        game.StartBattle();
        var still = Enumerable.Range(0, 7 * 7).Select(i => new Vector2Int(i % 7, i / 7)).First(c => !HasLine(game, c, c + Vector2Int.right));
        var ids = (game.Gem(still).Id, game.Gem(still + Vector2Int.right).Id);

        game.Battle.Drag(still, still + Vector2Int.right);
        Host.Frame();
        game.Idle();
        Assert.Contains(game.Actions.OfType<BlockActionStart>(), start => start.ActionType == BlockActionType.Swap);
        Assert.Equal(ids, (game.Gem(still).Id, game.Gem(still + Vector2Int.right).Id));
        Assert.Equal((0, 500), (game.Battle.Board.TotalTurns, game.Scene.Enemy.CurrentHealth));

        var (from, to) = game.HintedSwap();
        var swapped = new[] { game.Gem(from).Id, game.Gem(to).Id };
        game.Battle.Drag(from, to);
        Host.Frame();
        game.Idle();

        Assert.Equal(1, game.Battle.Board.TotalTurns);
        Assert.True(game.Scene.Enemy.CurrentHealth < 500);
        Assert.Contains(swapped, id => !game.Store.gemSimulationState.GemSimulations.ContainsKey(id));
        Assert.All(Enumerable.Range(0, 8 * 7), i => Assert.NotNull(game.Gem(new Vector2Int(i % 8, i / 8))));
        Assert.False(HasLine(game));
    }

    private static DamagePlayerEffect Damage(PlayerReference target, PlayerReference from, float power) =>
        Fields.New<DamagePlayerEffect>("player", target, "fromPlayer", from, "effectPower", Fields.New<ProgressionValueFloat>("baseValue", power));

    /// <summary>A tap on a tap-activated gem fires its effects and disables it.</summary>
    [Fact]
    public void TappingAnActivatableGemFiresIt()
    {
        using var game = Game.Start();
        game.StartBattle();
        var bomb = game.Scene.Asset<GemScriptableObject>("Bomb", "guid", "gem.bomb", "gemPrefab", game.Scene.Gems[0].GemPrefab,
            "canTapToActivate", true, "matchEffects", new List<BaseEffectScriptable> { Damage(game.Scene.Enemy, game.Scene.Player, 7f) });
        game.Store.AllGemsInGame.Add(bomb);
        var cell = new Vector2Int(3, 3);
        game.Battle.Board.CreateGemsImmediately(bomb, 1, new[] { cell });
        game.Idle();

        game.Battle.Tap(cell);
        Host.Frame();
        game.Idle();

        Assert.Equal(23, game.Scene.Enemy.CurrentHealth);
        Assert.Single(game.Actions.OfType<GemActionActivated>());
    }

    /// <summary>A click on a charged pet ability slot casts it: the mana is spent, the effect lands.</summary>
    [Fact]
    public void ClickingAChargedAbilityCastsIt()
    {
        using var game = Game.Start();
        game.StartBattle();
        var slot = game.Build<Ability>("manaColor", game.Scene.Fire,
            "rectTransformRegistry", Fields.Get(game.Battle.VisualController, "rectTransformRegistry"));
        game.Build<AbilityBarUI>("abilityLoadoutData", Fields.Get(game.Scene.PetCollection, "abilityLoadout"),
            "abilities", new List<Ability> { slot }, "abilitiesDummy", new List<GameObject>());
        var fire = game.Store.GetManaSimulation(game.Scene.Fire);
        Dispatcher.Dispatch(game.Store.manaSimulationState, new ManaActionUpdate { Id = fire.Id, Mana = 3 });
        game.Idle();
        Assert.True(slot.CanCast);

        ((ObservablePointerTrigger)Fields.Get(slot, "inputTrigger")).OnPointerClick(new PointerEventData(null));
        Host.Frame();
        game.Idle();

        Assert.Equal(0, fire.Mana);
        Assert.Equal(24, game.Scene.Enemy.CurrentHealth);
        Assert.False(slot.CanCast);
    }

    /// <summary>A click on a battle item's slot uses it on the board: its effect lands and one is consumed.</summary>
    [Fact]
    public void ClickingABattleItemUsesAndConsumesIt()
    {
        using var game = Game.Start();
        game.StartBattle();
        var slot = game.Build<BattleItemUI>();
        game.Build<BattleItemBarUI>("battleItemUIList", new List<BattleItemUI> { slot });
        var potion = game.Scene.ItemCollection.FindItem("item.potion");
        Assert.Equal(1, potion.ItemQty.Value);

        ((Button)Fields.Get(slot, "button")).onClick.Invoke();
        Host.Frame();
        game.Idle();

        Assert.Equal(20, game.Scene.Enemy.CurrentHealth);
        Assert.Equal(0, potion.ItemQty.Value);
    }

    /// <summary>The battle's visuals, hidden and shown again, still play the next move and give the board back.</summary>
    [Fact]
    public void VisualsHiddenAndShownAgainPlayTheNextMove()
    {
        using var game = PlayTheHintedMove(g =>
        {
            g.Battle.VisualController.gameObject.SetActive(false);
            g.Battle.VisualController.gameObject.SetActive(true);
        });

        AssertEachCellsViewShowsItsGem(game);
    }

    /// <summary>A gem that burns, stops and burns again shows its fire again.</summary>
    [Fact]
    public void AGemThatBurnsAgainShowsItsFireAgain()
    {
        using var game = Game.Start(g =>
        {
            var fire = g.Prefab<FxGem>();
            foreach (var gem in g.Scene.Gems) Fields.Set(gem.GemPrefab.GetComponent<GemView>(), "burningFxPrefab", fire.gameObject);
        });
        game.StartBattle();
        var view = game.Battle.BoardVisual.GetComponentsInChildren<GemView>().First();

        foreach (var burns in new[] { true, false, true })
        {
            if (burns) view.GemVisual.AddGemTag(GemTag.BurningNormal);
            else view.GemVisual.RemoveGemTag(GemTag.BurningNormal);
            game.Idle();
        }

        Assert.True(((FxGem)Fields.Get(view, "burningFx")).gameObject.activeInHierarchy);
    }

    /// <summary>A battle against a wolf that one move cannot kill; after beforeTheMove, the hinted swap is dragged
    /// and played out.</summary>
    private static Game PlayTheHintedMove(System.Action<Game> beforeTheMove = null)
    {
        var game = Game.Start();
        Fields.Set(game.Scene.Wolf.Health, "baseValue", 500);
        game.StartBattle();
        beforeTheMove?.Invoke(game);
        var (from, to) = game.HintedSwap();
        game.Battle.Drag(from, to);
        Host.Frame();
        game.Idle();
        return game;
    }

    private static void AssertEachCellsViewShowsItsGem(Game game)
    {
        var views = game.Battle.BoardVisual.GetComponentsInChildren<GemView>().Where(view => view.GemVisual.Position.y < 7).ToList();
        Assert.Equal(8 * 7, views.Count);
        Assert.All(views, view => Assert.Equal(game.Gem(view.GemVisual.Position).Id, view.GemVisual.Id));
        Assert.All(views, view => Assert.Equal(BoardVisual.GridPosToBoardPos(view.GemVisual.Position), (Vector2)view.transform.localPosition));
    }

    /// <summary>The board's views play the move back (each gem's view at its cell), and the message box shows and answers.</summary>
    [Fact]
    public void TheBoardViewsPlayTheMoveBackAndTheMessageBoxAnswers()
    {
        using var game = PlayTheHintedMove();

        AssertEachCellsViewShowsItsGem(game);

        var box = game.Build<UIMessageBox>();
        var answered = false;
        box.Show("No keys", "Buy some?", () => answered = true);
        var popup = (UIPopup)Fields.Get(box, "popup");
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("No keys", ((TMPro.TextMeshProUGUI)Fields.Get(box, "header")).text);
        ((Button)Fields.Get(box, "yes")).onClick.Invoke();
        Assert.True(answered);
        Assert.False(popup.gameObject.activeSelf);
    }
}
