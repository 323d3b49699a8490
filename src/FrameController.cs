/*
 * Steps an Image through a sprite array at a fixed interval, optionally resizing it to each
 * sprite. Playback starts in Awake when _AutoPlay is set, or from PlayFrame, which restarts at
 * frame 0 with a completion callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FrameController : MonoBehaviour
{
    [SerializeField]
    private Sprite[] _Sprites;
    [SerializeField]
    private bool _AutoPlay = true;
    [SerializeField]
    private float _ChangeTime = 0.1f;

    //是否轮播 ， 默认不轮播
    [SerializeField]
    private bool _isLoop = false;
    [SerializeField]
    private bool _autoSize = true;

    private bool mPlayState = false;

    private int mIndex = 0;

    private float mCurCalTime = 0;

    private Action mCall = null;

    private Image mImage; 
    // Use this for initialization
    void Awake () {
        mPlayState = _AutoPlay;
        mImage = transform.GetComponent<Image>();
    }
	
	// Update is called once per frame
	void Start () {
	}

    void Update()
    {
        PlayInternal();
    }

    private void PlayInternal()
    {
        if (!mPlayState || null == mImage || _Sprites == null)
            return;

        // 不是轮播时,超过轮播数组长度，结束
        if(mIndex >= _Sprites.Length && !_isLoop)
        {
            if (mCall != null)
            {
                mCall();
            }
            mPlayState = false;
            return;
        }
        if (mCurCalTime <= 0)
        { 
            mCurCalTime = _ChangeTime;
            // 轮播时，超出重头开始
            if (mIndex >= _Sprites.Length)
            {
                mIndex = 0;
            }
            mImage.sprite = _Sprites[mIndex++];

            if (_autoSize)
                mImage.SetNativeSize();
        }
        else
        {
            // Unscaled time, so it keeps playing while Time.timeScale is 0.
            mCurCalTime -= Time.unscaledDeltaTime;
        }
    }

    public void PlayFrame(Action call = null)
    {
        // The interval timer is left as is, so the first frame shows after any remaining wait.
        mIndex = 0 ;
        mPlayState = true;
        mCall = call;
    }
}
