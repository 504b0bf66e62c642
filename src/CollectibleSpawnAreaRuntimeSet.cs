/*
 * Runtime set of spawn areas that raises OnChanged whenever its contents change, so listeners can
 * rebuild from Items.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "RuntimeSet/CollectibleSpawnAreaRuntimeSet")]
public class CollectibleSpawnAreaRuntimeSet : RuntimeSet<CollectibleSpawnArea>
{
    public UnityEvent OnChanged = new UnityEvent();

    /// <summary>
    /// OnChanged fires only when the base set reports a real change, so a rejected add stays
    /// silent.
    /// </summary>
    public override bool Add(CollectibleSpawnArea spawnArea)
    {
        if (base.Add(spawnArea))
        {
            OnChanged.Invoke();
            return true;
        }

        return false;
    }

    public override bool Remove(CollectibleSpawnArea spawnArea)
    {
        if (base.Remove(spawnArea))
        {
            OnChanged.Invoke();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Raises OnChanged on every call, even when the set was already empty.
    /// </summary>
    public void Clear()
    {
        items.Clear();
        OnChanged.Invoke();
    }
}
