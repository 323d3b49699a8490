/*
 * Runs a random find-event loop. The find button starts a 3–5 second search, and when it ends
 * CheckEvent opens either a multiple-choice question or a reward event. Pending knowledge and
 * money rewards sit in mEventK and mEventM until OnAddAward grants and clears them. The isEvent
 * flag and mFindTimes together block a new search while one is counting down or an event is open.
 * Both the award path and the wrong-answer path show the find button again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zalvinix.SweetBall;

public class EvePartPanel : MonoBehaviour {
    [SerializeField] private GameObject _objTip;
    [SerializeField] private Button _btnFind;
    [SerializeField] private Button _btnOk;
    [SerializeField] private Image _imgBg;
    [SerializeField] private Zalvinix.Common.Tween.TweenComponent _tweenEvent;
    [SerializeField] private Zalvinix.Common.Tween.TweenComponent _tweenAnswer;


    [SerializeField] private Text _textEvent1;
    [SerializeField] private Text _textEvent2;

    [SerializeField] private Text _txtAnswerDesc;
    [SerializeField] private Text _txtAnswer1;
    [SerializeField] private Text _txtAnswer2;
    [SerializeField] private Text _txtAnswer3;
    [SerializeField] private Text _txtAnswer4;
    [SerializeField] private Button _btnAnswer1;
    [SerializeField] private Button _btnAnswer2;
    [SerializeField] private Button _btnAnswer3;
    [SerializeField] private Button _btnAnswer4;

    [SerializeField] private List<Sprite> _listSprites;
    
    /// <summary>
    /// Search countdown in seconds; a value above zero means a search is running.
    /// </summary>
    private float mFindTimes = 0;
    private bool isEvent;
    private long mEventK;
    private long mEventM;
    /// <summary>
    /// Button number, 1 to 4, that holds the correct answer for the open question.
    /// </summary>
    private int mLastIndex = 0;

	// Use this for initialization
	void Start () {
        _btnFind.onClick.AddListener(OnClickFind);
        _btnOk.onClick.AddListener(OnClickOk);
        _btnAnswer1.onClick.AddListener(OnClickSelect1);
        _btnAnswer2.onClick.AddListener(OnClickSelect2);
        _btnAnswer3.onClick.AddListener(OnClickSelect3);
        _btnAnswer4.onClick.AddListener(OnClickSelect4);
	}

    void FixedUpdate() {
        CheckFindTime();
    }

    private void CheckFindTime() {
        if (mFindTimes <= 0)
        {
            return;
        }
        mFindTimes -= Time.fixedDeltaTime;
        if (mFindTimes <= 0) {
            CheckEvent();
            _objTip.SetActive(false);
        }
    }

    private void CheckEvent() {
        isEvent = true;
        // val is an int from 0 to 9999. Above 3000 (7000 of the 10000 values) gives a question,
        // 2001–3000 the first knowledge event, 1001–2000 the money event, and 0–1000 the second
        // knowledge event.
        int val = Random.Range(0, 1000 * 10);
        // Pending rewards are cleared first, so a question never carries over an amount from an
        // earlier event.
        mEventK = 0;
        mEventM = 0;
        if (val > 30 * 100)
        {
            _tweenAnswer.PlayTween(0, null);
            QuestionData data = GameDatas.instance.GetQuestionRandom();
            if (data == null) {
                // With no question available, the method returns before any answer text is set and
                // before the popup sound plays.
                isEvent = false;
                Debug.LogError(" can not find question ");
                return;
            }
            // Only questions whose correct option is select1 are shuffled: select1 is swapped into
            // a random slot from 1 to 4, since the int Random.Range excludes 5. Other questions
            // keep their order and use data.answer directly. Example: answer 1 with selectIndex 3
            // puts select1 on button 3 and select3 on button 1, so mLastIndex becomes 3.
            int selectIndex = data.answer != 1? 1: Random.Range(1, 5);
            _txtAnswerDesc.text = data.title;

            switch (selectIndex)
            {
                case 1:
                    _txtAnswer1.text = data.select1;
                    _txtAnswer2.text = data.select2;
                    _txtAnswer3.text = data.select3;
                    _txtAnswer4.text = data.select4;
                    break;
                case 2:
                    _txtAnswer1.text = data.select2;
                    _txtAnswer2.text = data.select1;
                    _txtAnswer3.text = data.select3;
                    _txtAnswer4.text = data.select4;
                    break;
                case 3:
                    _txtAnswer1.text = data.select3;
                    _txtAnswer2.text = data.select2;
                    _txtAnswer3.text = data.select1;
                    _txtAnswer4.text = data.select4;
                    break;
                case 4:
                    _txtAnswer1.text = data.select4;
                    _txtAnswer2.text = data.select2;
                    _txtAnswer3.text = data.select3;
                    _txtAnswer4.text = data.select1;
                    break;
            }

            mLastIndex = (data.answer != 1) ? data.answer : selectIndex;
            
        } else {
            _tweenEvent.PlayTween(0, null);

            if (val > 20*100) {
                _imgBg.sprite = _listSprites[0];
                _textEvent1.text = "一本古书";
                mEventK = DataManager.instance.GetEventKno();
                _textEvent2.text = string.Format("{0}知识", mEventK);
            } else if (val > 10*100) {
                _imgBg.sprite = _listSprites[1];
                _textEvent1.text = "群众献爱心";
                mEventM = DataManager.instance.GetEventMoney();
                _textEvent2.text = string.Format("{0}钱", mEventM);
            } else {
                _imgBg.sprite = _listSprites[2];
                _textEvent1.text = "无字天书";
                mEventK = DataManager.instance.GetEventKno();
                _textEvent2.text = string.Format("{0}知识", mEventK);
            }
        }

        SoundManager.instance.PlayAudio("popup", 1f);
    }

    private void OnSelectAnswer(int ans) {
        if (mLastIndex == ans)
        {
            // A correct answer is rewarded with event money only. mEventK is still zero from
            // CheckEvent, so OnAddAward grants just this amount.
            mEventM = DataManager.instance.GetEventMoney();
            UIManager.instance.ShowToast("棒棒棒，回答正确！", 1);
            OnAddAward();
        }
        else
        {
            UIManager.instance.ShowToast("回答错误喽！", 1.2f);
            _btnFind.gameObject.SetActive(true);
            isEvent = false;
            AndroidManager.GetInstance().ShowInsertAD();
        }
        // Tween index 1 is played on both outcomes, pairing with index 0, which was played when
        // the question opened.
        _tweenAnswer.PlayTween(1, null);
    }

    private void OnAddAward() {
        // Each pending reward is zeroed once granted, so a repeated call adds nothing.
        if (mEventK != 0) {
            DataManager.instance.AddKnoExp(mEventK);
            mEventK = 0;
        }

        if (mEventM != 0) {
            DataManager.instance.DropMoney(mEventM);
            mEventM = 0;
        }

        _btnFind.gameObject.SetActive(true);
        isEvent = false;
    }

    public void FlushEventInfo() {
    }

    void OnClickFind() {
        // Ignored while a search is counting down or an event is still open.
        if (mFindTimes > 0 || isEvent) {
            return;
        }
        UmengSDK.Instance.Event("10001");
        _objTip.SetActive(true);
        // Float Random.Range, so the search lasts between 3 and 5 seconds. The button stays hidden
        // until the event is resolved.
        mFindTimes = Random.Range(3, 5.0f);
        _btnFind.gameObject.SetActive(false);
    }

    void OnClickOk() {
        // Event rewards are granted before the event tween is played to close it.
        OnAddAward();
        _tweenEvent.PlayTween(1, null);
    }

    void OnClickSelect1() {
        OnSelectAnswer(1);
    }

    void OnClickSelect2() {
        OnSelectAnswer(2);
    }

    void OnClickSelect3() {
        OnSelectAnswer(3);
    }

    void OnClickSelect4() {
        OnSelectAnswer(4);
    }
}
