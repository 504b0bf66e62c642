/*
 * Pooled floating battle text. ShowDamage and Show activate the object and fire the show event,
 * with ShowDamage also writing the damage, and OnComplete hands the object to PoolManager.Despawn.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class BattleTextUI : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private TextMeshProUGUI value;

    [SerializeField]
    private UnityEvent onShowBattleText;

    public void ShowDamage(int damage)
    {
        gameObject.SetActive(true);

        // The sign is dropped for display, so -12 and 12 both read "12".
        var absoluteDamage = damage < 0 ? -damage : damage;
        value.text = absoluteDamage.ToString();

        onShowBattleText.Invoke();
    }

    public void Show()
    {
        gameObject.SetActive(true);

        onShowBattleText.Invoke();
    }

    public void OnComplete()
    {
        PoolManager.Despawn(gameObject.transform);
    }
}
