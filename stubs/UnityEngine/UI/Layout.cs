// Stand-in for Unity's UnityEngine.UI layout components (engine not available here): plain components, no layout maths.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : MonoBehaviour
    {
    }

    public class ContentSizeFitter : MonoBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform pLayoutRoot)
        {
        }
    }
}
