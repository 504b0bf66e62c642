/*
 * Shows an AbilityScriptableObject's icon, name, description and level, keeping the level text
 * current through an OnLevelChanged subscription. Name, level and description texts are optional
 * and skipped when unassigned. Click runs whatever action SetOnClickAction stored, and OnShow asks
 * the GameStateManager singleton to change UI state.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using TMPro;
using UnityEngine.SocialPlatforms;

public class AbilityUI : MonoBehaviour
{
    private readonly CompositeDisposable composite = new CompositeDisposable();
    [JetBrains.Annotations.NotNull] [SerializeField] private Image abilityImage = default;
    [SerializeField] private TextMeshProUGUI abilityNameText;
    [SerializeField] private TextMeshProUGUI abilityLevelText;
    [SerializeField] private TextMeshProUGUI abilityDescText;
    
    //private
    private AbilityScriptableObject ability;
    
    private Action onClick = null;
    private void Awake()
    {
    }

    void OnEnable()
    {
        composite.Clear();

        // OnDisable cleared the subscription, so a re-enabled view redraws the level and
        // subscribes again.
        if (ability != null)
        {
            OnLevelChanged(ability.Level);
            ability.OnLevelChanged.AsObservable().Subscribe(OnLevelChanged).AddTo(composite);
        }
    }

    void OnDisable()
    {
        composite.Clear();
    }

    public void SetAbility(AbilityScriptableObject abilityScriptableObject)
    {
        ability = abilityScriptableObject;
        abilityImage.sprite = ability.Icon;
        if (abilityNameText != null)
        {
            abilityNameText.text = abilityScriptableObject.AbilityName;
        }
        if (abilityDescText != null)
        {
            abilityDescText.text = abilityScriptableObject.AbilityDescription;
        }
        OnLevelChanged(abilityScriptableObject.Level);
        ability.OnLevelChanged.AsObservable().Subscribe(OnLevelChanged).AddTo(composite);
    }

    void OnLevelChanged(int level)
    {
        if (abilityLevelText != null)
        {
            // Level 3 shows "Lv 3".
            abilityLevelText.text = $"Lv {level}";    
        }
    }

    public void SetOnClickAction(Action action)
    {
        onClick = action;
    }

    public void Click()
    {
        // Does nothing if no action was set.
        onClick?.Invoke();
    }

    public void OnShow()
    {
        Singleton<GameStateManager>.Instance.ChangeUIState();
    }
}
