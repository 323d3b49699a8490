/*
 * Manages a 16-slot bag whose item levels are stored in DataManager and shown through AjaxItem
 * views, which are loaded asynchronously and placed on a 4x4 layout. The buttons do three things:
 * buy an item at the current frameLevel into the lowest empty slot, open the auto-mode confirm, or
 * open the salary claim. Drag callbacks record the source slot and the hovered slot; on release,
 * CombineItem either merges equal levels or swaps unequal ones. FixedUpdate drives the salary
 * accrual check, the auto-mode countdown and, while auto time remains, one automatic combine or
 * purchase every half second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zalvinix.Common.Resource;
using UnityEngine.UI;

public class BagManager : MonoBehaviour
{
    [SerializeField]
    private Transform _tranRoot;
    [SerializeField]
    private Button _btnCreate;
    [SerializeField]
    private Button _btnAuto;
    [SerializeField]
    private Button _btnSalary;
    [SerializeField]
    private Text _txtAutoTime;
    [SerializeField]
    private Text _txtBuyCost;
    [SerializeField]
    private Text _txtSalary;
    

    /// <summary>
    /// Number of bag slots. The loops over mDicGrids index every key from 0 to MAX_BAG_GRID-1, and
    /// indexing a key that is not present throws.
    /// </summary>
    public const int MAX_BAG_GRID = 16;

    /// <summary>
    /// Maps a slot index to its view. Entries are added only as FillGrids' loads complete, and
    /// FlushGridUIByIndex copies DataManager's stored level into these views.
    /// </summary>
    private Dictionary<int, AjaxItem> mDicGrids = new Dictionary<int, AjaxItem>();
    public static BagManager instance;

    /// <summary>
    /// Remaining auto-mode seconds; zero or less stops both the countdown and the automatic
    /// buy/combine.
    /// </summary>
    int mAutoTime;
    float mCalTime;
    /// <summary>
    /// Highest level seen so far. FillGrids and AddGridItem raise it, nothing lowers it, and each
    /// raise calls GameController.FlushMaxAjax.
    /// </summary>
    int mMaxLevel = 1;

    public int maxLevel
    {
        get
        {
            return mMaxLevel;
        }
    }

    long mBuyCost;//购买花费

    /// <summary>
    /// Seconds until the next salary accrual check. It starts at zero, so the first check happens
    /// on the first fixed step that passes the earlier guards.
    /// </summary>
    float mCheckSalaryTime;
    long mCurSalary;//当前累计工资

    private void Awake()
    {
        instance = this;
    }

    void Start () {
        FillGrids();
        RegistEvent();
        FlushAutoTime();
        FlushBuyCost();
        FlushSalary();
    }

    void Update()
    {

    }

    /// <summary>
    /// Runs on the fixed timestep, so the salary, auto-time and auto-action timers all count in
    /// fixed-step time.
    /// </summary>
    void FixedUpdate()
    {
        CheckSalaryFinished();
        CheckAutoTime();
        AutoBuyAndCombineFrame();
    }

    void RegistEvent()
    {
        _btnAuto.onClick.AddListener(OnClickAuto);
        _btnCreate.onClick.AddListener(OnClickCreate);
        _btnSalary.onClick.AddListener(OnClickSalary);
    }


    void OnClickAuto()
    {
        if(mAutoTime > 0)
        {
            UIManager.instance.ShowToast("正在全自动",1.0f);
            return;
        }
        ConfirmMannager.instance.ShowAutoConfirm();
    }

    void OnClickCreate()
    {
        // Looks for the lowest-index slot whose view shows level 0 (empty); -1 means the bag is
        // full.
        int tmpPos = -1;
        for (int i = 0; i < MAX_BAG_GRID; i++)
        {
            AjaxItem item = mDicGrids[i];
            if(item != null && item.itemLevel == 0)
            {
                tmpPos = i;
                break;
            }
        }
        if(tmpPos == -1)
        {
            UIManager.instance.ShowToast("背包已满！",1.2f);
            return;
        }

        // Money is spent first, and the item is placed only if UseMoney returns true, so a failed
        // payment leaves the bag unchanged.
        DataManager.GameTecData tmpData = DataManager.instance.GetGameTecData();
        Debug.Log("  --------cost :  " + mBuyCost);
        if(DataManager.instance.UseMoney(mBuyCost))
        {
            AddGridItem(tmpPos, tmpData.frameLevel);
        }
    }

    void OnClickSalary()
    {
        // The entry count is passed along as well as the sum, because the popup uses the count for
        // its hours text and its multiplier.
        mCurSalary = 0;
        List<long> tmpSalaryList = DataManager.instance.GetSalaryList();
        for (int i = 0; i < tmpSalaryList.Count; i++)
        {
            mCurSalary += tmpSalaryList[i];
        }
        if(mCurSalary == 0)
        {
            UIManager.instance.ShowToast("您当前还没有工资",1.2f);
            return;
        }
        ConfirmMannager.instance.ShowSalaryConfirm(mCurSalary, tmpSalaryList.Count);
    }

    void FillGrids()
    {
        List<int> tmpList = DataManager.instance.GetBagsList();
        for (int i = 0; i < tmpList.Count; i++)
        {
            // A per-iteration copy is captured because the callback may run after the loop ends,
            // and a closure over the for variable would see only its final value.
            int tmpIndex = i;
            ResourceLoadManager.instance.GetAjaxItem((go)=> {
                go.transform.SetParent(_tranRoot);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = GetPositionByIndex(tmpIndex);
                go.transform.localRotation = Quaternion.identity;
                AjaxItem item = go.GetComponent<AjaxItem>();
                var tmpLevel = tmpList[tmpIndex];
                item.SetAjaxInfo(tmpLevel,tmpIndex);
                if(tmpLevel > maxLevel)
                {
                    mMaxLevel = tmpLevel;
                    GameController.instance.FlushMaxAjax();
                }
                mDicGrids[tmpIndex] = item;
            });
        }
    }


    /// <summary>
    /// Raises every non-empty slot below frameLevel up to frameLevel. For example, with frameLevel
    /// 3, levels 0, 1, 3, 5 become 0, 3, 3, 5.
    /// </summary>
    public void UpAllLowAjax()
    {
        DataManager.GameTecData tecData = DataManager.instance.GetGameTecData();
        for (int i = 0; i < MAX_BAG_GRID; i++)
        {
            AjaxItem item = mDicGrids[i];
            if(item != null && item.itemLevel != 0)
            {
                if(item.itemLevel < tecData.frameLevel)
                {
                    AddGridItem(i, tecData.frameLevel);
                }                
            }
        }
    }

    /// <summary>
    /// Negative levels are ignored. The level is written to DataManager first, and the slot is then
    /// redrawn from that stored value.
    /// </summary>
    public void AddGridItem(int index, int level)
    {
        if(level < 0)
        {
            return;
        }
        if(level > maxLevel)
        {
            mMaxLevel = level;
            GameController.instance.FlushMaxAjax();
        }
        DataManager.instance.AddAndChangeItem(index, level);
         FlushGridUIByIndex(index);
    }

    public void RemoveGridItem(int index)
    {
        DataManager.instance.AddAndChangeItem(index, 0);
        FlushGridUIByIndex(index);
    }

    /// <summary>
    /// Slot being dragged, or -1 when no drag is active; mEnterDrag holds the hovered slot, or -1.
    /// </summary>
    private int mDragPos = -1;
    private int mEnterDrag = -1;

    public void OnDragItem(int pos)
    {
        mDragPos = pos;
        mEnterDrag = -1;
    }

    public void onUpItem(int pos)
    {
        // Runs before the drag state is reset, since CheckCombine reads both positions.
        CheckCombine();
        mDragPos = -1;
        mEnterDrag = -1;
    }

    public void onEnterItem(int pos)
    {
        if(mDragPos < 0)
        {
            return;
        }
        mEnterDrag = pos;
    }

    public void onExitItem(int pos)
    {
        if(mDragPos < 0)
        {
            return;
        }
        mEnterDrag = -1;
    }

    public void CheckCombine()
    {
        // Does nothing if no drag started, the pointer is not over a slot, or the item was dropped
        // on its own slot.
        if (mDragPos < 0 || mEnterDrag < 0 || mDragPos == mEnterDrag)
        {
            return;
        }
        CombineItem(mDragPos, mEnterDrag);
    }

    /// <summary>
    /// Equal levels merge into one item of level+1 at tPos; otherwise the two levels swap. For
    /// example, 2 onto 2 leaves 0 and 3, while 2 onto an empty slot leaves 0 and 2, which is a
    /// plain move.
    /// </summary>
    public void CombineItem(int fromPos, int tPos)
    {
        int tmpLv1 = DataManager.instance.GetLevelByIndex(fromPos);
        int tmpLv2 = DataManager.instance.GetLevelByIndex(tPos);
        if (tmpLv1 < 0)
        {
            return;
        }
        // The source is emptied first, so in the swap branch the second AddGridItem refills
        // fromPos with the target's old level.
        RemoveGridItem(fromPos);
        //判断是否相等

        if (tmpLv1 == tmpLv2)
        {
            if(mDicGrids.ContainsKey(tPos))
            {
                // When the target has a view, the merged level is written only in the tween's
                // callback, so until then the target still holds its old level.
                mDicGrids[tPos].PlayCombineTween(()=> {
                    AddGridItem(tPos, tmpLv1 + 1);
                });
            }
            else {
                AddGridItem(tPos, tmpLv1 + 1);
            }
        }
        else
        {
            AddGridItem(tPos, tmpLv1);
            AddGridItem(fromPos, tmpLv2);
        }
    }

    void FlushAllGrid()
    {
        for (int i = 0; i < MAX_BAG_GRID; i++)
        {
            FlushGridUIByIndex(i);
        }
    }

    void FlushGridUIByIndex(int index)
    {
        AjaxItem item = mDicGrids[index];
        if(item != null)
        {
            item.SetAjaxInfo(DataManager.instance.GetLevelByIndex(index));
        }
    }

    /// <summary>
    /// Each time the accumulated fixed-step time passes one second, one second is subtracted and
    /// the remainder carries over. With a 0.02 step, the 51st step reaches about 1.02 and leaves
    /// about 0.02.
    /// </summary>
    void CheckAutoTime()
    {
        if(mAutoTime <= 0)
        {
            return;
        }
        mCalTime += Time.fixedDeltaTime;
        if(mCalTime > 1)
        {
            mCalTime--;
            mAutoTime--;
            FlushAutoTime();
        }
    }

    void FlushAutoTime()
    {
        _txtAutoTime.text = string.Format("{0}s", mAutoTime);
    }

    /// <summary>
    /// Resets both timers, so the countdown starts fresh and the first automatic action runs on the
    /// next fixed step.
    /// </summary>
    public void SetAutoTime()
    {
        mAutoTime = DataManager.instance.GetCurAutoTime();
        mCalTime = 0;

        mCalSingleAuto = 0;
    }


    //各个房间升级刷新补货框

    public void FlushBuyCost()
    {
        DataManager.GameTecData tecData = DataManager.instance.GetGameTecData();
        // The price follows frameLevel, which is the same level OnClickCreate places.
        mBuyCost = DataManager.instance.GetBuyCostByLevel(tecData.frameLevel);
        _txtBuyCost.text = StringFormat.instance.GetStringFormatLong(mBuyCost);
    }

    #region 工资相关
    public void FlushSalary()
    {
        mCurSalary = 0;
        List<long> tmpSalaryList = DataManager.instance.GetSalaryList();
        for (int i = 0; i < tmpSalaryList.Count; i++)
        {
            mCurSalary += tmpSalaryList[i];
        }
        string tmpSalaryStr = StringFormat.instance.GetStringFormatLong(mCurSalary);
        // 24 entries is the cap that CheckSalaryFinished enforces; at that count the label adds a
        // full marker.
        _txtSalary.text = tmpSalaryList.Count < 24 ? tmpSalaryStr : string.Format("{0}(已满)", tmpSalaryStr);
    }

    void CheckSalaryFinished()
    {
        if(DataManager.instance.GetCurSalary() <= 0)
        {
            //没有工资可以结算
            return;
        }

        // Free entries left below the 24 cap; nothing accrues once the list is full.
        int tmpNeedAdd = 24 - DataManager.instance.GetSalaryList().Count;
        if(tmpNeedAdd <= 0)
        {
            return;
        }
        if(mCheckSalaryTime > 0)
        {
            mCheckSalaryTime -= Time.fixedDeltaTime;
        }
        else
        {
            // Adding rather than assigning carries any overshoot below zero into the next
            // interval.
            mCheckSalaryTime += 60; //一分钟检测一次

            long tmpTimeNow = GameController.instance.GetTimeNow();
            // Adds one entry per pass while the current time is past the stored salary time, so a
            // single check can add several missed entries, never more than the free count.
            while (tmpNeedAdd > 0 && tmpTimeNow > DataManager.instance.GetSalaryTime())
            {
                DataManager.instance.AddSalary();
                tmpNeedAdd--;
            }
        }

    }
    #endregion

    public Vector3 GetPositionByIndex(int index)
    {
        InitPosition();
        // Indexes outside the layout map to the local origin instead of throwing.
        if(index < 0 || index >= mListPositions.Count)
        {
            return Vector3.zero;
        }
        return mListPositions[index];
    }

    List<Vector3> mListPositions;

    private const float SINGLE_AUTO = 0.5f;

    float mCalSingleAuto;

    //自动购买和自动合成
    void AutoBuyAndCombineFrame()
    {
        if(mAutoTime <= 0)
        {
            return;
        }
        if(mCalSingleAuto > 0)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so this counts in the
            // same units as the other timers.
            mCalSingleAuto -= Time.deltaTime;
            return;
        }
        mCalSingleAuto = SINGLE_AUTO;

        // Each tick merges one pair, or attempts one purchase when no pair exists; the purchase
        // can still fail if the bag is full or money is short.
        if(CheckAutoCombine())
        {
            //进行了合成
        }
        else
        {
            //没有合成，购买
            OnClickCreate();
        }
    }

    //自动合成,监测，成功返回true，失败返回false
    //从最后一个向前查找先合成到前面
    bool CheckAutoCombine()
    {
        // Pairs the highest-index non-empty slot with the first earlier slot of equal level,
        // merging into the earlier one. For example, levels [2, 0, 1, 2] merge index 3 into index
        // 0, which becomes level 3.
        List<int> tmpList = DataManager.instance.GetBagsList();
        for (int i = tmpList.Count - 1; i >= 0; i--)
        {
            //找到后面不为0的合成进度
            if(tmpList[i] != 0)
            {
                for (int j = 0; j < i; j++)
                {
                    //合成  进度相等，进行合成
                    if(tmpList[i] == tmpList[j])
                    {
                        CombineItem(i, j);
                        Debug.Log(" combine ");
                        return true;
                    }
                }
            }
        }
        Debug.Log(" buy ");
        return false;
    }

    const int MAX_NUMB = 4; //每行或者列格子的数目

    /// <summary>
    /// Builds the layout once, row by row, so index = row * 4 + column. Rows sit at y 285, 95, -95,
    /// -285 and columns at x -324, -108, 108, 324, so index 5 (row 1, column 1) is at (-108, 95).
    /// </summary>
    void InitPosition()
    {
        if(mListPositions != null)
        {
            return;
        }
        mListPositions = new List<Vector3>();
        for (int i = 0; i < MAX_NUMB; i++)
        {
            float tmpStartY = 285 - i * 190;//计算行的开始位置
            for (int j = 0; j < MAX_NUMB; j++)
            {
                mListPositions.Add(new Vector3(-324 + j * 216, tmpStartY, 0));
            }
        }
    }

}
