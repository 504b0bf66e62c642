/*
 * Drives the achievement rules end to end through a Game whose start callback registers extra
 * achievements and settings before the tests read any status. Each test checks status on both
 * sides: the client reads it from the store's AchievementCollection, and the server reads it from
 * the database's progress data. Battles are won by dispatching BlockEndGame to the root simulation
 * state. To read only the notifications an action causes, a test records the action count first
 * and then reads the later actions with Since.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using Xunit;

/// <summary>
/// Achievements: how their status moves on the client and the server, what a claim pays and leaves,
/// and how the dailies are drawn. Each test adds its own battle-win achievements to the boot scene.
/// </summary>
public class RulesAchievementTests
{
    /// <summary>An achievement that a won battle completes, paying 10 gold a level.</summary>
    private static AchievementScriptableObject Add(Game game, string id, bool daily, bool resetOnComplete = false, int levels = 1)
    {
        var system = game.Boot.AchievementSystem;
        // Each level gets its own battle-win condition and its own reward list, so levels = 2
        // builds two conditions, each paying 10 gold. The daily flag adds the system's dailyTag,
        // which marks the asset as a daily.
        var asset = game.Scene.Asset<AchievementScriptableObject>(id, "achievementId", id, "resetOnComplete", resetOnComplete,
            "completeConditions", Enumerable.Range(0, levels).Select(_ => (BaseAchievementConditionScriptable)Fields.New<AchievementConditionBattleWin>()).ToList(),
            "rewards", Enumerable.Range(0, levels).Select(_ => new List<RewardData> { Fields.New<RewardData>("itemObject", game.Scene.Gold, "qty", 10) }).ToList(),
            "tags", daily ? new List<ObjectTag> { system.dailyTag } : new List<ObjectTag>());
        // The list is read by reflection and changed in place, so the asset joins the system's own
        // list.
        Rules.Field<List<AchievementScriptableObject>>(system, "allAchievements").Add(asset);
        return asset;
    }

    /// <summary>
    /// Single throws when the id is missing or appears twice, so the ids in each test must be
    /// unique.
    /// </summary>
    private static Achievement Client(Game game, string id) =>
        game.Store.AchievementCollection.Achievements.Single(achievement => achievement.AchievementObject.AchievementId == id);

    private static AchievementData Server(Game game, string id) =>
        game.Boot.Database.AchievementProgress.AchievementProgressionData.Single(data => data.AchievementId == id);

    private static void WinABattle(Game game) =>
        Dispatcher.Dispatch(game.Store.rootSimulationState, new BlockEndGame { IsWin = true });

    // A lone daily is fewer than the dailies drawn a day (three), so the draw leaves it locked.
    [Fact]
    public void ADailyDoesNotStartByItselfAndOnlyAStartedAchievementCompletes()
    {
        using var game = Game.Start(g => Add(g, "test.win", true));
        Assert.Equal(AchievementStatusEnum.LOCKED, Client(game, "test.win").StatusProperty.Value);
        Assert.Equal(0, Server(game, "test.win").StartTime);
        // The count taken before the win lets Since see only the notifications that follow it.
        int seen = game.Actions.Count;

        WinABattle(game);

        Assert.Equal(AchievementStatusEnum.LOCKED, Client(game, "test.win").StatusProperty.Value);
        Assert.Equal(AchievementStatusEnum.LOCKED, Server(game, "test.win").Status);
        Assert.DoesNotContain(game.Since<NotificationAchievementCompleted>(seen), done => done.AchievementId == "test.win");
    }

    /// <summary>
    /// Rows, in order: an unwon achievement pays nothing and stays at level 0. A two-level win pays
    /// 10, moves to level 1 and starts again, and the second claim finds level 1 uncompleted. A won
    /// resetOnComplete pays 10 and starts again at level 0. A won daily with resetOnComplete pays
    /// 10 and goes back to LOCKED.
    /// </summary>
    [Theory]
    [InlineData(false, false, 1, false, AchievementStatusEnum.STARTED, 0, 0)]
    [InlineData(false, false, 2, true, AchievementStatusEnum.STARTED, 1, 10)]
    [InlineData(false, true, 1, true, AchievementStatusEnum.STARTED, 0, 10)]
    [InlineData(true, true, 1, true, AchievementStatusEnum.LOCKED, 0, 10)]
    public void AClaimPaysACompletedLevelOnceAndMovesItOn(bool daily, bool resetOnComplete, int levels, bool won,
        AchievementStatusEnum afterClaim, int levelAfterClaim, int goldPaid)
    {
        using var game = Game.Start(g =>
        {
            Add(g, "test.claim", daily, resetOnComplete, levels);
            // One daily a day lets the lone daily be drawn, and so started, at load, which the
            // default leaves locked.
            g.Boot.AchievementSystem.maxDailies = 1;
        });
        if (won) WinABattle(game);
        // Gold is read after the win, so the difference counts only what the claims paid.
        int gold = game.Qty(game.Scene.Gold);

        game.Store.AchievementCollection.ClaimReward("test.claim");
        // The repeated claim checks that a completed level is paid once.
        game.Store.AchievementCollection.ClaimReward("test.claim");

        Assert.Equal(afterClaim, Client(game, "test.claim").StatusProperty.Value);
        Assert.Equal(afterClaim, Server(game, "test.claim").Status);
        Assert.Equal(levelAfterClaim, Server(game, "test.claim").Level);
        Assert.Equal(gold + goldPaid, game.Qty(game.Scene.Gold));
        // The same total must show in the server inventory and in the client's item collection.
        Assert.Equal(gold + goldPaid, game.Scene.ItemCollection.FindItem(game.Scene.Gold.ItemId).ItemQty.Value);
    }

    [Fact]
    public void TheLoadDrawsTheDailiesWhichStartUntilTomorrowAndStayDrawn()
    {
        // Four dailies, more than are drawn a day, so the load must pick a subset.
        var ids = new[] { "test.daily1", "test.daily2", "test.daily3", "test.daily4" };
        using var game = Game.Start(g => { foreach (var id in ids) Add(g, id, true); });
        // This is read straight after start, before any request, so it shows the draw made by the
        // load itself.
        var drawn = ids.Where(id => Client(game, id).StatusProperty.Value == AchievementStatusEnum.STARTED).ToList();

        game.Store.AchievementCollection.RequestDailies().Subscribe();

        Assert.Equal(game.Boot.AchievementSystem.maxDailies, drawn.Count);
        // A later RequestDailies must not redraw: the same ids, in the same order, are still the
        // started ones.
        Assert.Equal(drawn, ids.Where(id => Client(game, id).StatusProperty.Value == AchievementStatusEnum.STARTED));
        // The expiry is the start of the next UTC day, as a file time.
        long tomorrow = DateTime.UtcNow.Date.AddDays(1).ToFileTimeUtc();
        Assert.All(drawn, id => Assert.Equal(tomorrow, Server(game, id).ExpiryTime));
        Assert.All(drawn, id => Assert.Equal(tomorrow, Client(game, id).ExpiryTime));
    }

    [Fact]
    public void AStartedDailyWhoseDayIsOverExpiresOnItsNextUpdate()
    {
        using var game = Game.Start(g =>
        {
            Add(g, "test.daily", true);
            g.Boot.AchievementSystem.maxDailies = 1;
        });
        var data = Server(game, "test.daily");
        data.StartTime = DateTime.UtcNow.AddDays(-1).ToFileTimeUtc();
        // These values backdate the start by a day and put the expiry at today's UTC midnight,
        // which has already passed.
        data.ExpiryTime = DateTime.UtcNow.Date.ToFileTimeUtc();

        game.Store.AchievementCollection.UpdateAchievementProgress(Client(game, "test.daily"));

        Assert.Equal(AchievementStatusEnum.EXPIRED, Server(game, "test.daily").Status);
        Assert.Equal(AchievementStatusEnum.EXPIRED, Client(game, "test.daily").StatusProperty.Value);
    }

    [Fact]
    public void ADailyWhoseDayIsOverIsLockedWhenTheResetIsToldAndAnotherIsDrawn()
    {
        using var game = Game.Start(g =>
        {
            Add(g, "test.daily1", true);
            Add(g, "test.daily2", true);
            g.Boot.AchievementSystem.maxDailies = 1;
        });
        var ids = new[] { "test.daily1", "test.daily2" };
        // With two dailies and one drawn a day, exactly one is started after load, and Single
        // finds it.
        var yesterdays = ids.Single(id => Server(game, id).Status == AchievementStatusEnum.STARTED);
        var data = Server(game, yesterdays);
        data.Status = AchievementStatusEnum.REWARDED;
        data.StartTime = DateTime.UtcNow.AddDays(-1).ToFileTimeUtc();
        // These changes make the drawn daily look like yesterday's claimed daily.
        data.ExpiryTime = DateTime.UtcNow.Date.ToFileTimeUtc();

        // The notification is dispatched to the notification state, which is what a server day
        // reset sends.
        Dispatcher.Dispatch(game.Store.notificationSimulationState, new NotificationResetDailies());

        // Only one other daily exists, so the new draw must start that one.
        var todays = ids.Single(id => id != yesterdays);
        Assert.Equal(AchievementStatusEnum.LOCKED, Server(game, yesterdays).Status);
        Assert.Equal(AchievementStatusEnum.STARTED, Server(game, todays).Status);
        Assert.Equal(AchievementStatusEnum.STARTED, Client(game, todays).StatusProperty.Value);
    }
}
