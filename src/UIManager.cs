/*
 * Opens windows and popups from their prefabs under the roots given to Init, and shows toasts.
 * One window is open at a time; popups are kept by name, and the mask, when given, shows while a
 * popup is open. A toast is a text under the toast root that goes after its time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zalvinix.Common.Resource;
using Zalvinix.Common.Tween;
using Zalvinix.Utils;

public class UIManager
{
    private static UIManager mInstance;

    public static UIManager instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new UIManager();
            }
            return mInstance;
        }
    }

    private const string UI_PATH = "Prefab/UI/";

    private TweenComponent mMaskTween;
    private RectTransform mWindowRoot;
    private RectTransform mPopupRoot;
    private RectTransform mToastRoot;

    private ResourcesHolder mResHolder = new ResourcesHolder();
    private GameObject mCurWindow;
    private Dictionary<string, GameObject> mPopups = new Dictionary<string, GameObject>();
    private bool mMaskShown;

    public void Init(TweenComponent mask, RectTransform windowRoot, RectTransform popupRoot, RectTransform toastRoot)
    {
        mMaskTween = mask;
        mWindowRoot = windowRoot;
        mPopupRoot = popupRoot;
        mToastRoot = toastRoot;
        mMaskShown = false;
    }

    public void ShowWindow(string name)
    {
        mResHolder.GetInstance<GameObject>(UI_PATH + name, (go) =>
        {
            mResHolder.ReleaseInstance(mCurWindow);
            mCurWindow = go;
            AddToRoot(go, mWindowRoot);
        });
    }

    public void ShowPopup(string name)
    {
        GameObject opened;
        if (mPopups.TryGetValue(name, out opened) && opened != null)
        {
            return;
        }
        mResHolder.GetInstance<GameObject>(UI_PATH + name, (go) =>
        {
            mResHolder.ReleaseInstance(mPopups.ContainsKey(name) ? mPopups[name] : null);
            mPopups[name] = go;
            AddToRoot(go, mPopupRoot);
            FlushMask();
        });
    }

    public void ClosePopup(string name)
    {
        GameObject opened;
        if (!mPopups.TryGetValue(name, out opened))
        {
            return;
        }
        mPopups.Remove(name);
        mResHolder.ReleaseInstance(opened);
        FlushMask();
    }

    public void ShowToast(string text, float time)
    {
        GameObject go = new GameObject("Toast", typeof(RectTransform));
        AddToRoot(go, mToastRoot);
        go.AddComponent<Text>().text = text;
        TimerBase<Timer>.Register(time, () =>
        {
            Object.Destroy(go);
        });
    }

    private void AddToRoot(GameObject go, RectTransform root)
    {
        go.transform.SetParent(root, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
    }

    private void FlushMask()
    {
        bool show = mPopups.Count > 0;
        if (mMaskTween == null || show == mMaskShown)
        {
            return;
        }
        mMaskShown = show;
        if (show)
        {
            mMaskTween.gameObject.SetActive(true);
            mMaskTween.StopTween(1, false);
            mMaskTween.PlayTween(0);
            return;
        }
        mMaskTween.PlayTween(1, () =>
        {
            mMaskTween.gameObject.SetActive(false);
        });
    }
}
