/*
 * Flashes an Image to a tint colour for 0.2 seconds when HitChangeColor is called, then restores
 * the colour it had before the hit; Update counts the time down. The Image must be on the same
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitColorEffect : MonoBehaviour
{
    [SerializeField]
    private Color _changeColor = new Color(.8f, .8f, .8f, .6f);
    private Color mOriColor = Color.white;

    private bool isChanging;
    private float mColorTime;
    private Image mImg;

    void Start()
    {
        mImg = transform.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        CheckColorState();
    }

    public void HitChangeColor()
    {
        mColorTime = 0.2f;
        if (!isChanging)
        {
            mOriColor = mImg.color;
        }
        isChanging = true;
        mImg.color = _changeColor;
    }

    private void CheckColorState()
    {
        if(isChanging == false)
        {
            return;
        }
        // The colour is restored on the first frame after the time runs out.
        if (mColorTime <= 0f)
        {
            isChanging = false;
            mImg.color = mOriColor;
        }
        else
        {
            mColorTime -= Time.deltaTime;
        }
    }
}
