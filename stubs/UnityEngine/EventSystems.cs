// Plain stand-in for the Unity engine: only the members that the project calls. The pointer
// event and the two handler interfaces that UI scripts implement; the host sends the events.
namespace UnityEngine.EventSystems {
    public class PointerEventData {
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IPointerDownHandler {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IDragHandler {
        void OnDrag(PointerEventData eventData);
    }
}
