/*
 * Reveals a Text component's starting content one character at a time, then fades it with
 * TweenComponent and calls a completion callback. Start captures and clears the text, StartEffect
 * either begins the reveal or calls back at once, and Update moves the reveal forward. After one
 * full reveal, a PlayerPrefs flag makes later calls skip straight to the callback.
 */
using Zalvinix.Common.Tween;
using Zalvinix.SweetBall;
using UnityEngine;
using UnityEngine.UI;

public class TypewriterEffect : MonoBehaviour
{
    /// <summary>
    /// Used as the delay in seconds between characters. Start overwrites it with 0.16, so Inspector
    /// values don't take effect.
    /// </summary>
    public float charsPerSecond = 0.16f;
    public bool isOpen;
    private string words;
    private bool isActive = false;
    private float timer = 0f;
    // Reference to Text component. Automatically finds them from attached gameObject.
    private Text myText;

    private int currentPos;
    private TweenComponent mTweenAlpha;

    private System.Action mFinished;
    void Start()
    {
        timer = 0f;
        charsPerSecond = 0.16f;
        myText = GetComponent<Text>();
        words = myText.text;
        myText.text = "";

        mTweenAlpha = transform.GetComponent<TweenComponent>();
    }

    void Update()
    {
        OnStartWriter();
    }

    public void StartEffect(System.Action call)
    {
        int show_count = PlayerPrefs.GetInt("_type_desc", 0);
        // Reveals only when isOpen is set and the _type_desc flag is still 0; otherwise the
        // callback runs straight away.
        if (isOpen && show_count == 0)
        {
            SoundManager.instance.PlayAudio("typetext");
            mFinished = call;
            isActive = true;
        }
        else
        {
            call?.Invoke();
        }
    }
    private void OnStartWriter()
    {
        if (isActive)
        {
            timer += Time.deltaTime;

            if (timer >= charsPerSecond)
            {
                timer = 0f;
                currentPos++;
                // Each tick shows one more character, clamped to the text length.
                myText.text = words.Substring(0, currentPos > words.Length ? words.Length : currentPos);
                if (currentPos >= words.Length)
                {
                    OnFinish();
                }
            }
        }
    }
    private void OnFinish()
    {
        isActive = false;
        Debug.Log(" ------------------- ");
        // The wrap-up runs in the tween's callback: the caller is notified, the counters are
        // reset, the full text is restored, and the flag is saved so the effect does not replay.
        mTweenAlpha.PlayTween(0, () => {
            mFinished?.Invoke();
            timer = 0;
            currentPos = 0;
            myText.text = words;
            PlayerPrefs.SetInt("_type_desc", 1);
        });
    }
}
