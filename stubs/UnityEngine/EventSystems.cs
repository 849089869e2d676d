// Stand-in for Unity's UnityEngine.EventSystems (engine not available here): pointer data and the drag handler interfaces.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem pEventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData pEventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData pEventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData pEventData);
    }
}
