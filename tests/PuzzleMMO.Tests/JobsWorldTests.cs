using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsWorldTests
{
    /// <summary>A game started with the world and the battle scenes built, as Unity loads them; waits until the player is in the zone.</summary>
    private static Game StartInTheWorld(out WorldScene world, Action<Game> scene = null)
    {
        WorldScene built = null;
        var game = Game.Start(g =>
        {
            built = WorldScene.Build(g.Scene);
            _ = g.Battle;
            scene?.Invoke(g);
        });
        world = built;
        game.Until(() => built.IsInWorld, "the world did not load");
        return game;
    }

    /// <summary>Taps the den's wolf; the player walks up and engages it; one matching drag wins; the results lead back to the world.</summary>
    private static void EngageAndWin(Game game, WorldScene world)
    {
        var wolf = world.SpawnPoint.SpawnPointEnemies.Single();
        world.Tap(game.Store.characters.Get(wolf.PlayerId).transform.position);
        game.Until(() => Singleton<GameStateManager>.Instance.CurrentScene == GameStateManager.eScene.Battle, "the tap did not engage the wolf");
        game.Idle();
        Assert.Same(wolf, game.Scene.Enemy.Reference.Value);
        var (from, to) = game.HintedSwap();
        game.Battle.Drag(from, to);
        game.Until(() => world.IsInWorld && game.Actions.OfType<BlockEndGame>().Any(), "the won battle did not return to the world", 1200);
    }

    /// <summary>The zone loads with its den's wolf; a tap walks the player; a tap on the wolf engages it; once it is
    /// beaten, the teleporter's icon moves the player to the next zone.</summary>
    [Fact]
    public void TheWorldSpawnsWalksEngagesAndTeleports()
    {
        using var game = StartInTheWorld(out var world);
        Assert.Equal("Meadow", world.Zone);
        Assert.NotNull(game.Store.characters.Get(world.SpawnPoint.SpawnPointEnemies.Single().PlayerId));

        var spot = world.PlayerCharacter.transform.position + new Vector3(3f, 0f, 2f);
        world.Tap(spot);
        game.Until(() => Vector3.Distance(world.PlayerCharacter.transform.position, spot) < 1.1f, "the tap did not walk the player there");

        EngageAndWin(game, world);
        Teleport(game, world, "Forest");
        Assert.Null(world.SpawnPoint);
        Teleport(game, world, "Meadow");
        var herbs = (SpawnedCollectibles)Fields.Get(Singleton<CollectibleSpawnManager>.Instance, "spawnedCollectibles");
        game.Until(() => herbs.Count() == 5, "the herbs left in Meadow did not come back");
    }

    /// <summary>Back in the world the teleporter's icon shows; a click on it moves zones.</summary>
    private static void Teleport(Game game, WorldScene world, string zone)
    {
        world.TeleportIcons.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
        game.Until(() => world.Zone == zone && world.IsInWorld, "the teleporter did not take the player to " + zone);
    }

    /// <summary>A won battle shows the results and returns to the world: the den counts the defeat, the equipped
    /// pet gets the wolf's xp.</summary>
    [Fact]
    public void WinningAnEngagedBattleShowsTheResultsAndAwardsPetXp()
    {
        using var game = StartInTheWorld(out var world);
        EngageAndWin(game, world);

        Assert.True(((UIPopup)Fields.Get(game.Battle.Results, "popup")).gameObject.activeSelf);
        Assert.Equal(1, world.SpawnPoint.DefeatCount.Value);
        Assert.Equal(10, game.Scene.PetCollection.Pets.Single().ProgressionPoints);
    }

    /// <summary>The defeat leaves a chest; a tap on it with a key walks there and opens it, and its claim pays the loot.</summary>
    [Fact]
    public void TheDefeatLeavesAChestThatAKeyOpensAndItsClaimPays()
    {
        using var game = StartInTheWorld(out var world, g => ((List<NetworkMessages.ItemInventoryEntry>)
            Fields.Get(g.Scene.Database, "startingInventory")).Add(new NetworkMessages.ItemInventoryEntry("item.key", 2)));
        EngageAndWin(game, world);
        var chest = UnityEngine.Object.FindObjectsOfType<ChestSpawn>().Single();
        var gold = game.Held(game.Scene.Gold);

        world.Tap(chest.transform.position);
        game.Until(() => world.ClaimButton.gameObject.activeInHierarchy, "the chest's loot was not shown");
        world.ClaimButton.onClick.Invoke();
        Host.Frames(2);

        Assert.Equal(gold + 5, game.Held(game.Scene.Gold));
        Assert.Equal(1, game.Held(game.Scene.Key));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChestSpawn>());
    }

    /// <summary>The zone's herbs spawn in their area; a tap on one walks there and collects it.</summary>
    [Fact]
    public void TheZonesCollectiblesSpawnAndATapCollectsOne()
    {
        using var game = StartInTheWorld(out var world);
        var spawned = (SpawnedCollectibles)Fields.Get(Singleton<CollectibleSpawnManager>.Instance, "spawnedCollectibles");
        game.Until(() => spawned.Count() == 5, "the zone's herbs did not spawn");
        var herbs = game.Held(game.Scene.Herb);

        world.Tap(spawned.First().Position);
        game.Until(() => spawned.Count() == 4, "the tapped herb was not collected");

        Assert.Equal(herbs + 1, game.Held(game.Scene.Herb));
    }

    /// <summary>Builds the taming screen, shown when a capture battle starts; wins against the den's wolf and taps the
    /// pet it leaves, which opens the screen.</summary>
    private static PetTamingUi OpenTheTamingOfTheWolfsPet(Game game, WorldScene world, int requiredFoodCount)
    {
        var taming = game.Inactive<PetTamingUi>("tamingItem", game.Scene.Herb, "requiredFoodCount", requiredFoodCount, "enemyReference", game.Scene.Enemy, "playerReference", game.Scene.Player,
            "starsToBannerTexts", Enumerable.Repeat("", 6).ToList(), "starsToGlowsOpacity", Enumerable.Repeat(100, 6).ToList(),
            "starsToSmallBannerColors", Enumerable.Repeat(new Color32(), 6).ToList(), "starsToBigBannerColors", Enumerable.Repeat(new Color32(), 6).ToList(),
            "animationCurve", new AnimationCurve(), "starsDirectors", new UnityEngine.Playables.PlayableDirector[0]);
        game.Scene.Event<GameEventInt>("BattleStart").Event.AddListener(type => taming.gameObject.SetActive(type == (int)BattleType.PetCapture));
        EngageAndWin(game, world);

        world.Tap(game.Store.characters.Get(world.SpawnPoint.SpawnPointEnemies.Single().PlayerId).transform.position);
        game.Until(() => taming.isActiveAndEnabled, "the tap on the pet did not start its taming");
        return taming;
    }

    /// <summary>The wolf's pet, left in the den by the win, is tamed with a herb; it is equipped and follows,
    /// levels up for gold, evolves with a rolled trait for essence, and is released for essence.</summary>
    [Fact]
    public void APetIsTamedEquippedLevelledEvolvedAndReleased()
    {
        using var game = StartInTheWorld(out var world, g =>
        {
            Fields.Set(g.Scene.Sprout.LevelProgression, "baseValue", 0);
            g.Scene.WolfDen.With("shouldSpawnPet", true, "spawnedPetLevel", 1, "IsAlwaysPetCaptureSuccess", true);
            ((List<NetworkMessages.ItemInventoryEntry>)Fields.Get(g.Scene.Database, "startingInventory"))[1].Qty = 5;
        });
        var taming = OpenTheTamingOfTheWolfsPet(game, world, 1);
        var pets = game.Scene.PetCollection;

        taming.OnFeedButtonClicked();
        game.Until(() => pets.Pets.Count == 2, "the feed did not tame the pet");
        var tamed = pets.Pets.Single(p => p.PlayerObject == game.Scene.Sprout && !pets.IsEquipped(p));

        pets.OnEquip(tamed);
        Assert.True(pets.IsEquipped(tamed) && pets.IsFollowing(tamed));
        pets.OnLevelUp(tamed, () => { });
        pets.OnRollTrait(tamed);
        Host.Frames(2);
        Assert.Equal((2, "trait.sturdy"), (tamed.Level, tamed.Traits.Single().TraitObject.Id));
        var essence = game.Held(game.Scene.Essence);
        pets.OnRelease(tamed);
        Host.Frames(2);
        Assert.Single(pets.Pets);
        Assert.Equal(essence + 7, game.Held(game.Scene.Essence));
    }

    /// <summary>A feed spends the taming food count the screen asks for, not one.</summary>
    [Fact]
    public void AFeedSpendsTheRequiredFoodCount()
    {
        using var game = StartInTheWorld(out var world, g =>
        {
            g.Scene.WolfDen.With("shouldSpawnPet", true, "spawnedPetLevel", 1, "IsAlwaysPetCaptureSuccess", true);
            ((List<NetworkMessages.ItemInventoryEntry>)Fields.Get(g.Scene.Database, "startingInventory"))[1].Qty = 5;
        });
        var taming = OpenTheTamingOfTheWolfsPet(game, world, 2);
        var herbs = game.Held(game.Scene.Herb);
        taming.OnFeedButtonClicked();
        Host.Frames(2);

        Assert.Equal(herbs - 2, game.Held(game.Scene.Herb));
    }

    /// <summary>The back key pressed while a teleport is leaving the zone (its characters despawned, as LoadZone
    /// does before the zone's scene unloads, which takes frames in Unity) still saves and quits.</summary>
    [Fact]
    public void QuittingWhileTheZoneUnloadsStillSaves()
    {
        using var game = StartInTheWorld(out var world);
        game.Scene.ItemCollection.FindItem(game.Scene.Gold.ItemId).ItemQty.Value = 77;

        Singleton<SpawnManager>.Instance.DespawnCharacters(world.Zone);
        Host.PressKey(KeyCode.Escape);
        game.Until(() => !Application.isPlaying, "the back key's quit did not finish");

        game.Restart(g => WorldScene.Build(g.Scene));
        Assert.Equal(77, game.Held(game.Scene.Gold));
    }

    /// <summary>A den that spawns its chest with the wave gives the respawned wave's chest the repeat reward.</summary>
    [Fact]
    public void ARespawnedWavesChestHoldsTheRepeatReward()
    {
        RewardObject again = null;
        using var game = StartInTheWorld(out var world, g =>
        {
            again = g.Scene.Asset<RewardObject>("WolfLootAgain", "id", "reward.wolf-again", "rewardData",
                new[] { Fields.New<RewardData>("itemObject", g.Scene.Xp, "qty", 10) });
            g.Scene.WolfDen.With("spawnChest", true, "rewardObject", again, "respawnTimerMins", 0);
        });
        var chests = (Dictionary<string, Chest>)Fields.Get(game.Scene.SaveSystem.ChestCollection, "enemyChests");
        Assert.Equal("reward.wolf", chests.Values.Single().RewardId);

        EngageAndWin(game, world);
        game.Until(() => chests.Count == 1, "the wave did not respawn with its chest");

        Assert.Equal(again.Id, chests.Values.Single().RewardId);
    }

    /// <summary>A tap 1.5 units from the player, closer than the agent's 2-unit retarget threshold, still walks there.</summary>
    [Fact]
    public void AShortTapWalksThePlayerThere()
    {
        using var game = StartInTheWorld(out var world);
        var spot = world.PlayerCharacter.transform.position + new Vector3(1.5f, 0f, 0f);
        world.Tap(spot);
        game.Until(() => Vector3.Distance(world.PlayerCharacter.transform.position, spot) < 1.1f, "the short tap did not walk the player there");
    }
}
