/*
 * Shows knowledge level, experience and bonuses, and gates the learn button behind a cooldown read
 * from nextLearnTime. FlushInfo picks between the ready and cooling states. While cooling,
 * CheckLearnCd counts down a local seconds counter once per second of fixed time. When that
 * counter runs out, it calls FlushInfo again to re-read the real state.
 */
using UnityEngine;
using UnityEngine.UI;

public class KnoPartPanel : MonoBehaviour {
    [SerializeField] private Text _txtLv;
    [SerializeField] private ProgressBar _proBar;
    [SerializeField] private Text _txtExpValue;
    [SerializeField] private Text _txtDmg;
    [SerializeField] private Text _txtSalary;
    [SerializeField] private Button _btnLearn;
    [SerializeField] private Text _txtTip;
    [SerializeField] private Text _txtRest;
    private bool isCding = false;
    private long mCdTime;
    private float mCalTime = 0;

	// Use this for initialization
	void Start () {
        _btnLearn.onClick.AddListener(OnClickLearn);   
	}

    void OnEnable() {
        FlushInfo();
    }

    // Update is called once per frame
    void Update () {
	
	}

    void FixedUpdate() {
        CheckLearnCd();
    }

    public void FlushInfo() {
        DataManager.GameKnoData data = DataManager.instance.GetGameKnoData();
        _txtLv.text = data.level.ToString();
        _txtExpValue.text = string.Format("{0}/{1}", data.curExp, data.maxExp);
        // Float division: a maxExp of 0 gives an infinite or NaN value rather than an exception.
        _proBar.value = data.curExp * 1.0f / data.maxExp;
        _txtDmg.text = string.Format("{0}%", data.dmgAdded);
        _txtSalary.text = string.Format("{0}/小时", StringFormat.instance.GetStringFormatLong(data.salary));
        
        long timeNow = GameController.instance.GetTimeNow();
        if (timeNow >= data.nextLearnTime) {
            _btnLearn.gameObject.SetActive(true);
            _txtTip.text = string.Format("本次学习将增加{0}知识", data.addExp);
            _txtRest.text = "";
            isCding = false;
        } else {
            _btnLearn.gameObject.SetActive(false);
            _txtTip.text = "";
            // mCalTime is reset only when cooling starts, so a refresh in the middle of a cooldown
            // keeps the partial second already counted.
            if (!isCding) {
                isCding = true;
                mCalTime = 0;
                mCdTime = data.nextLearnTime - timeNow + 1;
            }
            // Example: nextLearnTime 100 and now 95 give mCdTime 6, which is shown as 6 seconds.
            mCdTime = data.nextLearnTime - timeNow + 1;
            FlushRestTime();
        }
    }

    void OnClickLearn() {
        DataManager.instance.SetLearnTimes(1);
        FlushInfo();
    }

    void CheckLearnCd() {
        if (!isCding) {
            return;
        }

        mCalTime += Time.fixedDeltaTime;
        // At most one second is used per tick. Subtracting 1 instead of zeroing keeps the leftover
        // fraction.
        if (mCalTime > 1) {
            --mCdTime;
            --mCalTime;
            if (mCdTime <= 0) {
                FlushInfo();
            } else {
                FlushRestTime();
            }
        }
    }

    void FlushRestTime() {
        _txtRest.text = string.Format("休息时间还有:{0}秒", mCdTime);
    }
}
