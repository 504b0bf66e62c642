/*
 * Keeps reusable, inactive Transform instances in one stack per prefab name, built from the
 * serialized PoolItem list, so objects are taken and returned instead of being created and
 * destroyed. InstantiatePool fills the stacks and reports splash loading progress. The static
 * Spawn and SpawnInPool overloads pop an instance, or create one from the lookup item when the
 * stack is empty, and Despawn pushes it back. Stacks are keyed by prefab name, but a returned
 * object is found by its own GameObject name, so the two must match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIVENOR.MPP.Managers;
using UniRx;
using UnityEngine;

public class PoolManager : Singleton<PoolManager>
{
	/// <summary>
	/// BroadcastMessage names sent to an instance and its children on spawn and despawn;
	/// DontRequireReceiver lets objects without these methods pass silently.
	/// </summary>
	private const string SPAWNED_MESSAGE_NAME = "OnSpawned";
	private const string DESPAWNED_MESSAGE_NAME = "OnDespawned";
	private const string NOT_EXIST_MSG = "{0} does not exist in pool manager";

	public int defaultPoolCount = 10;

	/// <summary>
	/// A name missing here makes spawn and despawn log a warning and do nothing.
	/// </summary>
	private readonly Dictionary<string, Stack<Transform>> pool = new Dictionary<string, Stack<Transform>>();
	/// <summary>
	/// Supplies the item used to create extra instances when a stack is empty, and the prefab whose
	/// transform is copied back onto returned objects.
	/// </summary>
	private readonly Dictionary<string, PoolItem> poolLookupTable = new Dictionary<string, PoolItem>();
	[SerializeField]
	private List<PoolItem> poolableObjects = new List<PoolItem>();

	/// <summary>
	/// Counts only items with a prefab, because the increment comes after the null check.
	/// </summary>
	private int loadCount = 0;

	public List<PoolItem> PoolableObjects
	{
		set { poolableObjects = value; }
		get { return poolableObjects; }
	}

	/// <summary>
	/// The returned Unit completes at once and is not tied to the WhenAll subscription.
	/// </summary>
	public IObservable<Unit> InstantiatePool()
    {
		Observable.WhenAll(poolableObjects.Select(CreatePoolObject)).Subscribe();
		return Observable.ReturnUnit();
	}

	IObservable<Unit> CreatePoolObject(PoolItem item)
    {
		// With 4 items, the first call reports 1/4 = 0.25; an item with a null prefab leaves
		// loadCount unchanged, so the next item reports the same fraction.
		Splash.Instance.UpdateLoading((float)(this.loadCount + 1) / (float)this.poolableObjects.Count);
		if (item.prefab == null)
			return Observable.ReturnUnit();
		// A second item with the same prefab name adds its instances to the existing stack.
		if (!pool.TryGetValue(item.prefab.name, out Stack<Transform> poolStack))
		{
			poolStack = new Stack<Transform>();
			pool.Add(item.prefab.name, poolStack);
		}

		for (var i = 0; i < item.poolCount; i++)
		{
			var instantiatedObject = item.Spawn(transform);
			if (instantiatedObject)
			{
				// Deactivated so pooled instances stay hidden until they are taken.
				instantiatedObject.gameObject.SetActive(false);
				poolStack.Push(instantiatedObject);
			}
		}
		// A second item with the same prefab name replaces the first as the lookup entry.
		poolLookupTable[item.prefab.name] = item;
		this.loadCount++;
        return Observable.ReturnUnit();
    }

	/// <summary>
	/// Returns null, with an error logged, when the manager or the named object is missing; the
	/// instance keeps its current parent.
	/// </summary>
	public static Transform SpawnInPool(Transform transToSpawn, Vector3 position, Quaternion rotation)
	{
		if (!Singleton<PoolManager>.Instance) return null;

		var instance = Singleton<PoolManager>.Instance.GetPoolObject(transToSpawn.name);
		if (instance == null)
		{
			Debug.LogError("Unable to find: " + transToSpawn.name + " in pool manager.", Singleton<PoolManager>.Instance);
			return null;
		}

		instance.SetPositionAndRotation(position, rotation);
		return instance;
	}

    public static Transform SpawnInPool(string transToSpawn, Vector3 position, Quaternion rotation)
    {
        if (!Singleton<PoolManager>.Instance) return null;

        var instance = Singleton<PoolManager>.Instance.GetPoolObject(transToSpawn);
        if (instance == null)
        {
            Debug.LogError("Unable to find: " + transToSpawn + " in pool manager.", Singleton<PoolManager>.Instance);
            return null;
        }

        instance.SetPositionAndRotation(position, rotation);
        return instance;
    }

    /// <summary>
    /// Without a pose, the instance keeps the transform it had when it was returned.
    /// </summary>
    public static Transform SpawnInPool(Transform transToSpawn)
	{
		if (!Singleton<PoolManager>.Instance) return null;

		var instance = Singleton<PoolManager>.Instance.GetPoolObject(transToSpawn.name);
		if (instance == null)
		{
			Debug.LogError("Unable to find: " + transToSpawn.name + " in pool manager.", Singleton<PoolManager>.Instance);
			return null;
		}
		return instance;
	}

	/// <summary>
	/// The parent is set with worldPositionStays false; SetPositionAndRotation then overrides the
	/// world pose.
	/// </summary>
	public static Transform Spawn(Transform transToSpawn, Vector3 position, Quaternion rotation, Transform parentTransform)
	{
		if (!Singleton<PoolManager>.Instance) return null;

		var instance = Singleton<PoolManager>.Instance.GetPoolObject(transToSpawn.name, parentTransform);
		if (instance == null)
		{
			Debug.LogError("Unable to find: " + transToSpawn.name + " in pool manager.", Singleton<PoolManager>.Instance);
			return null;
		}
		instance.SetPositionAndRotation(position, rotation);
		return instance;
	}

	public static Transform Spawn(Transform transToSpawn, Transform parentTransform)
	{
		if (!Singleton<PoolManager>.Instance) return null;

		var instance = Singleton<PoolManager>.Instance.GetPoolObject(transToSpawn.name, parentTransform);
		if (instance == null)
		{
			Debug.LogError("Unable to find: " + transToSpawn.name + " in pool manager.", Singleton<PoolManager>.Instance);
			return null;
		}
		return instance;
	}

	/// <summary>
	/// Does nothing when no manager instance exists.
	/// </summary>
	public static void Despawn(Transform transToDespawn)
	{
		// ReSharper disable once PossibleNullReferenceException
		Singleton<PoolManager>.Instance?.ReturnPoolObject(transToDespawn);
	}

	/// <summary>
	/// Get a pool object from the pool stack.
	/// </summary>
	/// <param name="poolObjectName">Name of the pool object that will be attempted to use.</param>
	private Transform GetPoolObject(string poolObjectName, Transform newParent = null)
	{
		// An unknown name gives a warning and null.
		if (pool.TryGetValue(poolObjectName, out var poolStack))
		{
			if (poolStack.Count > 0)
			{
				var pooledObject = poolStack.Pop();
				if (newParent)
					pooledObject.SetParent(newParent, false);
				if (!pooledObject.gameObject.activeInHierarchy)
					pooledObject.gameObject.SetActive(true);
				pooledObject.gameObject.BroadcastMessage(SPAWNED_MESSAGE_NAME, SendMessageOptions.DontRequireReceiver);
				return pooledObject;
			}
			// An empty stack grows the pool on demand; the new instance joins the stack only once
			// it is despawned.
			if (poolLookupTable.TryGetValue(poolObjectName, out var poolItem))
			{
				// Falls back to the manager's own transform as parent.
				var spawned = poolItem.Spawn(newParent == null ? transform : newParent);
				spawned.gameObject.SetActive(true);
				spawned.gameObject.BroadcastMessage(SPAWNED_MESSAGE_NAME, SendMessageOptions.DontRequireReceiver);
				return spawned;
			}
		}
		else
		{
			Debug.LogWarning(string.Format(NOT_EXIST_MSG, poolObjectName));
		}
		return null;
	}

	/// <summary>
	/// Returns the pool object back into the pool for future use.
	/// </summary>
	/// <param name="poolTransform">The pool object transform to push back into pool stack.</param>
	private void ReturnPoolObject(Transform poolTransform)
	{
		// Objects whose name has no stack only produce a warning and are left as they are.
		if (pool.TryGetValue(poolTransform.gameObject.name, out var poolStack))
		{
			// Reparented under the manager before deactivation.
			poolTransform.SetParent(transform, false);

			//Return Back to Parent
			if (poolTransform.gameObject.activeInHierarchy)
				poolTransform.gameObject.SetActive(false);
			if (poolLookupTable.TryGetValue(poolTransform.gameObject.name, out var poolItem))
			{
				//Reset value
				poolTransform.position = poolItem.prefab.transform.position;
				poolTransform.rotation = poolItem.prefab.transform.rotation;
				poolTransform.localScale = poolItem.prefab.transform.localScale;
			}
			poolTransform.gameObject.BroadcastMessage(DESPAWNED_MESSAGE_NAME, SendMessageOptions.DontRequireReceiver);
			poolStack.Push(poolTransform);
		}
		else
		{
			Debug.LogWarning(string.Format(NOT_EXIST_MSG, poolTransform.gameObject.name));
		}
	}

	public void CleanupList()
	{
		// Runs only outside play mode, so the list is never edited while pools are built from it.
		if (Application.isPlaying) return;
		// Iterates backwards so that RemoveAt does not shift indices that have not been visited
		// yet.
		for (var i = poolableObjects.Count - 1; i >= 0; i--)
		{
			if (!poolableObjects[i].prefab)
				poolableObjects.RemoveAt(i);
		}
	}
}
