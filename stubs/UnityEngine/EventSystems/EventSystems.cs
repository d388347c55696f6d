// Stand-in for UnityEngine.EventSystems: the pointer data and the handlers the scripts implement; the host calls them.
namespace UnityEngine.EventSystems
{
    // The scene's event system: the host delivers taps and drags itself, so it does nothing here.
    public class EventSystem : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public Vector2 position;
        // Null for an overlay canvas.
        public Camera enterEventCamera;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
