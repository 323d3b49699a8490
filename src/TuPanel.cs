/*
 * Shows a two-page tutorial once, remembered by the PlayerPrefs key _frame_tu. The OK button flips
 * page one to page two. On page two it runs the stored callback, hides the panel and sets the key.
 * After the page switch, the button stays hidden until a 2-second Update timer runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class TuPanel : MonoBehaviour {
    [SerializeField] GameObject _objPart1;
    [SerializeField] GameObject _objPart2;
    [SerializeField] Button _btnOk;

    private System.Action mTuFinished;
    private float mCalTime;

	// Use this for initialization
	void Start () {
        _btnOk.onClick.AddListener(OnClickOk);
	}
	
	// Update is called once per frame
	void Update () {
        CheckShowTime();
	}


    public void CheckTu(System.Action callBack) {
        int first = PlayerPrefs.GetInt("_frame_tu", 0);
        if (first == 1) {
            if (callBack != null) {
                callBack();
            }
            return;
        }

        gameObject.SetActive(true);
        mTuFinished = callBack;
        mCalTime = 2.0f;
        _objPart1.SetActive(true);
        _objPart2.SetActive(false);
    }
    
    void OnClickOk() {
        // Page two is active only after the first press, which tells the two presses apart.
        if (_objPart2.activeInHierarchy) {
            if (mTuFinished != null) {
                mTuFinished();
            }
            gameObject.SetActive(false);
            PlayerPrefs.SetInt("_frame_tu", 1);
            return;
        }
        _objPart2.SetActive(true);
        _objPart1.SetActive(false);
        _btnOk.gameObject.SetActive(false);

        mCalTime = 2.0f;
    }

    void CheckShowTime()
    {
        if (mCalTime <= 0) {
            return;
        }
        
        // Scaled deltaTime in Update, so the timer pauses while the panel is inactive or the time
        // scale is 0.
        mCalTime -= Time.deltaTime;
        if (mCalTime <= 0)
        {
            _btnOk.gameObject.SetActive(true);
        }
    } 

}
