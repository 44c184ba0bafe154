// Stand-in for Unity's event system (a part of the engine): the pointer handlers a UI object implements.
namespace UnityEngine.EventSystems;

/// <summary>
/// Carries no data in this stub, unlike Unity, whose PointerEventData holds the position, button
/// and more.
/// </summary>
public class PointerEventData { }

public interface IPointerDownHandler
{
    void OnPointerDown(PointerEventData eventData);
}

public interface IPointerUpHandler
{
    void OnPointerUp(PointerEventData eventData);
}
