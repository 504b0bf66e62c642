// Stand-in for UnityEngine.UI.MaskableGraphic, the base of Image, Text and TextMeshProUGUI.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
