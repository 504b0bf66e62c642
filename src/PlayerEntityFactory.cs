/*
 * Creates and destroys player entities by dispatching a create or destroy action against the game
 * store's player entity state, then returns the first entity the dispatch yields.
 */
using System.Linq;

public static class PlayerEntityFactory
{
    public static PlayerEntity CreatePlayerEntity(PlayerObject playerObject, int level, bool isEnemy, float healthModifier = 1f)
    {
        // First() throws if the dispatch returns no entities.
        return (Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.playerEntityState, new PlayerActionCreate
        {
            PlayerScriptId = playerObject.Guid,
            Level = level,
            IsEnemy = isEnemy,
            HealthModifier = healthModifier
        })).First();
    }

    /// <summary>
    /// Works like the other overload but also sets an explicit entity Id, which the other overload
    /// leaves unset.
    /// </summary>
    public static PlayerEntity CreatePlayerEntity(string id, PlayerObject playerObject, int level, bool isEnemy, float healthModifier = 1f)
    {
        return (Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.playerEntityState, new PlayerActionCreate
        {
            Id = id,
            PlayerScriptId = playerObject.Guid,
            Level = level,
            IsEnemy = isEnemy,
            HealthModifier = healthModifier
        })).First();
    }

    /// <summary>
    /// Dispatches a destroy for the given id and returns the first entity in the result.
    /// </summary>
    public static PlayerEntity DestroyPlayerEntity(string id)
    {
        return (Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.playerEntityState, new PlayerActionDestroy
        {
            Id = id
        })).First();
    }
}
