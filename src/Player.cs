/*
 * Drives the player's animations from the battle state each frame: moving while the state is move,
 * standing once it leaves move, and attacking on a 1.2-second cooldown during battle. Each attack
 * animation calls ShootAjax when it finishes, which loads a little projectile and launches it from
 * the shoot root.
 */
using Zalvinix.SweetBall;
using UnityEngine;

public class Player : MonoBehaviour
{
    [SerializeField]
    private FrameActionController _actCtl;

    [SerializeField]
    private Transform _shootRoot;

    private float mAttackCd;

    private bool isMoving;

    private void OnEnable()
    {
        isMoving = false;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        CheckMove();
        CheckShoot();
    }

    private void CheckShoot()
    {
        if (GameController.instance.curBattleState != battleState.battle)
        {
            return;
        }
        if (mAttackCd <= 0)
        {
            //attack
            string atkName = Random.Range(0, 100) > 30 ? "attack" : "attack2";
            _actCtl.PlayAction(atkName, false, ShootAjax);
            // Adding rather than assigning keeps any overshoot below zero, so attacks average one
            // per 1.2 s whatever the frame time.
            mAttackCd += 1.2f;

            SoundManager.instance.PlayAudio("ball_collisionex");
        }
        else
        {
            mAttackCd -= Time.deltaTime;
        }
    }

    private void CheckMove()
    {
        bool moving = GameController.instance.curBattleState == battleState.move;
        // Animations switch only when the state changes, not on every frame.
        if (moving == isMoving)
        {
            return;
        }
        isMoving = moving;
        if (isMoving)
        {
            _actCtl.PlayAction("move", true, null);
            Debug.Log(" start move ");
            return;
        }
        _actCtl.PlayAction("stand", false, null);

        Debug.Log(" end move ");
    }

    private void ShootAjax()
    {
        // Checked again because the state may have changed while the attack animation played.
        if (GameController.instance.curBattleState != battleState.battle)
        {
            return;
        }
        ResourceLoadManager.instance.GetAjaxLittle((go) =>
        {
            go.transform.SetParent(_shootRoot);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.rotation = Quaternion.identity;
            // Runs after the position is reset, so the projectile records the shoot root as its
            // start point.
            go.GetComponent<AJaxLittleItem>().SetAjaxInfo();
        });
    }
}
