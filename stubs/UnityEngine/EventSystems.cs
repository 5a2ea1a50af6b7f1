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

    /// <summary>The pointer event a drag handler gets (no handler reads from it).</summary>
    public class PointerEventData { }
}
