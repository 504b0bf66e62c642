/*
 * Wraps an ability asset as a per-instance object keyed by a guid. It exposes the asset's level,
 * cost and mana asset. Activation, casting and enable changes are passed to listeners through
 * events. Activate, Cast and SetEnabled only invoke those events, so the listeners do the actual
 * work.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AbilityVisual
{
    private AbilityScriptableObject abilityScript;

    /// <summary>
    /// Holds a copy of the asset's effect list, made in the constructor. It stays as an empty list
    /// when the asset's list is null.
    /// </summary>
    private List<BaseEffectScriptable> effectScriptable = new List<BaseEffectScriptable>();

    private Vector2Int? targetPosition;

    private bool isCasting;

    #region Mana
    private int Level => abilityScript.Level;

    public int Cost => abilityScript.Cost;
    #endregion

    public AbilityScriptableObject AbilityScript => abilityScript;

    public ManaScriptableObject ManaScript => abilityScript.Mana;

    public ManaVisual ManaVisual { get; }

    public string Guid { get; }
    private bool isEnabled;

    public bool IsEnabled => isEnabled;

    /// <summary>
    /// Listeners receive the modifiers given to Cast exactly as passed.
    /// </summary>
    public UnityEventEffectModifiers OnCast { get; } = new UnityEventEffectModifiers();
    public UnityEvent OnActivate { get; } = new UnityEvent();
    public UnityEventBool OnEnabledChanged { get; } = new UnityEventBool();

    public static AbilityVisual CreateAbilityVisual(string id, AbilityScriptableObject abilityScript,
        ManaVisual manaVisual = null)
    {
        return new AbilityVisual(id, abilityScript, manaVisual);
    }

    public AbilityVisual(string guid, AbilityScriptableObject abilityScript, ManaVisual manaVisual = null)
    {
        Guid = guid;
        this.abilityScript = abilityScript;
        ManaVisual = manaVisual;
        if (abilityScript.EffectScriptable != null)
        {
            effectScriptable = new List<BaseEffectScriptable>(abilityScript.EffectScriptable);
        }

        // Every new instance starts enabled, so the first SetEnabled(true) raises no event.
        isEnabled = true;
    }

    public void Activate()
    {
        OnActivate.Invoke();
    }

    public void Cast(EffectModifiers effectModifiers)
    {
        OnCast.Invoke(effectModifiers);
    }

    public void CancelCast()
    {
    }

    /// <summary>
    /// Listeners are notified only on a real change. For example, calling SetEnabled(false) twice
    /// from enabled raises OnEnabledChanged once, with false.
    /// </summary>
    public void SetEnabled(bool isEnabled)
    {
        if (this.isEnabled != isEnabled)
        {
            this.isEnabled = isEnabled;

            OnEnabledChanged.Invoke(isEnabled);
        }
    }
}
