/*
 * Shows a value from 0 to 1 as the fill of an Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    [SerializeField]
    private Image _imgFill;

    private float mValue;

    public float value
    {
        get { return mValue; }
        set
        {
            mValue = Mathf.Clamp01(value);
            _imgFill.fillAmount = mValue;
        }
    }
}
