// Stand-in for Unity's UnityEngine.UI.ScrollRect (engine not available here): keeps the normalised scroll position.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }
}
