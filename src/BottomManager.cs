/*
 * Switches the bottom area between four panels (bag, tec, kno and event) and their selected
 * markers. Each click handler ignores a click on the tab already shown, stores the new tab and
 * calls FlushState.
 */
using Zalvinix.Common.Tween;
using UnityEngine;
using UnityEngine.UI;

public class BottomManager : MonoBehaviour
{
    private bottomType mBottomType;
    public bottomType curType
    {
        get
        {
            return mBottomType;
        }
    }

    public static BottomManager instance;

    [SerializeField]
    private BagManager _scrBag;
    [SerializeField]
    private TecPartPanel _scrTec;
    [SerializeField]
    private KnoPartPanel _scrKno;
    [SerializeField]
    private EvePartPanel _scrEve;

    [SerializeField]
    private GameObject _objBagSelected;
    [SerializeField]
    private GameObject _objTecSelected;
    [SerializeField]
    private GameObject _objKnoSelected;
    [SerializeField]
    private GameObject _objEveSelected;

    private void Awake()
    {
        instance = this;
    }

    void Start () {
        FlushState();
    }

    void Update()
    {

    }

    /// <summary>
    /// The bag panel is hidden by scaling it to zero rather than deactivating it, so its GameObject
    /// stays active and its fixed-step timers keep running behind other tabs. The other panels and
    /// their markers change only when their active state differs from the selected tab.
    /// </summary>
    void FlushState()
    {
        // The bag marker is checked on its own, because the bag panel itself is never activated or
        // deactivated here.
        if(_objBagSelected.activeInHierarchy != (curType == bottomType.tBag))
        {
            _objBagSelected.SetActive(curType == bottomType.tBag);
        }
        _scrBag.transform.localScale = curType == bottomType.tBag ? Vector3.one : Vector3.zero;

        if(_scrTec.gameObject.activeInHierarchy != (curType == bottomType.tTec))
        {
            _scrTec.gameObject.SetActive(curType == bottomType.tTec);
            _objTecSelected.SetActive(curType == bottomType.tTec);
        }

        if(_scrKno.gameObject.activeInHierarchy != (curType == bottomType.tKno))
        {
            _scrKno.gameObject.SetActive(curType == bottomType.tKno);
            _objKnoSelected.SetActive(curType == bottomType.tKno);
        }

        if(_scrEve.gameObject.activeInHierarchy != (curType == bottomType.tEvent))
        {
            _scrEve.gameObject.SetActive(curType == bottomType.tEvent);
            _objEveSelected.SetActive(curType == bottomType.tEvent);
        }

        // All three panels are refreshed on every switch, including the hidden ones.
        _scrTec.FlushUpInfo();
        _scrKno.FlushInfo();
        _scrEve.FlushEventInfo();
    }

    public void OnClickBag()
    {
        if(curType == bottomType.tBag)
        {
            return;
        }
        mBottomType = bottomType.tBag;
        FlushState();
    }

    public void OnClickTeck() {
        if (curType == bottomType.tTec)
        {
            return;
        }
        mBottomType = bottomType.tTec;
        FlushState();
    }

    public void OnClickSkill() {
        if (curType == bottomType.tKno)
        {
            return;
        }
        mBottomType = bottomType.tKno;
        FlushState();
    }

    public void OnClickEvent()
    {
        if (curType == bottomType.tEvent)
        {
            return;
        }
        mBottomType = bottomType.tEvent;
        FlushState();
    }

    public void OnClickBuyFrame()
    {
        
    }

    public void OnClicAuto()
    {
        
    }
    
    public void OnClickSalary()
    {
    }
}
