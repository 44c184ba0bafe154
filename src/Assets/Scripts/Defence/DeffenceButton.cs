/*
 * Press-and-hold button. Pointer down blocks the player's hits and skills and raises the defence;
 * pointer up lets the player act again and starts the defence's delayed hide.
 * PlayerControl.instance must exist.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DeffenceButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public void OnPointerDown(PointerEventData data)
    {
        PlayerControl.instance.CanHitOrSkillCondition(false);

        if (DeffenceController.instance != null)
        {
            DeffenceController.instance.SetDeffence(true);
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        PlayerControl.instance.CanHitOrSkillCondition(true);

        if (DeffenceController.instance != null)
        {
            DeffenceController.instance.SetDeffence(false);
        }
    }
}
