/*
 * Runs two popups that BagManager opens: the auto-mode confirm and the salary claim. A popup is
 * activated and opened with tween 0, and closed with tween 1, whose callback deactivates it. Auto
 * mode and the multiplied claim both wait for a rewarded-video result, while the plain claim pays
 * at once. Every claim recomputes the total from DataManager, pays it through DropMoney and clears
 * the stored entries.
 */
using Zalvinix.Common.Tween;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmMannager : MonoBehaviour
{
    [SerializeField]
    private TweenComponent _tweenAuto;
    [SerializeField]
    private Button _btnAutoConfirm;
    [SerializeField]
    private Button _btnAutoCancel;
    [SerializeField]
    private Text _txtDesc;

    [SerializeField]
    private TweenComponent _tweenSalary;
    [SerializeField]
    private Button _btnAward;
    [SerializeField]
    private Button _btnMultAward;
    [SerializeField]
    private Button _btnSalaryCancel;

    [SerializeField]
    private Text _txtSalaryValue;
    [SerializeField]
    private Text _txtSalarymult;

    

    public static ConfirmMannager instance;

    private void Awake()
    {
        instance = this;
    }

    void Start () {
        _btnAutoConfirm.onClick.AddListener(OnClickAutoConfirm);
        _btnAutoCancel.onClick.AddListener(OnClickAutoCancel);

        _btnAward.onClick.AddListener(OnClickAwardConfirm);
        _btnMultAward.onClick.AddListener(OnClickMultAwardConfirm);
        _btnSalaryCancel.onClick.AddListener(OnClickSalaryCancel);
    }

    void Update()
    {

    }

    #region 全自动
    public void ShowAutoConfirm()
    {
        int tmpTime = DataManager.instance.GetCurAutoTime();
        _txtDesc.text = string.Format("自动购买合成，时间<color=#ff0000>{0}</color>秒", tmpTime);
        _tweenAuto.gameObject.SetActive(true);
        _tweenAuto.PlayTween(0);
    }

    void OnClickAutoConfirm()
    {
        //这里播放广告
        AndroidManager.GetInstance().ShowVideoAD((result) => {
            // The popup closes whatever the result; only on success is the event sent and
            // BagManager's auto countdown started.
            if (result)
            {
                UmengSDK.Instance.Event("10002");
                  BagManager.instance.SetAutoTime();
            }
            else {
                UIManager.instance.ShowToast("获取全自动失败！", 1);
            }
            CloseAutoConfirm();
        });
      
    }

    void OnClickAutoCancel()
    {
        CloseAutoConfirm();
    }

    void CloseAutoConfirm()
    {
        _tweenAuto.PlayTween(1, () => {
            _tweenAuto.gameObject.SetActive(false);
        });
    }

    #endregion
    #region 结算

    //倍数领取
    private int mMultSalary = 1;

    /// <summary>
    /// The multiplier is fixed from the entry count before the popup opens and kept for the
    /// multiplied claim. A count of 24 is shown as full instead of as hours.
    /// </summary>
    public void ShowSalaryConfirm(long salary, int count)
    {
        GetMultValue(count); 
        string tmpSalaryStr = StringFormat.instance.GetStringFormatLong(salary);

        _txtSalaryValue.text = count != 24 ? string.Format("{0}({1}小时)",tmpSalaryStr, count) : string.Format("{0}(已满)",tmpSalaryStr);

        _tweenSalary.gameObject.SetActive(true);
        _tweenSalary.PlayTween(0);
    }

    //普通领取
    void OnClickAwardConfirm()
    {
        GetAward(1);
        CloseSalaryConfirm();
    }

    //倍数领取
    void OnClickMultAwardConfirm()
    {
        // On failure only a toast appears and the popup stays open, so the player can retry or
        // cancel.
        AndroidManager.GetInstance().ShowVideoAD((result) => {
            if (result)
            {
                GetAward(mMultSalary);
                CloseSalaryConfirm();
            }
            else
            {
                UIManager.instance.ShowToast("领取失败！", 1);
            }
        });

    }


    void OnClickSalaryCancel()
    {
        CloseSalaryConfirm();
    }

    //获取奖励
    void GetAward(int mult)
    {
        // The total is summed again at claim time, so entries that accrued after the popup opened
        // are paid, and multiplied, too.
        long tmpSalary = 0;
        List<long> tmpSalaryList = DataManager.instance.GetSalaryList();
        for (int i = 0; i < tmpSalaryList.Count; i++)
        {
            tmpSalary += tmpSalaryList[i];
        }
        DataManager.instance.DropMoney(tmpSalary * mult);
        DataManager.instance.ClearAllSalary();
    }

    void CloseSalaryConfirm()
    {
        _tweenSalary.PlayTween(1, () => {
            _tweenSalary.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Fewer accrued entries give a larger multiplier: 1 to 4 entries give 10 down to 7, 5 to 7
    /// give 6, 8 to 11 give 5, 12 to 17 give 4, and 18 or more give 3. For example, 9 entries pay 5
    /// times the sum.
    /// </summary>
    void GetMultValue(int count)
    {
        if(count == 1)
        {
            mMultSalary = 10;
        }
        else if(count == 2)
        {
            mMultSalary = 9;
        }
        else if(count == 3)
        {
            mMultSalary = 8;
        }
        else if(count == 4)
        {
            mMultSalary = 7;
        }
        else if(count < 8)
        {
            mMultSalary = 6;
        }
        else if(count < 12)
        {
            mMultSalary = 5;
        }
        else if(count < 18)
        {
            mMultSalary = 4;
        }
        else
        {
            mMultSalary = 3;
        }

        _txtSalarymult.text = string.Format("{0}倍领取", mMultSalary);
    }






    #endregion

}
