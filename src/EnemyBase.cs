/*
 * Drives one enemy. InitEnemyData scales health, infection time and reward from the dungeon level,
 * then plays up to five entry tweens; the last one to finish starts the looping skill action,
 * shows both bars and runs the callback. FixedUpdate runs the infection countdown and Damage
 * lowers health, but both act only while GameController is in battle state. Death spawns an
 * explosion, reports the win and awards money.
 */
using Zalvinix.SweetBall;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zalvinix.Common.Resource;
using Zalvinix.Common.Tween;

public class EnemyBase : MonoBehaviour
{
    [SerializeField]
    private ProgressBar _barBlood;
    [SerializeField]
    private ProgressBar _barInfect;
    [SerializeField]
    private TweenComponent _tweenMove;
    [SerializeField]
    private FrameActionController _actController;

    /// <summary>
    /// Found or added in Start on the action controller's object; Damage uses it for the hit flash.
    /// </summary>
    private HitColorEffect mHitFx;

    protected enemyState curState;
    protected long maxHealth;
    protected long curHealth;
    protected float infectTime = 10f;
    protected long dropMoney = 10;
    /// <summary>
    /// Reciprocal of the starting infection time, so the bar shows remaining over starting time: 10
    /// s gives 0.1, and 6 s left fills the bar to 0.6.
    /// </summary>
    private float infectParam;
    private float bloodParam;

    protected Action mShowCall;
    private int tweenCountCal = 0;

    private void OnEnable()
    {
        StopTween();
    }

    private void Start()
    {
        GetHitEffectIfAdd();
    }

    private void FixedUpdate()
    {
        FlushInfectTime();
    }

    private void GetHitEffectIfAdd()
    {
        mHitFx = _actController.transform.GetComponent<HitColorEffect>();
        if (mHitFx == null)
        {
            mHitFx = _actController.gameObject.AddComponent<HitColorEffect>();
        }
    }

    private void FlushInfectTime()
    {
        if(GameController.instance.curBattleState != battleState.battle)
        {
            return;
        }
        if (curState != enemyState.activity || infectTime <= 0f)
        {
            return;
        }
        infectTime -= Time.fixedDeltaTime;

        _barInfect.value = infectParam * infectTime;

        // Reporting false ends the whole dungeon as failed, which switches the state away from
        // battle for every enemy.
        if (infectTime <= 0f)
        {
            GameController.instance.BattleResult(false);
            ResourceLoadManager.instance.DestroyItem(this.gameObject);
        }
    }

    private void FlushBloodProgress()
    {
        _barBlood.value = bloodParam * curHealth;
    }

    public void InitEnemyData(Action act,float hpRate = 1f)
    {
        int tmpLevel = DataManager.instance.GetDungLevel();

        _barBlood.gameObject.SetActive(false);
        _barInfect.gameObject.SetActive(false);

        // hpRate comes from GameController and grows by 0.2 per enemy; level blood 100 at rate 0.4
        // gives 40, and CeilToInt rounds fractional health up.
        maxHealth = Mathf.CeilToInt(DataManager.instance.GetEnemyBlood(tmpLevel) * hpRate);
        curHealth = maxHealth;
        // Zero health gives a zero factor instead of dividing by zero; with 40 max and 30 left the
        // bar shows 0.75.
        bloodParam = maxHealth == 0 ? 0f : 1f / maxHealth;

        infectTime = DataManager.instance.GetEnemySkillTime(tmpLevel);

        dropMoney = DataManager.instance.GetDropMoneyByLevel(tmpLevel);

        infectParam = this.infectTime == 0f ? 0f : 1f / this.infectTime;

        curState = enemyState.activity;
        FlushBloodProgress();

        mShowCall = act;
        PlayShowTween();
    }

    public void Damage(long dmg)
    {
        if (GameController.instance.curBattleState != battleState.battle)
        {
            return;
        }
        // The battle-state check above also stops a killed enemy from dying twice, because Death
        // switches the state away from battle.
        curHealth -= dmg;

        if(curHealth <= 0)
        {
            curHealth = 0;
            Death();

            string tmpSound = "die_white";
            // Integer Random.Range excludes 5, so death always plays one of the four coloured
            // sounds; die_white is heard only on non-lethal hits.
            switch(UnityEngine.Random.Range(1,5))
            {
                case 1:
                    tmpSound = "die_black";
                    break;
                case 2:
                    tmpSound = "die_blue";
                    break;
                case 3:
                    tmpSound = "die_green";
                    break;
                case 4:
                    tmpSound = "die_red";
                    break;
            }

            SoundManager.instance.PlayAudio(tmpSound, 1);
        }
        else
        {
            mHitFx.HitChangeColor();
            SoundManager.instance.PlayAudio("die_white", 1);
        }
        GameController.instance.ShowDmgUI(dmg);
        FlushBloodProgress();
    }

    public void Death()
    {
        Vector3 tmpPos = transform.localPosition;
        // The enemy object is destroyed only in the explosion's load callback, after BattleResult
        // and DropMoney have already run.
        ResourceLoadManager.instance.GetBoomItem(go =>
        {
            go.transform.SetParent(GameController.instance.GetBoomRoot());
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = tmpPos;

            BoomItem tmpBoom = go.GetComponent<BoomItem>();
            if(tmpBoom != null)
            {
                tmpBoom.PlayBoom();
            }

            ResourceLoadManager.instance.DestroyItem(this.gameObject);
        }
        );

        GameController.instance.BattleResult(true);
        DataManager.instance.DropMoney(dropMoney);
    }

    private void PlayShowTween()
    {
        // Starts tween indices 0 to 4 in turn and stops at the first index PlayTween refuses;
        // tweenCountCal keeps the last index started, so only that tween's completion finishes the
        // entry.
        for(int i = 0; i < 5; i++)
        {
            int tmpNum = i;
            if (!_tweenMove.PlayTween(i, 0f, () =>
            {
                ShowComplete(tmpNum);
            }))
            {
                break;
            }
            tweenCountCal = tmpNum;
        }
    }

    protected virtual void ShowComplete(int tmpNum = 0)
    {
        // Tweens that finish earlier are ignored here.
        if (tmpNum != tweenCountCal)
        {
            return;
        }

        PlaySkill();
        mShowCall?.Invoke();

        _barBlood.gameObject.SetActive(true);
        _barInfect.gameObject.SetActive(true);
    }

    private void StopTween()
    {
        for (int i = 0; i < 5; i++)
        {
            if (!_tweenMove.StopTween(i, true))
            {
                break;
            }
        }
    }

    protected virtual void PlaySkill()
    {
        PlayAction("skill", true, null);
    }

    protected void PlayAction(string name,bool loop,Action act)
    {
        _actController.PlayAction(name, loop, act);
    }
}
