/*
 * Holds an integer resource value with an icon and raises OnValueChanged with the new value on
 * each set, even when the value is unchanged.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Reward/ResourceObject")]
public class ResourceObject : ScriptableObject
{
    [SerializeField] int value;
    
    [SerializeField] private UnityEventInt onValueChanged = new UnityEventInt();
    [SerializeField] Sprite icon;

    public Sprite Icon => icon;
    public UnityEventInt OnValueChanged => onValueChanged;

    public int Value
    {
        get => value;
        set
        {
            this.value = value;
            onValueChanged.Invoke(Value);
        }
    }

    /// <summary>
    /// Unity calls this after inspector edits, so listeners also receive values changed there.
    /// </summary>
    private void OnValidate()
    {
        onValueChanged.Invoke(value);
    }
}
