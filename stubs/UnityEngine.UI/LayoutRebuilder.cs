// Stand-in for UnityEngine.UI.LayoutRebuilder. There are no layout components here, so sizes stay as set.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
