/*
 * Wraps an AbilityVisual with a turn counter; the enabled state and its event come from the
 * wrapped ability. Setting CurrentTurn raises OnTurnChanged on each change, and for enrage
 * abilities it also raises OnEnrage whenever the count is at or below zero. ActivateAbility only
 * raises OnActivateAbility.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerAbilityVisual
{
    public string Id { get; }
    public int Level { get; }
    public bool IsPassive { get; }
    
    public AbilityScriptableObject AbilityScript => this.ability.AbilityScript;
    public int NoOfTurnsAbility { get; }
    
    public AbilityVisual Ability => this.ability;
    
    private int currentTurn;
    
    private readonly AbilityVisual ability;
    private readonly bool isEnrageAbility;
    
    public bool IsEnabled => this.ability.IsEnabled;

    public UnityEventBool OnAbilityEnabledChanged => this.ability.OnEnabledChanged;
    public UnityEventInt OnTurnChanged { get; } = new UnityEventInt();
    public UnityEvent OnActivateAbility { get; } = new UnityEvent();
    public UnityEventInt OnEnrage { get; } = new UnityEventInt();
    
    public PlayerAbilityVisual(string id, AbilityVisual ability, int initialTurn, bool isPassive,
        int noOfTurns, int level, bool isEnrageAbility)
    {
        this.Id = id;
        // The initial turn is written to the field, so construction raises no turn or enrage
        // event.
        this.currentTurn = initialTurn;
        this.IsPassive = isPassive;
        this.NoOfTurnsAbility = noOfTurns;
        this.Level = level;
        this.ability = ability;
        this.isEnrageAbility = isEnrageAbility;
    }

    public int CurrentTurn
    {
        get => currentTurn;
        set
        {
            if (currentTurn != value)
            {
                currentTurn = value;
                this.OnTurnChanged.Invoke(currentTurn);
                
                // OnEnrage receives the overshoot: turn 0 gives 0 and turn -2 gives 2; it fires on
                // every change while the count stays at or below zero.
                if (isEnrageAbility && currentTurn <= 0)
                {
                    this.OnEnrage.Invoke(Mathf.Abs(currentTurn));
                }
            }
        }
    }

    public void ActivateAbility()
    {
        this.OnActivateAbility.Invoke();
    }
}
