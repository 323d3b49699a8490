/*
 * Starts the game. Start fits the canvas scaler to the screen, gives the effect and sound managers
 * their load and release methods, and gives the UI manager its mask tween and layer roots. It then
 * waits 0.1 s, keeps this object across scenes and starts the data load. When the data is ready,
 * OnInited loads settings and opens the main window and the start popup, so the UI manager must be
 * set up before then.
 */
using Zalvinix.Common.Sound;
using Zalvinix.Common.Tween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zalvinix.Common.Resource;
/// <summary>
/// 游戏主逻辑,负责游戏内容初始化
/// </summary>
public class GameMain : MonoBehaviour
{
    #region UI root
    /// <summary>
    /// 全屏处理
    /// </summary>
    [Header("UI")]
    [SerializeField]
    private TweenComponent m_MaskTween;

    /// <summary>
    /// 窗口层级
    /// </summary>
    [SerializeField]
    private RectTransform m_WindowRoot;

    /// <summary>
    /// 弹出层级
    /// </summary>
    [SerializeField]
    private RectTransform m_PopupRoot;

    /// <summary>
    /// 提示层级
    /// </summary>
    [SerializeField]
    private RectTransform m_ToastRoot;
    /// <summary>
    /// 分辨率
    /// </summary>
    [SerializeField]
    private CanvasScaler m_CanvasScaler;
    #endregion

    private ResourcesHolder mAudioResHolder = new ResourcesHolder();

    private string mPurchaseGameId;
    // Use this for initialization
    IEnumerator Start()
    {
        InitCanvasScaler();
        //游戏初始化

        Zalvinix.Common.Effects.EffectManager.instance.Init(LoadEffect, UnloadEffect);

        Zalvinix.SweetBall.SoundManager.instance.Init(LoadAudioClip, ReleaseAudioClip);

        // UI管理
        UIManager.instance.Init(m_MaskTween, m_WindowRoot, m_PopupRoot, m_ToastRoot);

        yield return new WaitForSeconds(0.1f);
        DontDestroyOnLoad(this);
        GameDatas.instance.Init(OnInited);
    }

    /// <summary>
    /// 数据被加载时
    /// </summary>
    private void OnInited()
    {
        // 设置初始化
        SettingManager.instance.LoadSetting();

        // 打开主窗口
        UIManager.instance.ShowWindow("MianWindow");

        //打开进入动画
        UIManager.instance.ShowPopup("UIStartPopup");
    }

    /// <summary>
    /// 进入游戏
    /// </summary>
    private void OnEnterGame()
    {
    }
   

    #region 屏幕分辨方式
    private void InitCanvasScaler()
    {
        float rx = m_CanvasScaler.referenceResolution.x;
        float ry = m_CanvasScaler.referenceResolution.y;

        // Compares aspect ratios without dividing. With reference 720x1280 on a 1080x2400 screen,
        // 2400*720 = 1728000 > 1080*1280 = 1382400, so the screen is relatively taller and width
        // is matched (0). A 1536x2048 screen gives 1474560 < 1966080 and matches height (1).
        if (Screen.height * rx > Screen.width * ry)
        {
            m_CanvasScaler.matchWidthOrHeight = 0;
        }
        else
        {
            m_CanvasScaler.matchWidthOrHeight = 1;
        }
    }
    #endregion

    #region 特效处理
    private void LoadEffect(string effect, bool active, Zalvinix.Common.Effects.EffectManager.EffectLoadedDelegate callback)
    {
        // 编辑器模式下，直接加载
        GameObject effectObj = Resources.Load<GameObject>("Effect/" + effect);
        // The callback runs in both branches, with null when the Effect prefab is missing, so the
        // manager always gets an answer.
        if (effectObj == null)
        {
            callback(effect, null);
            Debug.LogError("  Fail to load effect Effect :" + effect);
            return;
        }
        GameObject effectInstance = GameObject.Instantiate(effectObj);
        effectInstance.SetActive(active);
        callback(effect, effectInstance);
    }

    private void UnloadEffect(GameObject effect)
    {
        if (effect != null)
        {
            GameObject.Destroy(effect);
        }
    }
    #endregion

    #region 声音处理
    private void LoadAudioClip(string folder, string sfx, SoundManagerBase.AudioLoadedDelegate callback)
    {
        // Loading and releasing both go through the same mAudioResHolder.
        mAudioResHolder.GetResources<AudioClip>(folder, sfx, (AudioClip clip)=> {

            callback.Invoke(clip);
        });
    }

    private void ReleaseAudioClip(AudioClip clip)
    {

        mAudioResHolder.ReleaseInstance<AudioClip>(clip);
    }
    #endregion

    void OnApplicationPause(bool pause)
    {
    }

    void OnApplicationQuit()
    {
    }
}
