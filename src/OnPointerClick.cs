using System;
using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// Hands every drag on its object to OnDragAction.
/// </summary>
public class OnPointerClick : MonoBehaviour, IDragHandler
{
    public Action<PointerEventData> OnDragAction;

    public void OnDrag(PointerEventData eventData)
    {
        OnDragAction?.Invoke(eventData);
    }
}
