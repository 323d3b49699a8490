/*
 * Bridges the game to the Android activity through one persistent AndroidManager object. Create or
 * GetInstance finds or builds that object, Awake stores it and asks the current activity to run
 * sdkInit, and every later request is a Call on that activity object. Answers come back through
 * string-parameter methods on this class, such as FinishVideoCallBack, WatchVideoCallback and
 * PaymentSuccess. These turn the text "true" into a bool and pass it to the handler stored when
 * the request was made, so each request stores its handler before making the native call.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AndroidManager : MonoBehaviour
{
    /// <summary>
    /// Cached component; Awake overwrites it with whichever instance awoke last, so that is the one
    /// returned.
    /// </summary>
    static AndroidManager m_Instance;
    /// <summary>
    /// Android activity read from UnityPlayer.currentActivity; every native call below uses it
    /// without a null check, so they all rely on InitData having found it.
    /// </summary>
    private AndroidJavaObject m_JavaObject;
    private AndroidJavaObject mAdObject;
    public UnityAction VideoIsNotReady;

    //--------
    static string payID;
    /// <summary>
    /// Static handlers keep only the latest request's callback and are never cleared after use, so
    /// a repeated native answer runs the same handler again and a newer request replaces an older
    /// one still waiting.
    /// </summary>
    static Action<bool> VideoNeedDownloadCallBack;
    static Action<bool> VideoAdsCallBack;
    static Action<bool> VideoAdsReadyCallBack;
    static Action<string> PaymentCallBack;


    /// <summary>
    /// Lookup order is the cached instance, then a scene object named AndroidManager, then a copy
    /// of the MobileManager/AndroidManager prefab from Resources. Instantiate runs Awake at once,
    /// which already sets m_Instance and starts the SDK; the assignment afterwards stores the same
    /// component.
    /// </summary>
    public static AndroidManager Create()
    {
        if (m_Instance == null)
        {
            GameObject go = GameObject.Find("AndroidManager");
            if (go != null)
            {
                m_Instance = go.GetComponent<AndroidManager>();
            }
        }

        if (m_Instance == null)
        {
            AndroidManager mAndroid = Instantiate(Resources.Load<AndroidManager>("MobileManager/AndroidManager"));
            // The name is the same string handed to the native layer next to callback method names
            // such as FinishVideoCallBack, so it has to stay AndroidManager.
            mAndroid.name = "AndroidManager";
            m_Instance = mAndroid.GetComponent<AndroidManager>();
        }
        Debug.Log("  Init SDK  ");
        return m_Instance;
    }

    /// <summary>
    /// Same lookup and creation path as Create.
    /// </summary>
    public static AndroidManager GetInstance()
    {

        if (m_Instance == null)
        {
            GameObject go = GameObject.Find("AndroidManager");
            if (go != null)
            {
                m_Instance = go.GetComponent<AndroidManager>();
            }
        }

        if (m_Instance == null)
        {
            AndroidManager mAndroid = Instantiate(Resources.Load<AndroidManager>("MobileManager/AndroidManager"));
            mAndroid.name = "AndroidManager";
            m_Instance = mAndroid.GetComponent<AndroidManager>();
        }
        Debug.Log("  Init SDK ");
        return m_Instance;
    }
    void Awake()
    {

        m_Instance = this;
        // Keeps the bridge alive across scene loads so its callback methods stay available after
        // scene changes.
        DontDestroyOnLoad(this);
        InitData();
    }

    void InitData()
    {
        // sdkInit receives the string AndroidManager, the same name this GameObject is given.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        if (jc != null)
        {
            m_JavaObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }
        if (m_JavaObject != null)
        {
            m_JavaObject.Call("sdkInit", "AndroidManager");
        }
    }

    public void SetQuit()
    {
        Debug.Log("  exit SDK ");
        m_JavaObject.Call("sdkQuit");
    }

    public void doPay()
    {
    }

    /// <summary>
    /// The text argument is ignored; receiving this call quits the application.
    /// </summary>
    public void unityQuit(string str)
    {
        Application.Quit();
    }

    public void paySuccess(string str)
    {
    }

    public void payFail(string str)
    {
    }

    public void payCancel(string str)
    {
    }

    #region 测试


    public void ShowBannerAd()
    {
        m_JavaObject.Call("ShowBanner", "YOUR_BANNER_AD_ID");
    }
    public void ShowFetchSplashAD()
    {
        m_JavaObject.Call("ShowFetchSplashAD", "YOUR_SPLASH_AD_ID");
    }
    public void ShowInsertAD()
    {
        m_JavaObject.Call("ShowInsert", "YOUR_INTERSTITIAL_AD_ID");
    }
    Action<bool> mVideoCall;
    public void ShowVideoAD(Action<bool> callback)
    {
        // Only one pending handler is kept: a second ShowVideoAD before the answer replaces the
        // first, and the first then never hears back.
        mVideoCall = callback;
        m_JavaObject.Call("ShowVideo", "YOUR_REWARDED_VIDEO_AD_ID", "AndroidManager", "FinishVideoCallBack");
    }

    /// <summary>
    /// Answer for ShowVideo, which names this method; only the exact text "true" counts as success,
    /// anything else reports false, and the handler is dropped after one use so a duplicate answer
    /// does nothing.
    /// </summary>
    public void FinishVideoCallBack(string str)
    {
        if (mVideoCall == null)
            return;
        mVideoCall(str == "true");
        mVideoCall = null;
    }

    Action<bool> mVideoReadyState;
    public void VideoAdsIsReady(Action<bool> callback)
    {
        mVideoReadyState = callback;
        // Passes the method name VideoReadyStateCall but no object name, unlike ShowVideo.
        m_JavaObject.Call("ShowVideoAd", "YOUR_VIDEO_AD_KEY", "VideoReadyStateCall");
    }

    public void VideoReadyStateCall(string str)
    {
        if (mVideoReadyState == null)
            return;
        mVideoReadyState(str == "true");
        mVideoReadyState = null;
    }
    #endregion
    #region Push 
    private int m_PushIndex;

    private string m_PushText;
    /// <summary>
    /// Skips the native call when the text equals the one last sent in this session. Otherwise the
    /// stored Push counter cycles 1 to 4 and is saved: a stored 4 becomes 0 and then 1, and a
    /// stored 2 becomes 3. Only the text goes to GetPushText.
    /// </summary>
    public void Push(string push)
    {
        if (m_PushText == push)
            return;

        m_PushIndex = PlayerPrefs.GetInt("Push");

        if (m_PushIndex >= 4)
            m_PushIndex = 0;
        m_PushText = push;
        m_PushIndex++;
        PlayerPrefs.SetInt("Push", m_PushIndex);
        PlayerPrefs.Save();
        m_JavaObject.Call("GetPushText", m_PushText);
    }
    #endregion

    #region SDK 3.1 API
    /// <summary>
    /// 事件打点
    /// type:event 类型      (用户自定义)
    /// source：打点全局分类 (用户自定义)
    /// remark：备注
    /// number：备注数值
    /// </summary>
    public void CheckPoint(string type, string source, string remark, string number)
    {
        m_JavaObject.Call("CheckPoint", type, source, remark, number);
    }
    /// <summary>
    /// 当前关卡状态
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="state">State.</param>
    public void LevelState(string level, string state)
    {
        m_JavaObject.Call("LevelState", level, state);
    }
    /// <summary>
    /// EventLabel
    /// </summary>
    /// <param name="eventID">Event I.</param>
    /// <param name="label">Label.</param>
    public void EventLabel(string eventID, string label)
    {
        m_JavaObject.Call("EventLabel",eventID,label);
    }
    /// <summary>
    /// EventMap
    /// </summary>
    /// <param name="eventID">Event I.</param>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public void EventMap(string eventID, string key, string value)
    {
        m_JavaObject.Call("EventMap", eventID, key, value);
    }
    /// <summary>
    /// Events the map value.
    /// </summary>
    /// <param name="eventID">Event I.</param>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    /// <param name="duration">Duration.</param>
    public void EventMapValue(string eventID, string key, string value, int duration)
    {
        m_JavaObject.Call("EventMapValue", eventID, key, value,duration);
    }
    public void ShowIntersAds()
    {
        // Every ShowAds request carries a method name for the answer (empty when none is
        // expected), a numeric code as a string, and an extra argument; each wrapper here fixes
        // its own code.
        m_JavaObject.Call("ShowAds", "", "2", "");
    }
    public void ShowBanner()
    {
        m_JavaObject.Call("ShowAds", "", "15", "");
    }
    public void CloseBanner()
    {
        m_JavaObject.Call("ShowAds", "", "16", "");
    }
    public void NoAds(bool isNoAds)
    {
        if (isNoAds)
        {
            // The flag travels as the string "true" or "false", not as a Java boolean.
            m_JavaObject.Call("ShowAds", "", "18", "true");
        }
        else
        {
            m_JavaObject.Call("ShowAds", "", "18", "false");
        }
    }

    public void CheckRunTime(string tip, float playTime)
    {
        // Example: tip "load" with 1.23456 gives "---->>>> load -->> 1.235", rounded to three
        // decimals.
        string content = "---->>>> " + tip + " -->> " + playTime.ToString("0.000");
        m_JavaObject.Call("CheckRunTime",content);
    }

    public void VideoAdsIsNeedToDownload(Action<bool> callback)
    {
        VideoNeedDownloadCallBack = callback;
        // The first argument names the method that receives the answer, VideoNeedDownload.
        m_JavaObject.Call("ShowAds", "VideoNeedDownload", "17", "");
    }

    public void VideoNeedDownload(string finish)
    {
        if (VideoNeedDownloadCallBack != null)
        {
            VideoNeedDownloadCallBack(finish == "true");
        }
    }
    /// <summary>
    /// 显示推荐面通知
    /// </summary>
    public void ShowMoreGamesAds()
    {
        m_JavaObject.Call("ShowAds", "", "5", "");
    }
    /// <summary>
    /// 用Android Log打印信息，方便运营后台查看测试
    /// </summary>
    /// <param name="log">Log.</param>
    public void ShowLog(string log)
    {
        m_JavaObject.Call("ShowLog", log);
    }
    /// <summary>
    /// 视频是否准备好了 并进行回调
    /// </summary>
    /// <param name="showType"></param>
    /// <param name="callback"></param>
    public void VideoAdsIsReady(string showType, Action<bool> callback)
    {
        // Replacing the static handler means two overlapping readiness checks both answer into the
        // later one.
        VideoAdsReadyCallBack = callback;
        m_JavaObject.Call("ShowAds", "VideoAdsIsReadyCallback", "8", showType);
    }

    /// <summary>
    ///  通过 “then no” sdk 动态下载方式 播放视频广告
    /// </summary>
    /// <param name="showType"></param>
    /// <param name="callback"></param>
    public void ShowVideoAds_Down(string showType,Action<bool> callback)
    {
        // Readiness is asked first with code 8 and answered through VideoAdsIsReadyCallback. Only
        // a true answer stores the handler and requests playback with code 14, answered through
        // WatchVideoCallback. A false answer raises VideoIsNotReady instead, and the handler is
        // never called.
        VideoAdsIsReady(showType, (ready) => {
            if (ready)
            {
                VideoAdsCallBack = callback;
                m_JavaObject.Call("ShowAds", "WatchVideoCallback", "14", showType);
            }
            else
            {
                if (VideoIsNotReady != null)
                {
                    VideoIsNotReady();
                }
            }
        });
    }

    public void VideoAdsIsReadyCallback(string finish)
    {
        if (VideoAdsReadyCallBack != null)
        {
            VideoAdsReadyCallBack(finish == "true");
        }
    }

    /// <summary>
    /// 原版 播放视频广告
    /// </summary>
    /// <param name="showType"></param>
    /// <param name="callback"></param>
    public void ShowVideoAds(string showType, Action<bool> callback)
    {

        // Same two-step flow as ShowVideoAds_Down, but playback uses code 7.
        VideoAdsIsReady(showType, (ready) => {
            if (ready)
            {
                VideoAdsCallBack = callback;
                m_JavaObject.Call("ShowAds", "WatchVideoCallback", "7", showType);
            }
            else
            {
                if (VideoIsNotReady!=null)
                {
                    VideoIsNotReady();
                }
            }
        });
    }

    public void WatchVideoCallback(string finish)
    {
        if (VideoAdsCallBack != null)
        {
            VideoAdsCallBack(finish == "true");
        }
    }

    /// <summary>
    /// Success and failure share one handler: PaymentSuccess passes the item id and PaymentFail
    /// passes an empty string, so callers tell them apart by an empty result; the failure text is
    /// dropped.
    /// </summary>
    public void Payment(string itemID, Action<string> callback)
    {
        PaymentCallBack = callback;
        m_JavaObject.Call("Payment", itemID);
    }

    public void PaymentSuccess(string itemID)
    {
        if (PaymentCallBack != null)
            PaymentCallBack(itemID);
    }
    public void PaymentFail(string fail)
    {
        if (PaymentCallBack != null)
            PaymentCallBack("");
    } 

    /// <summary>
    /// 调起应用宝ratePage!
    /// </summary>
    public void ShowRateUs()
    {
        m_JavaObject.Call("ShowAds", "", "20", "");
    }

    #endregion
    #region 判断通知是否来自本地
    /// <summary>
    /// Reads m_Instance directly, so an AndroidManager must already exist through Create,
    /// GetInstance or Awake.
    /// </summary>
    public static bool CheckNotify()
    {
        return m_Instance.m_JavaObject.Call<bool>("CheckNotifyReceive");
    }
    #endregion
    
}
