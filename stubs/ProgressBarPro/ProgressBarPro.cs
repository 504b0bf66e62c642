// Stand-in for ProgressBarPro's ProgressBarPro component: keeps the bar's value (0..1) as set.
using UnityEngine;

public class ProgressBarPro : MonoBehaviour
{
    [SerializeField] private float m_value;

    public bool AnimateBar { get; set; } = true;

    public void SetValue(float value, float maxValue) => m_value = maxValue == 0f ? 0f : Mathf.Clamp01(value / maxValue);
}
