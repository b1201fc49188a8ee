using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Calls Func whenever the object is dragged.
/// </summary>
public class Drag : MonoBehaviour, IDragHandler
{
    public Action Func;

    public void OnDrag(PointerEventData eventData)
    {
        Func?.Invoke();
    }
}

/// <summary>
/// A server-opened window that ButtonGame can hide and show again. ExitAnim: the window closes
/// itself with an animation, so CloseNowWindow leaves it active.
/// </summary>
public class GameWindow : MonoBehaviour
{
    public bool ExitAnim;
}
