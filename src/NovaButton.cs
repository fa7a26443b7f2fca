/*
 * Button that adds pointer-down, held and pointer-up callbacks. isPressed stays set between down
 * and up, and Update fires onPointPressed every frame while it is set.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 带按下、按住（每帧）、抬起回调的按钮
/// </summary>
public class NovaButton : Button, IPointerDownHandler, IPointerUpHandler
{
    public System.Action onPointDown;
    public System.Action onPointPressed;
    public System.Action onPointUp;

    private bool isPressed;

    public override void OnPointerDown(PointerEventData eventData)
    {
        // The base handler runs first so normal Button press visuals still apply.
        base.OnPointerDown(eventData);
        isPressed = true;
        if (onPointDown != null)
        {
            onPointDown();
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        isPressed = false;
        if (onPointUp != null)
        {
            onPointUp();
        }
    }

    private void Update()
    {
        if (isPressed && onPointPressed != null)
        {
            onPointPressed();
        }
    }
}
