/*
 * Shows a floating damage number. SetDmgFx formats the value and starts one of four position
 * tweens, and after two seconds of fixed time the item destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalvinix.Common.Tween;
using Zalvinix.Common.Resource;

public class DmgItem : MonoBehaviour
{
    [SerializeField]
    private Text _txtValue;
    [SerializeField]
    private TweenComponent _tweenPos;

    private float activeTime = 2f;
    private bool isActivity;

    void Start()
    {

    }

    private void FixedUpdate()
    {
        CheckActive();
    }

    public void SetDmgFx(long value)
    {
        isActivity = true;
        activeTime = 2f;

        // Integer Random.Range gives a tween index from 0 to 3.
        int tmpRandomNum = UnityEngine.Random.Range(0,4);
        _tweenPos.PlayTween(tmpRandomNum, null);

        _txtValue.text = StringFormat.instance.GetStringFormatLong(value);
    }

    private void CheckActive()
    {
        if(this.isActivity == false)
        {
            return;
        }

        activeTime -= Time.fixedDeltaTime;
        if(activeTime <= 0f)
        {
            ResourceLoadManager.instance.DestroyItem(gameObject);
            // Clearing the flag stops CheckActive from destroying the item twice.
            isActivity = false;
        }
    }
}
