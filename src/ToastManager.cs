/*
 * On Awake, hands its RectTransform to UIManager.Init as the final argument.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToastManager : MonoBehaviour
{
    public static ToastManager instance;

    private void Awake()
    {
        UIManager.instance.Init(null, null, null, this.transform as RectTransform);
    }
}
