/*
 * Re-raises the EventSystem pointer callbacks on this object as C# events, so other code can
 * subscribe to presses, releases, drags, enters and exits without implementing the handler
 * interfaces itself. Each handler passes the PointerEventData on unchanged and does nothing when
 * no subscriber is attached.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchDelegator : MonoBehaviour,
                                IPointerDownHandler,   //鼠标按下  
                                IDragHandler,          //鼠标拖动
                                IPointerUpHandler,     //鼠标抬起
                                IPointerEnterHandler,  //鼠标进入区域
                                IPointerExitHandler    //鼠标离开区域  
{
    /// <summary>
    /// As events, these can only be raised inside this class; outside code can only add or remove
    /// handlers.
    /// </summary>
    public event System.Action<PointerEventData> OnPointerDownEvent;
    public event System.Action<PointerEventData> OnPointerUpEvent;
    public event System.Action<PointerEventData> OnDragEvent;
    public event System.Action<PointerEventData> OnPointerEnterEvent;
    public event System.Action<PointerEventData> OnPointerExitEvent;

    public void OnPointerDown(PointerEventData eventData)
    {
        // The null check skips raising an event that has no subscribers.
        if (OnPointerDownEvent != null)
        {
            OnPointerDownEvent(eventData);
        }
    }

    //鼠标抬起
    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnPointerUpEvent != null)
        {
            OnPointerUpEvent(eventData);
        }
    }
    //鼠标拖动
    public void OnDrag(PointerEventData eventData)
    {
        if (OnDragEvent != null)
        {
            OnDragEvent(eventData);
        }
    }
    //鼠标进入
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (OnPointerEnterEvent != null)
        {
            OnPointerEnterEvent(eventData);
        }
    }
    //鼠标离开
    public void OnPointerExit(PointerEventData eventData)
    {
        if (OnPointerExitEvent != null)
        {
            OnPointerExitEvent(eventData);
        }
    }

}
