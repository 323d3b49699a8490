/*
 * Runs the battle flow of one dungeon of five enemies and acts as a singleton hub for enemies,
 * items and UI. EnterDung resets the scene and the counter and shows the first enemy. LoadEnemy
 * spawns a random enemy in enemyShow state, and that enemy's entry callback switches the state to
 * battle. A kill calls BattleResult, which either scrolls the scene for two seconds and loads the
 * next enemy or ends the dungeon. curBattleState gates damage and the infection timers in EnemyBase.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalvinix.SweetBall;
using Zalvinix.Common.Resource;

public class GameController : MonoBehaviour
{
    [SerializeField]
    private Transform _boomRoot;
    [SerializeField]
    private Transform _enemyRoot;
    [SerializeField]
    private Transform _sceneRoot;
    [SerializeField]
    private BattleMenu _scriptMenu;
    [SerializeField]
    private Text _txtMoney;
    [SerializeField]
    private Text _txtDung;
    [SerializeField]
    private Text _txtAjax;
    [SerializeField]
    private TuPanel _scrTu;

    public const int EnemyCount = 5;
    public static GameController instance;
    public battleState curBattleState
    { get; private set; }

    private int mLastCount = 0;
    private float mMoveTime = 0f;

    private void Awake()
    {
        // Set in Awake so that other objects can use it from their Start and in later calls.
        instance = this;
        AndroidManager.GetInstance().ShowBannerAd();
    }

    // Start is called before the first frame update
    void Start()
    {
        SoundManager.instance.PlayMusic("battle_music");
        // The dungeon starts only when the TuPanel check calls back.
        _scrTu.CheckTu(()=>
        {
            EnterDung(DataManager.instance.GetDungLevel());
        }
        );
        FlushMoneyUI();
        FlushDungUI();
        FlushMaxAjax();
    }

    // Update is called once per frame
    void Update()
    {
        CheckMoveState();
    }

    public Transform GetBoomRoot()
    {
        return _boomRoot;
    }

    public Transform GetEnemyRoot()
    {
        return _enemyRoot;
    }

    public void FlushMoneyUI()
    {
        long tmp = DataManager.instance.GetMoney();
        _txtMoney.text = StringFormat.instance.GetStringFormatLong(tmp);
    }

    public void FlushDungUI()
    {
        _txtDung.text = string.Format("第{0}关", DataManager.instance.GetDungLevel());
    }

    public void FlushMaxAjax()
    {
        // Shows 1 when no BagManager exists yet.
        _txtAjax.text = string.Format("{0}级", BagManager.instance == null ? 1 : BagManager.instance.maxLevel);
    }

    public void ShowDmgUI(long dmg)
    {
        ResourceLoadManager.instance.GetDmgItem(go =>
        {
            go.transform.SetParent(_enemyRoot);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            DmgItem tmpDmg = go.GetComponent<DmgItem>();
            tmpDmg.SetDmgFx(dmg);
        }
        );
    }

    public long GetTimeNow()
    {
        System.DateTime staTime = new System.DateTime(1970, 1, 1);
        // Seconds since 1970 by the local clock.
        System.TimeSpan tmp = System.DateTime.Parse(System.DateTime.Now.ToString()) - staTime;
        return tmp.Ticks / System.TimeSpan.TicksPerSecond;
    }

    public string GetTimeFormat(long time, string format)
    {
        // Counts the seconds from 1970 with no time-zone conversion.
        System.DateTime tmp = System.DateTime.Parse("1970-01-01 00:00:00").AddSeconds(time);
        return tmp.ToString(format);
    }

    public void EnterDung(int lv)
    {
        UmengSDK.Instance.StartLevel(lv);

        _sceneRoot.transform.localPosition = Vector3.zero;
        // GetNextEnemy lowers this from 5 to 4 for the first enemy, so the first enemy always
        // loads.
        mLastCount = EnemyCount;
        if (GetNextEnemy() == (int)battleResult.next)
        {
            _scriptMenu.PlayStartTween(LoadEnemy);
        }
        else
        {
            DungResult(true);
        }

        FlushDungUI();
    }

    public void EnterBattle()
    {
        curBattleState = battleState.battle;
    }

    public void BattleResult(bool complete)
    {
        if (complete)
        {
            if (GetNextEnemy() == (int)battleResult.next)
            {
                curBattleState = battleState.move;
                MoveScene();
            }
            else
            {
                DungResult(true);
            }
        }
        else
        {
            DungResult(false);
        }
    }

    public void LoadEnemy()
    {
        curBattleState = battleState.enemyShow;
        // Integer Random.Range excludes 8, so it picks a prefab from Enemy1 to Enemy7.
        int tmpIndex = Random.Range(1, 8);
        ResourceLoadManager.instance.GetEnemy("Prefab/Enemy/Enemy" + tmpIndex, go =>
        {
            go.transform.SetParent(_enemyRoot);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            // hpRate is 0.2 times the number of enemies spawned so far, including this one: it
            // runs 0.2, 0.4, 0.6, 0.8, then 1.0 as mLastCount goes from 4 to 0.
            go.GetComponent<EnemyBase>().InitEnemyData(()=>
            {
                curBattleState = battleState.battle;
            },0.2f * (EnemyCount - mLastCount));
        }
        );
    }

    /// <summary>
    /// Consumes one remaining enemy and reports next; once the count is 0 it returns 0 and leaves
    /// the count unchanged.
    /// </summary>
    private int GetNextEnemy()
    {
        int result = 0;
        if (mLastCount > 0)
        {
            mLastCount--;
            result = (int)battleResult.next;
        }
        return result;
    }

    private void DungResult(bool complete)
    {
        // End state stops the infection timers and Damage.
        curBattleState = battleState.end;

        if (complete)
        {
            DataManager.instance.DropMoney(DataManager.instance.GetDungDropByLevel());

            DataManager.instance.SetDungComplete();
        }
        else
        {
            UmengSDK.Instance.FailLevel(DataManager.instance.GetDungLevel());
        }
        _scriptMenu.ShowResult(complete ? 1 : -1);
    }

    private void MoveScene()
    {
        mMoveTime = 2f;
    }

    private void CheckMoveState()
    {
        if(mMoveTime <= 0f)
        {
            return;
        }

        Vector3 tmpPos = _sceneRoot.transform.localPosition;
        mMoveTime -= Time.deltaTime;
        // Scrolls the scene left at 150 units per second, about 300 units over the two seconds;
        // EnterDung resets it to the origin.
        _sceneRoot.transform.localPosition = new Vector3(tmpPos.x - (Time.deltaTime * 150), tmpPos.y, tmpPos.z);

        // LoadEnemy runs once, on the frame the timer crosses zero.
        if(mMoveTime <= 0f)
        {
            LoadEnemy();
        }
    }
}
