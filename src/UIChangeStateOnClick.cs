/*
 * Enters the inherited game state on a UI pointer click or on mouse release over a collider.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIChangeStateOnClick : EnterGameStateAction, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        EnterGameState();
    }

    void OnMouseUp()
    {
        EnterGameState();
    }
}
