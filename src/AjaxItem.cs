/*
 * Shows one bag slot holding a levelled item and turns touch input into drag-and-merge calls on
 * BagManager. SetAjaxInfo sets the sprite, rotation and level text, and a level of zero or less
 * marks an empty slot. Dragging hides the item image and moves a copy image with the pointer, then
 * snaps the copy back on release. BagManager receives the slot index on press, release, enter and
 * exit.
 */
using Zalvinix.SweetBall;
using UnityEngine;
using UnityEngine.UI;
using Zalvinix.Common.Tween;
using UnityEngine.EventSystems;

public class AjaxItem : MonoBehaviour
{
    [SerializeField]
    private Image _imgAjax;
    [SerializeField]
    private Image _imgCopy;
    [SerializeField]
    private Text _txtLv;
    [SerializeField]
    private TweenComponent _tween1;
    [SerializeField]
    private TweenComponent _tween2;

    public int itemLevel
    { get; private set; }
    public int bagIndex
    { get; private set; }

    private void Start()
    {
        // The TouchDelegator must sit on the same object, or these subscriptions throw.
        TouchDelegator tmpTouch = transform.GetComponent<TouchDelegator>();
        tmpTouch.OnPointerDownEvent += OnPressEvent;
        tmpTouch.OnDragEvent += OnDragEvent;
        tmpTouch.OnPointerUpEvent += OnUpEvent;
        tmpTouch.OnPointerEnterEvent += OnPointEnterEvent;
        tmpTouch.OnPointerExitEvent += OnPointExitEvent;
    }

    void Update()
    {
        
    }

    public void SetAjaxInfo(int level)
    {
        float tmpAngle = 0;
        // The sprite loads synchronously even for an empty slot, and the out angle rotates both
        // images.
        Sprite tmpSprite = Resources.Load(DataManager.instance.GetAjaxImg(level, out tmpAngle), typeof(Sprite)) as Sprite;
        if(level <= 0)
        {
            _imgAjax.gameObject.SetActive(false);
           
            _txtLv.text = "";
        }
        else
        {
            _imgAjax.gameObject.SetActive(true);

            _txtLv.text = string.Format("{0}级", level);

            _imgAjax.sprite = tmpSprite;
            _imgCopy.sprite = tmpSprite;
            _imgAjax.transform.localEulerAngles = new Vector3(0,0,tmpAngle);
            _imgCopy.transform.localEulerAngles = new Vector3(0, 0, tmpAngle);
        }
        _imgCopy.gameObject.SetActive(false);
        // Puts the copy back on the item so the next drag starts from it.
        _imgCopy.transform.localPosition = _imgAjax.transform.localPosition;
        this.itemLevel = level;
    }

    public void SetAjaxInfo(int level,int index)
    {
        this.bagIndex = index;
        SetAjaxInfo(level);
    }

    public void PlayCombineTween(System.Action act)
    {
        _tween2.gameObject.SetActive(true);
        Zalvinix.SweetBall.SoundManager.instance.PlayAudio("box", 1f);
        _tween1.PlayTween(0, null);
        // Completion depends on _tween2 alone: it hides its object, stops both tweens and then
        // runs the callback.
        _tween2.PlayTween(0, () =>
        {
            _tween2.gameObject.SetActive(false);
            _tween1.StopTween(0, true);
            _tween2.StopTween(0, true);
            act?.Invoke();
        }
        );
    }

    private void OnPressEvent(PointerEventData pe)
    {
        // Empty slots can't be dragged; the same check guards drag and release.
        if(itemLevel <= 0)
        {
            return;
        }
        _imgCopy.gameObject.SetActive(true);
        _imgAjax.gameObject.SetActive(false);
        BagManager.instance.OnDragItem(bagIndex);
    }

    private void OnDragEvent(PointerEventData pe)
    {
        if (itemLevel <= 0)
        {
            return;
        }
        Vector3 tmp = _imgCopy.transform.localPosition;
        // Adds the pointer delta on each event, so the copy follows the finger from where the drag
        // started.
        _imgCopy.transform.localPosition = new Vector3(tmp.x + pe.delta.x, tmp.y + pe.delta.y, tmp.z);
    }

    private void OnUpEvent(PointerEventData pe)
    {
        if (itemLevel <= 0)
        {
            return;
        }
        _imgCopy.gameObject.SetActive(false);
        _imgAjax.gameObject.SetActive(true);
        _imgCopy.transform.localPosition = _imgAjax.transform.localPosition;
        BagManager.instance.onUpItem(bagIndex);
    }

    private void OnPointEnterEvent(PointerEventData pe)
    {
        // Enter and exit have no level check, so empty slots still report hover.
        BagManager.instance.onEnterItem(bagIndex);
    }

    private void OnPointExitEvent(PointerEventData pe)
    {
        BagManager.instance.onExitItem(bagIndex);
    }
}
