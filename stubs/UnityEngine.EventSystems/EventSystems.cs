// Stand-in for UnityEngine.EventSystems (Unity 5 UI): the pointer event data and the drag handler
// interfaces the game implements. No event system runs: the host's drag command calls the handlers.
namespace UnityEngine.EventSystems
{
    /// <summary>What a pointer event carries.</summary>
    public class PointerEventData { }

    /// <summary>Told when a drag begins on the object.</summary>
    public interface IBeginDragHandler
    {
        /// <summary>A drag begins.</summary>
        void OnBeginDrag(PointerEventData eventData);
    }

    /// <summary>Told when a drag on the object ends.</summary>
    public interface IEndDragHandler
    {
        /// <summary>The drag ends.</summary>
        void OnEndDrag(PointerEventData eventData);
    }
}
