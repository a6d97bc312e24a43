/*
 * Gives press feedback by shrinking the object to 95% of its Awake-time scale while the pointer is
 * down and restoring it on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonHandler : MonoBehaviour,IPointerDownHandler,IPointerUpHandler
{
    /// <summary>
    /// Captured once, so any scale change made after Awake is overwritten on pointer up.
    /// </summary>
    private Vector3 old_scale;
    void Awake()
    {
        old_scale = transform.localScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = old_scale * 0.95f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = old_scale;
    }
}
