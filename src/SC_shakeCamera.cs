/*
 * Shakes this object's local position around a fixed rest point for a short time. A shake call
 * picks the axes and sets isshakeCamera. Update then counts shakeTime down and moves the object to
 * a new random offset about every 1/60 s. At the end it snaps the object back to startPos and
 * reloads shakeTime from _shakeTime.
 */
using UnityEngine;

public class SC_shakeCamera : MonoBehaviour
{
    public static SC_shakeCamera instance;
    /// <summary>
    /// 时间/秒
    ///</summary>
    private float shakeTime = 0;
    /// <summary>
    /// 刷新时间
    /// </summary>
    private float frameTime = 0;
    /// <summary>
    /// 60帧每秒
    /// </summary>
    private float fps = 60;
    /// <summary>
    /// 震动幅度
    /// </summary>
    public float shakeamp = 0.5f;
    public float shakeOfferX = 2;
    public float shakeOfferY = 2;
    public float _shakeTime = 0.2f;
    public bool isshakeCamera;
    private Vector3 startPos = Vector3.zero;   //摄像机之前位置 //之前的位置
    private Vector3 shakePos = Vector3.zero;    //摇晃位置
    // Use this for initialization
    void Start()
    {
        instance = this;
        shakeTime = _shakeTime;
       
        fps = 60;
        frameTime = 0.01f;
        // The rest point is fixed here rather than read from the transform, so every shake ends at
        // (0, 0, -200).
        startPos = new Vector3(0, 0, -200);
    }


    // Update is called once per frame
    void Update()
    {
        if (isshakeCamera && shakeTime > 0)
        {
            shakeTime -= Time.deltaTime; //Time.deltaTime，在Unity中已完成帧数的处理 
            if (shakeTime <= 0)
            {
                this.transform.localPosition = startPos;
                isshakeCamera = false;
                shakeTime = _shakeTime;
                fps = 60;
                frameTime = 0.01f;
            }
            else
            {
                frameTime = frameTime + Time.deltaTime;
                if (frameTime > 1.0 / fps)
                {
                    frameTime = 0;
                    // Each axis moves by shakeamp * offset * (random - 0.5); with shakeamp 0.5 and
                    // offset 40 that is up to 10 units either way, and with offset 60 up to 15.
                    shakePos.Set(
                        shakeamp * (shakeOfferX * (Random.value - 0.5f)) + startPos.x,
                    shakeamp * (shakeOfferY * (Random.value - 0.5f)) + startPos.y,
                   startPos.z);
                    this.transform.localPosition = shakePos;
                }
            }
        }

    }
    public void shakeCamera()
    {
        isshakeCamera = true;
        // _shakeTime only reaches shakeTime at Start and when a shake ends, so this value sets the
        // length of the next shake, not the one starting now; the axes are whatever the last V or
        // H call set.
        _shakeTime = 0.1f;
    }
    /// <summary>
    /// 上下 连连看
    /// </summary>
    /// <param name="big"></param>
    public void shakeVCamera(bool big = false)
    {
        shakeOfferX = 0;
        shakeOfferY = big ? 60 : 40;
        _shakeTime = 0.1f;
        isshakeCamera = true;

    }
    /// <summary>
    /// 左右 开心消消乐 
    /// </summary>
    public void shakeHCamera()
    {
        shakeOfferX = 40;
        shakeOfferY = 0;
        _shakeTime = 0.1f;
        isshakeCamera = true;
    }
}
