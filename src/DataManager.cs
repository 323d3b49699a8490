/*
 * Holds the player's progress as one GameFileData record, stored in PlayerPrefs as JSON, along
 * with knowledge and technology views rebuilt from it. InitAllData must run first: ReadJson loads
 * the record or creates a fresh one, and SetGameDataInfo builds GameKnoData and GameTecData from
 * its sub-records. Each setter changes the record and the derived views, refreshes the UI through
 * GameController, BagManager or UIManager, and then calls SaveData. The Cost region holds the
 * level-based formulas for prices, rewards, enemy health and timers that the views and other
 * managers read.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataManager
{
    /// <summary>
    /// The instance is created on first access to instance. The class is a plain object, not a
    /// MonoBehaviour.
    /// </summary>
    private static DataManager mInstance;

    public static DataManager instance {
        get {
            if (mInstance == null)
            {
                mInstance = new DataManager();
            }
            return mInstance;
        }
    }

    private GameKnoData mGameKnoData;
    private GameTecData mGameTecData;
    private GameFileData mGameFileData;
    private string SAVE_PATH = Application.dataPath + "/SaveData.json";

    #region GetData
    public void InitAllData()
    {
        ReadJson();
        SetGameDataInfo();
    }

    /// <summary>
    /// Requires mGameFileData to be loaded. Fields such as maxExp, salary and the upgrade costs are
    /// computed from the stored levels through the Cost formulas.
    /// </summary>
    private void SetGameDataInfo()
    {
        mGameKnoData = new GameKnoData(mGameFileData.mKData);
        mGameTecData = new GameTecData(mGameFileData.mTData);
    }

    public GameTecData GetGameTecData()
    {
        return mGameTecData;
    }
    public GameKnoData GetGameKnoData()
    {
        return mGameKnoData;
    }

    /// <summary>
    /// When no record is loaded, money, dungeon level and the bag list fall back to 0, 1 and a new
    /// empty list. Otherwise the stored list itself is returned, so changes to it land in the next
    /// save.
    /// </summary>
    public long GetMoney()
    {
        if (mGameFileData != null)
        {
            return mGameFileData.mMoney;
        }
        return 0;
    }

    public int GetDungLevel()
    {
        if (mGameFileData != null)
        {
            return mGameFileData.mDungLevel;
        }
        return 1;
    }

    public List<int> GetBagsList()
    {
        if (mGameFileData != null)
        {
            return mGameFileData.mBagsLevel;
        }
        return new List<int>();
    }
    //获取当前背包
    public int GetLevelByIndex(int index)
    {
        // A missing record and an out-of-range index both return 0, the same value InitFileData
        // gives an empty bag slot.
        if (mGameFileData == null || mGameFileData.mBagsLevel == null)
        {
            return 0;
        }
        if (index < 0 || index >= mGameFileData.mBagsLevel.Count)
        {
            return 0;
        }
        return mGameFileData.mBagsLevel[index];
    }

    public long GetEventKno()
    {
        // With int arguments, Random.Range excludes the upper bound, so this gives 1–5 plus 5 for
        // each knowledge level above 1; level 3 yields 11–15.
        return Random.Range(1, 6) + (mGameKnoData.level - 1) * 5;
    }

    public long GetEventMoney()
    {
        // Range(1, 10) gives 1–9, so dungeon level 2 yields 17–25.
        return Random.Range(1, 10) + mGameFileData.mDungLevel * 8;
    }

    public long GetCurSalary()
    {
        return mGameKnoData.salary;
    }

    public long GetSalaryTime()
    {
        return mGameFileData.mNextSalaryTime;
    }

    public List<long> GetSalaryList()
    {
        return mGameFileData.mSalary;
    }
    //自动上工的CD
    public int GetCurAutoTime()
    {
        // Auto level 1 gives 70, and each further level adds 2.
        return 68 + mGameTecData.autoLevel * 2;
    }

    #endregion

    #region Set Data
    //学习加时间
    public void SetLearnTimes(int count = 1)
    {
        // The next learn time is set from the current level before experience is added. A level-up
        // caused by this call carries that time into the new GameKnoData rather than recomputing
        // it.
        mGameKnoData.nextLearnTime = GetNextLearnTime(mGameKnoData.level);
        AddKnoExp(mGameKnoData.addExp * count);
    }

    //添加知识经验
    public void AddKnoExp(long exp)
    {
        UIManager.instance.ShowToast(string.Format("获得{0}知识", StringFormat.instance.GetStringFormatLong(exp)), 1f);

        // Leftover experience carries into each new level. Example: at level 1 (maxExp 100)
        // holding 80, gaining 150 makes 230; that becomes level 2 with 130 and maxExp 200, and the
        // loop stops.
        mGameKnoData.curExp += exp;
        while (mGameKnoData.curExp >= mGameKnoData.maxExp)
        {
            //升级  剩下的经验，重新升级
            mGameKnoData = new GameKnoData(mGameKnoData.level + 1, mGameKnoData.curExp - mGameKnoData.maxExp, mGameKnoData.nextLearnTime);
        }

        // Only level, exp and learn time are copied back to the record. The other fields are
        // rebuilt from the level when the game loads.
        mGameFileData.mKData.mKnoLevel = mGameKnoData.level;
        mGameFileData.mKData.mCurExp = mGameKnoData.curExp;
        mGameFileData.mKData.mNextLearnTime = mGameKnoData.nextLearnTime;
        SaveData();
    }
    //减金币
    public bool UseMoney(long money)
    {
        // A false return leaves money unchanged. A shortfall shows a toast, while a missing record
        // returns without one.
        if (mGameFileData == null)
        {
            return false;
        }
        if (mGameFileData.mMoney < money)
        {
            UIManager.instance.ShowToast("哇，钱不够了！", 1.2f);
            return false;
        }
        mGameFileData.mMoney -= money;

        GameController.instance.FlushMoneyUI();
        SaveData();
        return true;
    }
    //加金币
    public void DropMoney(long money)
    {
        if (mGameFileData == null)
        {
            return;
        }
        mGameFileData.mMoney += money;
        UIManager.instance.ShowToast(string.Format("获得{0}钱", StringFormat.instance.GetStringFormatLong(money)), 1f);

        GameController.instance.FlushMoneyUI();
        SaveData();
    }

    //设置技术等级
    public void SetUpFrameLevel(int addLv = 1)
    {
        // The saved and derived frame levels are both raised and the next upgrade price is
        // recomputed. Then BagManager refreshes buy prices and acts on low-level items.
        mGameFileData.mTData.mFrameLevel += addLv;
        mGameTecData.frameLevel += addLv;
        mGameTecData.frameCost = GetFrameCostByLevel(mGameTecData.frameLevel);

        BagManager.instance.FlushBuyCost();
        BagManager.instance.UpAllLowAjax();
        SaveData();
    }
    public void SetUpAutoLevel(int addLv = 1)
    {
        mGameFileData.mTData.mAutoLevel += addLv;
        mGameTecData.autoLevel += addLv;
        // Only the auto upgrade price changes here; GetCurAutoTime reads the new level directly.
        mGameTecData.autoCost = GetAutoCostByLevel(mGameTecData.autoLevel);

        SaveData();
    }
    public void SetUpCostLevel(int addLv = 1)
    {
        mGameFileData.mTData.mCostLevel += addLv;
        mGameTecData.costLevel += addLv;
        mGameTecData.costCost = GetCostCostByLevel(mGameTecData.costLevel);

        // Cost level feeds the discount in GetBuyCostByLevel, so BagManager's buy prices are
        // refreshed.
        BagManager.instance.FlushBuyCost();
        SaveData();
    }
    //设置副本通过
    public void SetDungComplete()
    {
        // The finished level is reported before the counter moves on to the next dungeon.
        UmengSDK.Instance.FinishLevel(mGameFileData.mDungLevel);
        mGameFileData.mDungLevel++;
        SaveData();
    }

    public void AddAndChangeItem(int index, int level)
    {
        if (mGameFileData == null || mGameFileData.mBagsLevel == null)
        {
            return;
        }
        // A negative level or an index outside the bag list is ignored, and nothing is saved.
        if (level < 0 || index < 0 || index >= mGameFileData.mBagsLevel.Count)
        {
            return;
        }
        mGameFileData.mBagsLevel[index] = level;
        SaveData();
    }

    public void AddSalary()
    {
        // Stores the current hourly salary as a pending entry. The next pay time moves forward
        // from the previously scheduled time, not from now; a stored 0 means nothing was
        // scheduled, so GameController's current time is used instead.
        mGameFileData.mSalary.Add(mGameKnoData.salary);
        var nextTime = mGameFileData.mNextSalaryTime;
        if (nextTime == 0)
        {
            nextTime = GameController.instance.GetTimeNow();
        }
        mGameFileData.mNextSalaryTime = nextTime + 3600;
        BagManager.instance.FlushSalary();
        SaveData();
    }

    public void ClearAllSalary()
    {
        // Empties the pending salary entries, refreshes BagManager's salary display and saves.
        mGameFileData.mSalary.Clear();
        BagManager.instance.FlushSalary();
        SaveData();
    }

    private void SaveData()
    {
        if (mGameFileData == null)
        {
            return;
        }
        // The derived tech levels are copied into the record first so that both agree. The record
        // is then stored as pretty-printed JSON under the saveData key, and any serialisation
        // exception is logged rather than thrown.
        mGameFileData.mTData.mFrameLevel = mGameTecData.frameLevel;
        mGameFileData.mTData.mAutoLevel = mGameTecData.autoLevel;
        mGameFileData.mTData.mCostLevel = mGameTecData.costLevel;
        try
        {
            string json = JsonUtility.ToJson(mGameFileData, true);
            PlayerPrefs.SetString("saveData", json);
        }
        catch (System.Exception e)
        {
            Debug.LogError(" save error :  " + e.ToString());
        }
    }
    #endregion

    #region InitData
    public void ReadJson()
    {
        // With no saved key, a default record is created; it is not written until the first
        // SaveData.
        if (!PlayerPrefs.HasKey("saveData"))
        {
            mGameFileData = InitFileData();
            return;
        }
        string jsonStr = PlayerPrefs.GetString("saveData");
        mGameFileData = JsonUtility.FromJson<GameFileData>(jsonStr);
    }

    private GameFileData InitFileData()
    {
        // Defaults are 1000 money, dungeon and all tech levels at 1, knowledge level 1 with no
        // exp, and one empty (0) entry for each of BagManager.MAX_BAG_GRID slots.
        GameFileData fileData = new GameFileData();
        fileData.mMoney = 1000;
        fileData.mDungLevel = 1;
        fileData.mBagsLevel = new List<int>();
        for (int i = 0; i < BagManager.MAX_BAG_GRID; i++)
        {
            fileData.mBagsLevel.Add(0);
        }
        fileData.mSalary = new List<long>();
        fileData.mKData = new KnoFileData();
        fileData.mKData.mKnoLevel = 1;
        fileData.mKData.mCurExp = 0;
        fileData.mKData.mNextLearnTime = 0;
        fileData.mTData = new TecFileData();
        fileData.mTData.mFrameLevel = 1;
        fileData.mTData.mAutoLevel = 1;
        fileData.mTData.mCostLevel = 1;

        return fileData;
    }
    #endregion

    #region Cost
    /// <summary>
    /// Levels 1–4 have fixed prices, and higher levels use linear pieces. Level 5 gives
    /// 12*5*1000-34000 = 26000, level 11 gives 98000, and level 21 gives 565*21*100-780000 =
    /// 406500.
    /// </summary>
    public long GetFrameCostByLevel(int level)
    {
        if (level == 1)
        {
            return 30;
        }
        else if (level == 2)
        {
            return 500;
        }
        else if (level == 3)
        {
            return 3300;
        }
        else if (level == 4)
        {
            return 9000;
        }
        else if (level <= 10)
        {
            return 12 * level * 1000 - 34000;
        }
        else if (level <= 20)
        {
            return 28 * level * 1000 - 210000;
        }
        return 565 * level * 100 - 780000;
    }

    /// <summary>
    /// Piecewise linear, with each segment continuing from the last one's offset: level 10 costs
    /// 780, 11 costs 2780, 20 costs 20780, 21 costs 28780, and 40 costs 180780.
    /// </summary>
    public long GetAutoCostByLevel(int level)
    {
        if (level <= 10)
        {
            return level * 70 + 80;
        }
        else if (level <= 20)
        {
            return (level - 10) * 2000 + 780;
        }
        else if (level <= 40)
        {
            return (level - 20) * 8000 + 20780;
        }
        return (level - 40) * 2100 + 180780;
    }

    /// <summary>
    /// Level 1 costs 200, level 4 costs 2000, level 5 costs 4000, level 10 costs 11500, level 11
    /// costs 13500, and level 21 costs 34250.
    /// </summary>
    public long GetCostCostByLevel(int level)
    {
        if (level <= 4)
        {
            return 600 * level - 400;
        }
        else if (level <= 10)
        {
            return 1500 * level - 3500;
        }
        else if (level <= 20)
        {
            return 2000 * level - 8500;
        }
        else
        {
            return 2750 * level - 23500;
        }
    }

    public long GetUpExpByLevel(int level)
    {
        return level * 100;
    }
    /// <summary>
    /// Level 1 gives no bonus; from level 2 the bonus is level + 2, so level 2 gives 4 and level 5
    /// gives 7. GetAjaxDmg uses the value as a percentage.
    /// </summary>
    public int GetDmgAddedByLevel(int level)
    {
        var iCal = (level - 1);
        if (iCal == 0)
        {
            return 0;
        }
        return iCal + 3;
    }
    /// <summary>
    /// Level 1 earns nothing. Levels 2–16 earn 255 per step plus 135 (level 2: 390, level 16:
    /// 3960), and from level 17 it becomes 600 per step plus 5040 (level 17: 14640).
    /// </summary>
    public long GetSalaryByLevel(int level)
    {
        var iCal = (level - 1);
        if (iCal == 0)
        {
            return 0;
        }
        if (iCal > 15)
        {
            return iCal  *600 + 5040;
        }
        return iCal * 255 + 135;
    }
    /// <summary>
    /// Level 1 gives 50; otherwise half the level, rounded, times 100. Mathf.RoundToInt rounds
    /// halves to even, so level 3 (1.5) and level 5 (2.5) both give 200.
    /// </summary>
    public long GetLearnExpByLevel(int level)
    {
        if (level == 1)
        {
            return 50;
        }
        return Mathf.RoundToInt(level * 0.5f) * 100;
    }

    /// <summary>
    /// Returns an absolute time: the current time plus a wait of round(level/2) * 0.5 hours for
    /// levels above 1. Level 4 waits exactly 3600 seconds.
    /// </summary>
    public long GetNextLearnTime(int level)
    {
        float calTime = 0.1f;
        if (level > 1)
        {
            calTime = Mathf.Round(level * 0.5f) * 0.5f;
        }
        return GameController.instance.GetTimeNow() + Mathf.CeilToInt(calTime * 3600);
    }

    /// <summary>
    /// The base price by level is divided by 1 + (2*costLevel + 3)% and rounded up. Example: level
    /// 5 has base 60; at cost level 1 that is 60/1.05 = 57.14, giving 58.
    /// </summary>
    public long GetBuyCostByLevel(int level)
    {
        long cost = 0;
        if (level <= 10)
        {
            cost = 10 * level + 10;
        }
        else if(level <= 20)
        {
            cost = 40 * level - 290;
        }
        else
        {
            cost = 100 * level - 1490;
        }
        if (mGameTecData.costLevel > 0)
        {
            cost = Mathf.CeilToInt(cost / (1 + (mGameTecData.costLevel * 2 + 3) * 0.01f));
        }
        return cost;
    }

    /// <summary>
    /// The level is first mapped to an intermediate value, which is then turned into health; level
    /// 1 gives 1*29+101 = 130. The second health formula applies once that value reaches 430.
    /// </summary>
    public long GetEnemyBlood(int level)
    {
        int hurt = 0;
        if (level <= 8)
        {
            hurt = level * 6 - 5;
        }
        else if(level <= 40)
        {
            hurt = level * 5 + 3;
        }
        else if(level <= 50)
        {
            hurt = level * 4 + 43;
        }
        else
        {
            hurt = level * 3 + 93;
        }
        if (hurt < 430)
        {
            return hurt * 29 + 101;
        }
        return hurt * 44 - 6358;
    }

    public float GetEnemySkillTime(int level)
    {
        // Starts just under 20 seconds and falls toward 15 as the level rises; level 10 gives 20 -
        // 50/20 = 17.5.
        return 20 - (5 * level) / (10f + level);
    }

    public long GetDungDropByLevel()
    {
        return 105 * GetDungLevel() + 42;
    }

    public long GetDropMoneyByLevel(int level)
    {
        return 36 * level + 14;
    }
    #endregion

    #region Pass
    public string GetAjaxImg(int lv, out float angle)
    {
        angle = 0;
        // Each 30 levels above 30 wraps the sprite index back and adds 45 degrees of rotation, so
        // level 65 gives f_5 at 90 degrees.
        while(lv > 30)
        {
            lv -= 30;
            angle += 45f;
        }
        return "Texture/Frame/f_" + lv.ToString();
    }

    public long GetAjaxDmg()
    {
        // Base damage comes from the bag's highest item level, and the knowledge percentage is
        // added, rounded up. Max level 3 gives (15+7)*8 = 176; a 4% bonus adds ceil(7.04) = 8, for
        // 184.
        int curlv = BagManager.instance.maxLevel;
        var origin = (5*curlv + 7)* 8;

        return origin + Mathf.CeilToInt(origin * mGameKnoData.dmgAdded * 0.01f);
    }
    #endregion

    /*  数据构造  */
    public class GameKnoData
    {
        /// <summary>
        /// Only level, current exp and next learn time are inputs; every other field comes from the
        /// level through DataManager. A level change is therefore made by building a new instance.
        /// </summary>
        public int level;
        public long curExp;
        public long maxExp;
        public float dmgAdded;
        public long salary;  //每小时
        public long nextLearnTime;
        public long addExp;
        public GameKnoData(KnoFileData data)
        {
            level = data.mKnoLevel;
            curExp = data.mCurExp;
            maxExp = DataManager.instance.GetUpExpByLevel(level);
            dmgAdded = DataManager.instance.GetDmgAddedByLevel(level);
            salary = DataManager.instance.GetSalaryByLevel(level);
            nextLearnTime = data.mNextLearnTime;
            addExp = DataManager.instance.GetLearnExpByLevel(level);
        }

        public GameKnoData(int lv, long ce, long nextTime)
        {
            level = lv;
            curExp = ce;
            maxExp = DataManager.instance.GetUpExpByLevel(level);
            dmgAdded = DataManager.instance.GetDmgAddedByLevel(level);
            salary = DataManager.instance.GetSalaryByLevel(level);
            nextLearnTime = nextTime;
            addExp = DataManager.instance.GetLearnExpByLevel(level);
        }
    }

    public class GameTecData
    {
        /// <summary>
        /// Each tech level is paired with the price of its next upgrade, worked out from that
        /// level.
        /// </summary>
        public int frameLevel;
        public long frameCost;
        public int autoLevel;
        public long autoCost;
        public int costLevel;
        public long costCost;
        public GameTecData(TecFileData data)
        {
            frameLevel = data.mFrameLevel;
            frameCost = DataManager.instance.GetFrameCostByLevel(frameLevel);
            autoLevel = data.mAutoLevel;
            autoCost = DataManager.instance.GetAutoCostByLevel(autoLevel);
            costLevel = data.mCostLevel;
            costCost = DataManager.instance.GetCostCostByLevel(costLevel);
        }

    }
    /// <summary>
    /// JsonUtility serialises the public fields of these classes, so they make up the save JSON.
    /// </summary>
    [System.Serializable]
    public class GameFileData
    {
        public long mMoney;
        public int mDungLevel;
        public long mNextSalaryTime;
        public List<int> mBagsLevel;
        public List<long> mSalary; //发工资时，知识数
        public KnoFileData mKData;
        public TecFileData mTData;
    }

    [System.Serializable]
    public class KnoFileData
    {
        public int mKnoLevel;
        public long mCurExp;
        public long mNextLearnTime;
    }

    [System.Serializable]
    public class TecFileData
    {
        public int mFrameLevel;
        public int mAutoLevel;
        public int mCostLevel;
    }
}
