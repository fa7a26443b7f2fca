/*
 * Forwards a reflect request as a UINotify OnReflect notification.
 */
using UnityEngine;

public class GameFightView : MonoBehaviour
{
    public void OnReflect()
    {
        UINotify.Get().SendNotification(UIEvent.OnReflect);
    }
}
