/*
 * Plays named sprite sequences on an Image. PlayAction picks the first FrameAction whose name
 * matches and resets the frame index. Update then swaps overrideSprite frame by frame and resizes
 * the Image to each sprite. A looping action wraps around; a one-shot action calls its callback
 * once and then keeps its last frame.
 */
using Zalvinix.Common.Effects;
using Zalvinix.SweetBall;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
[System.Serializable]
public class FrameAction
{
    public string _actionName;
    public List<Sprite> _sprites;
    public float _frameTime = 0.1f;
}
public class FrameActionController : MonoBehaviour
{
    [SerializeField]
    private FrameAction[] _frameActions;

    private FrameAction mCurAction = null;

    private int mIndex = 0;

    private float mCurCalTime = 0;

    private Action mCall = null;

    private bool mLoop = false;

    private Image mImage = null;
	// Use this for initialization
	void Start () {

        mImage = transform.GetComponent<Image>();
    }
	
	// Update is called once per frame
	void Update () {
        PlayInternal();
	}

    void PlayInternal()
    {
        if(mCurAction==null || mCurAction._sprites == null)
        {
            return;
        }

        // Past the end, a loop restarts by showing frame 0 once the last frame's time is up, while a
        // one-shot calls mCall once and then returns here every Update without changing the sprite.
        if(mIndex>=mCurAction._sprites.Count && (!mLoop || mCurCalTime <= 0))
        {
            if(mLoop)
            {
                mIndex = 0;
                mCurCalTime = mCurAction._frameTime;
                var sColor = mImage.color;
                mImage.overrideSprite = mCurAction._sprites[mIndex++];
                mImage.SetNativeSize();
                mImage.color = sColor;
            }
            else
            {
                if(mCall!=null)
                {
                    mCall();
                    mCall = null;
                }
            }
            return;
        }

        if(mCurCalTime<=0)
        {
            mCurCalTime = mCurAction._frameTime;
            var sColor = mImage.color;
            mImage.overrideSprite = mCurAction._sprites[mIndex++];
            mImage.SetNativeSize();
            mImage.color = sColor ;
        }
        else
        {
            // Scaled time, so the animation halts while Time.timeScale is 0.
            mCurCalTime -= Time.deltaTime;
        }
    }
    public void PlayAction(string actName, bool loop, Action act)
    {
        if(_frameActions==null)
        {
            return;
        }

        for(int i=0,count = _frameActions.Length;i <count; ++i)
        {
            if(_frameActions[i]==null)
            {
                continue;
            }

            // mCurCalTime is not reset, so the new action's first frame waits for any time left on
            // the previous frame; an unknown name leaves the current action playing.
            if(_frameActions[i]._actionName== actName)
            {
                mCurAction = _frameActions[i];
                mLoop = loop;
                mCall = act;
                mIndex = 0;
                return;
            }
        }
    }
}
