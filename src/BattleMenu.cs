/*
 * Shows the battle start banner and the win or lose result, then re-enters the dungeon after a
 * fixed delay. ShowResult arms a 3-second countdown, and FixedUpdate runs it down through
 * CheckLastTime, which calls EnterDung once, on the tick where the countdown crosses zero.
 */
using UnityEngine;
using Zalvinix.Utils;

public class BattleMenu : MonoBehaviour {
    [SerializeField] GameObject  _objStart;
    [SerializeField] GameObject  _objSuccess;
    [SerializeField] GameObject  _objLose;

    bool mFinished;
    float mLastTime;

	// Use this for initialization
	void Start () {
		
	}
	
    void FixedUpdate() {
        CheckLastTime();
    }

    void CheckLastTime() {
        // A countdown at or below zero means idle, so the dungeon is entered only on the crossing
        // tick and not on every later tick.
        if (mLastTime <= 0)
            return;

        mLastTime -= Time.fixedDeltaTime;
        if (mLastTime <= 0) {
            _objSuccess.SetActive(false);
            _objLose.SetActive(false);

            // SetDungComplete has already raised the level after a win.
            int lv = DataManager.instance.GetDungLevel();

            GameController.instance.EnterDung(lv);
        }
    }

    /// <summary>
    /// Only 1 counts as a win. The default 0, or any other value, shows the lose panel and plays
    /// the lose sound.
    /// </summary>
    public void ShowResult(int result = 0) {
        _objSuccess.SetActive(result == 1);
        _objLose.SetActive(!(result == 1));
        string audioKey = result == 1? "victory" : "lose";
        Zalvinix.SweetBall.SoundManager.instance.PlayAudio(audioKey, 1f);
        mLastTime = 3.0f;
        mFinished = result == 1;
    }
    
    public void PlayStartTween(System.Action act) {
        _objStart.SetActive(true);
        // The banner and the act callback share one 2.2-second timer. The start sound is
        // registered separately at 1 second, so it plays while the banner is still shown.
        TimerBase<Timer>.Register(2.2f, () => {
            _objStart.SetActive(false);
            if (act != null) {
                act();
            }
        });

        TimerBase<Timer>.Register(1F, () => {
            Zalvinix.SweetBall.SoundManager.instance.PlayAudio("battle_start", 1f);
        });
    }
}
