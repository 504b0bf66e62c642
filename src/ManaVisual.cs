/*
 * Tracks the current amount of one mana type, starting from the script's InitialMana, and shows it
 * in the Odin inspector.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ManaVisual
{
    public UnityEventInt OnManaChanged { get; } = new UnityEventInt();
    
    private readonly string id;
    [ShowInInspector] public string Id => id;
    
    private ManaScriptableObject manaScript;
    
    [ShowInInspector] public Color Color => manaScript.Color;
    
    [ShowInInspector] public ManaScriptableObject ManaScript => manaScript;
    
    [ShowInInspector, ReadOnly]
    private int mana;
    
    public int Mana
    {
        get
        {
            return mana;
        }

        set
        {
            if (mana != value)
            {
                // The event fires before the field is written, so a listener reading Mana during
                // the event still sees the old value; an unchanged value raises nothing.
                this.OnManaChanged.Invoke(value);
            }
            mana = value;
        }
    }
    

    public ManaVisual(string id, ManaScriptableObject manaScript)
    {
        this.id = id;
        this.manaScript = manaScript;
        this.mana = manaScript.InitialMana;
    }
}
