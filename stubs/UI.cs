/*
 * Stand-in for Unity's UI, events and 2D triggers (Canvas, CanvasGroup, CircleCollider2D,
 * UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems). Unity is the host and cannot run
 * here: these hold their values and draw nothing; the host delivers clicks and pointer events.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        /// <summary>A screen-space canvas covers the screen.</summary>
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

        public Canvas rootCanvas
        {
            get
            {
                var parent = transform.parent;
                var above = parent == null ? null : parent.GetComponentInParent<Canvas>();
                return above == null ? this : above.rootCanvas;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float mAlpha = 1f;
        public float alpha { get { return mAlpha; } set { mAlpha = value; } }
    }

    public class Collider2D : Behaviour { }

    /// <summary>Touches another collider when their centres come within the sum of their radii.</summary>
    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> mCalls = new List<UnityAction>();

        public void AddListener(UnityAction call) { mCalls.Add(call); }

        public void Invoke()
        {
            foreach (var call in mCalls.ToArray()) { call(); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color mColor = Color.white;
        public Color color { get { return mColor; } set { mColor = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string mText = "";
        public string text { get { return mText; } set { mText = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite mSprite;
        [SerializeField] float mFillAmount = 1f;

        public Sprite sprite { get { return mSprite; } set { mSprite = value; } }
        /// <summary>
        /// Stays null until set, whereas Unity's overrideSprite getter falls back to sprite when no
        /// override is set.
        /// </summary>
        public Sprite overrideSprite { get; set; }
        public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

        /// <summary>Sizes come from the art, which is missing: nothing to do.</summary>
        public void SetNativeSize() { }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class CanvasScaler : MonoBehaviour
    {
        [SerializeField] Vector2 mReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] float mMatchWidthOrHeight;

        public Vector2 referenceResolution { get { return mReferenceResolution; } set { mReferenceResolution = value; } }
        public float matchWidthOrHeight { get { return mMatchWidthOrHeight; } set { mMatchWidthOrHeight = value; } }
    }
}
