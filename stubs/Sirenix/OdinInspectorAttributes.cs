// Stand-in for Sirenix.OdinInspector's inspector attributes: plain markers that only Odin's editor reads.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public abstract class OdinInspectorAttribute : Attribute { }

    public sealed class ShowInInspectorAttribute : OdinInspectorAttribute { }
    public sealed class ReadOnlyAttribute : OdinInspectorAttribute { }
    public sealed class RequiredAttribute : OdinInspectorAttribute { }
    public sealed class AssetsOnlyAttribute : OdinInspectorAttribute { }
    public sealed class HideReferenceObjectPickerAttribute : OdinInspectorAttribute { }
    public sealed class ShowOdinSerializedPropertiesInInspectorAttribute : OdinInspectorAttribute { }

    public sealed class ButtonAttribute : OdinInspectorAttribute { }

    public sealed class ValueDropdownAttribute : OdinInspectorAttribute
    {
        /// <summary>
        /// Arguments given to these attribute constructors are dropped here, while Odin's
        /// attributes keep them for its inspector drawers to read.
        /// </summary>
        public ValueDropdownAttribute(string valuesGetter) { }
    }

    public sealed class OnValueChangedAttribute : OdinInspectorAttribute
    {
        public OnValueChangedAttribute(string action, bool includeChildren = false) { }
    }

    public sealed class HideIfAttribute : OdinInspectorAttribute
    {
        public HideIfAttribute(string condition) { }
    }

    public sealed class InfoBoxAttribute : OdinInspectorAttribute
    {
        public InfoBoxAttribute(string message) { }
    }

    public sealed class MinValueAttribute : OdinInspectorAttribute
    {
        public MinValueAttribute(double minValue) { }
    }

    public sealed class WrapAttribute : OdinInspectorAttribute
    {
        public WrapAttribute(double min, double max) { }
    }

    public sealed class MinMaxSliderAttribute : OdinInspectorAttribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { }
    }

    public sealed class TableMatrixAttribute : OdinInspectorAttribute
    {
        public string HorizontalTitle { get; set; }
        public string DrawElementMethod { get; set; }
        public bool SquareCells { get; set; }
    }
}
