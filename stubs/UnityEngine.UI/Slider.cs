// Stand-in for UnityEngine.UI.Slider: keeps its value within 0..1.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;

        public virtual float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }
}
