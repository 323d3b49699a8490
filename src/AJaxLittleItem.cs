/*
 * Moves a spawned projectile to the right in local space for four seconds of physics steps and
 * then returns it to ResourceLoadManager. Hitting an Enemy-tagged collider before then deals
 * damage and returns it early.
 */
using UnityEngine;

public class AJaxLittleItem : MonoBehaviour
{
    private float mCalTime;
    private Vector3 mStartPos = Vector3.zero;
    private float mFlySpeed = 500;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void FixedUpdate()
    {
        FlyAward();
    }

    /// <summary>
    /// Call this after positioning the projectile. It records the launch point and sets a 4-second
    /// lifetime; until it runs, mCalTime is 0 and FlyAward does nothing.
    /// </summary>
    public void SetAjaxInfo()
    {
        mStartPos = this.transform.localPosition;
        mCalTime = 4f;
    }

    private void FlyAward()
    {
        if(mCalTime <= 0)
        {
            return;
        }
        mCalTime -= Time.fixedDeltaTime;
        // The += writes back into mStartPos, so x builds up from step to step: at 500 units per
        // second with a 0.02 s step, it advances 10 units per call.
        transform.localPosition = new Vector3(mStartPos.x += mFlySpeed * Time.fixedDeltaTime, mStartPos.y, mStartPos.z);
        if(mCalTime <= 0)
        {
            ResourceLoadManager.instance.DestroyItem(this.gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Enemy")
        {
            EnemyBase enemy =  collision.GetComponent<EnemyBase>();
            if (enemy != null)
            {
                // The damage comes from DataManager, which scales it by the bag's highest item
                // level.
                enemy.Damage(DataManager.instance.GetAjaxDmg());
            }

            ResourceLoadManager.instance.DestroyItem(this.gameObject);
        }
        else
        {
            Debug.Log(" --------------------------- Damage ");
        }
    }
}
