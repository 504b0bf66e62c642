/*
 * Tracks one mana pool: an Id, its ManaScriptableObject, and a current amount that starts at the
 * script's InitialMana. Setting Mana raises OnManaChanged when the value changes. Inspector edits
 * are forwarded as a ManaActionUpdate dispatch to the game store's mana state.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ManaSimulation {
	private readonly string id;
	private ManaScriptableObject manaScript;
	[ShowInInspector]
	[OnValueChanged("EditorManaChanged", false)]
	private int mana;

	[ShowInInspector]
	public string Id
	{
		get { return id; }
	}

	[ShowInInspector]
	public Color Color
	{
		get { return manaScript.Color; }
	}

	[ShowInInspector]
	public ManaScriptableObject ManaScript
	{
		get { return manaScript; }
	}

	public int Mana
	{
		get { return mana; }
		// The event fires before the field is assigned. Listeners therefore receive the new value
		// as an argument while the Mana getter still returns the old one. Setting an equal value
		// raises nothing.
		set
		{
			if (mana != value)
			{
				OnManaChanged.Invoke(value);
			}

			mana = value;
		}
	}

	public static ManaSimulation CreateManaSimulation(ManaScriptableObject manaScript)
	{
		return new ManaSimulation(Guid.NewGuid().ToString(), manaScript);
	}

	//Events
	public UnityEventInt OnManaChanged { get; } = new UnityEventInt();

	//End Events

	public ManaSimulation(string id, ManaScriptableObject manaScript)
	{
		this.id          = id;
		this.manaScript = manaScript;
		mana             = manaScript.InitialMana;
	}

	private void EditorManaChanged(int manaValue)
	{
		Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.manaSimulationState, new ManaActionUpdate
		{
			Id   = Id,
			Mana = manaValue
		});
	}
}
