// Stand-in for the Unity engine (UnityEngine.EventSystems): the engine stand-in's drag-handler interfaces and
// PointerEventData. Unity's documented behaviour, only what the game calls. The event system sends these to a
// UI object under a dragging pointer; nothing raycasts the UI here, so the host sends none.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>The pointer's screen position and its movement since the last event.</summary>
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }
}
