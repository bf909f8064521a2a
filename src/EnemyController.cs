/*
 * Drives the visible side of the current enemy in battle: bringing a new enemy in, reacting to
 * hits and running the defeat sequence. Hits show damage numbers, change health and shake the
 * camera. On defeat, OnDefeat gathers the stages still being attacked from BattleManager.
 * CrossAttack then walks them in order, bringing in each stage's enemy, hitting it for its lost
 * health, applying the recover skill and flying it out, with a per-stage game speed. Health and
 * round data live in BattleManager's Enemy model, which this class updates and mirrors in
 * EnemyView. Start must run before the other methods, since it looks up the view and the battle
 * and effect controllers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elnedor.Unity.Tween;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 表现层的部分信息，提取出来
/// </summary>
public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// 主场景摄像机
    /// </summary>
    [SerializeField]
    private GameObject mainGameCamera;

    /// <summary>
    /// 敌人受伤配置（暂时没有减少的范围）
    /// </summary>
    [SerializeField]
    private WoundInfo woundInfo;

    /// <summary>
    /// 敌人受到的伤害的数值字体
    /// </summary>
    [SerializeField]
    private List<DamageFont> damageFonts;

    /// <summary>
    /// 战斗控制
    /// </summary>
    private BattleController battleController;

    /// <summary>
    /// 特效动画
    /// </summary>
    private EffectController effectController;

    /// <summary>
    /// 敌人视图
    /// </summary>
    private EnemyView enemyView;

    /// <summary>
    /// 增加的次数
    /// </summary>
    private int turnChange;

    /// <summary>
    /// 最后的增长次数
    /// </summary>
    private int finishTurnChange;

    /// <summary>
    /// 最后的败者血量
    /// </summary>
    private int lastEnemyBlood;

    /// <summary>
    /// 是否杀死了Boss
    /// </summary>
    private bool isKilledBoss;

    /// <summary>
    /// 死亡的敌人被攻击到的时候触发的事件
    /// </summary>
    public event Action DeadEnemyAttackedEvent = Delegate.Empty;

    /// <summary>
    /// 敌人展示后触发的事件
    /// </summary>
    public event Action UnitJumpEvent = Delegate.Empty;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Start()
    {
        // Collaborators are found at Start, so the BattleController and EffectController must
        // already exist in the scene.
        enemyView = GetComponent<EnemyView>();
        battleController = FindObjectOfType<BattleController>();
        effectController = FindObjectOfType<EffectController>();
        // Counters start at zero so the first TurnIncrease and LastTurnChange calls are allowed.
        turnChange = 0;
        finishTurnChange = 0;

        // 注册角色将要被敌人攻击的事件
        Manager<BattleManager>.Instance.OnEnemyAttack += AttackCharacter;
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void ResetEnemyTurn()
    {
        // Re-arms both boosts; TurnIncrease and LastTurnChange return early while their counter is
        // above zero.
        turnChange = 0;
        finishTurnChange = 0;
    }

    /// <summary>
    /// 更新敌人
    /// </summary>
    /// <param name="model">Model.</param>
    public void UpdateEnemy(EnemyModel model)
    {
        // Health saved by OnEnemyClean is put back before the new enemy appears.
        RestoreBlood();

        battleController.ChangeStageName(model.Name);

        GameObject enemy = enemyView.CreateEnemy(model);
        // The enemy starts at FarPosition with zero scale and is tweened toward NearPosition; both
        // offsets are relative to this controller's position.
        enemy.transform.position = transform.position + model.FarPosition;
        enemy.transform.localScale = Vector3.zero;
        var newPosition = transform.position + model.NearPosition;

        // 敌人跳入画面的动画
        ScaleTween.Once(enemy, 0.75f, 0.35f);
        PositionTween.To(enemy, newPosition, 0.35f);

        // 是终极boss
        bool isFinalBoss = Settings<EnemySettings>.Instance.IsFinalBoss(model.Id);
        // The final boss triggers the ending and congratulations effects, and the surprise UI is
        // shown only for other enemies.
        if (isFinalBoss)
        {
            effectController.EndingEffect();
        }

        enemyView.ShowSurpriseUI(!isFinalBoss);
    }

    /// <summary>
    /// 暂停状态变化
    /// </summary>
    /// <param name="pauseFinish">If set to <c>true</c> pause finish.</param>
    public void OnEnemyPause(bool pauseFinish)
    {
        enemyView.Pause(pauseFinish);
    }

    /// <summary>
    /// 清理状态变化
    /// </summary>
    /// <param name="startFromDead">If set to <c>true</c> start from dead.</param>
    public void OnEnemyClean(bool startFromDead)
    {
        // 死亡状态取反是从死亡恢复状态
        if (startFromDead)
        {
            // Current health is saved only when cleaning starts from the dead state; the next
            // UpdateEnemy restores it through RestoreBlood and grants three rounds.
            lastEnemyBlood = Manager<BattleManager>.Instance.Enemy.CurrentHealth;
        }
    }

    /// <summary>
    /// 隐藏敌人
    /// </summary>
    public void HideEnemy()
    {
        enemyView.Hide();
    }

    /// <summary>
    /// 显示敌人
    /// </summary>
    public void ShowEnemy()
    {
        enemyView.Show();
    }

    #region Animation Call

    /// <summary>
    /// 敌人受到伤害
    /// PS：伤害计算的时候已经计算了受伤上限
    /// </summary>
    public int OnAttacked(int damage, int index = -1)
    {
        // 切换受击伤害特效
        if (index >= 0)
        {
            // A negative index, as CrossAttack passes, skips the floating number; otherwise the
            // index picks the font and horizontal slot in DamageEffect.
            StartCoroutine(DamageEffect(damage, index));
        }

        // 受击表现
        int changeBlood = ChangeBlood(-damage);
        effectController.Once(BattleEffect.Hit);

        // wound is the hit as a fraction of max health. Example with default WoundInfo: 50 on 1000
        // health gives 0.05, below 0.1, so the enemy view shakes by 0.22*0.05/0.15+0.15≈0.223; 200
        // gives 0.2, so the camera shakes by the capped 0.22 and Wound plays.
        float wound = damage / (float)Manager<BattleManager>.Instance.Enemy.Health;
        GameObject cameraShakeTarget = enemyView.gameObject;
        float shakeRange = woundInfo.GetShakeRange(wound);

        // 受伤动画区分
        if (wound >= woundInfo.animationPercent)
        {
            cameraShakeTarget = mainGameCamera;
            enemyView.PlayAnimation(EnemyState.Wound, 0f);
        }
        else
        {
            shakeRange += 0.15f;
        }

        // 震动
        ShakeCamera(cameraShakeTarget, 0.3f, 5, shakeRange);
        // The returned amount is the health actually removed, clamped by ChangeBlood to what the
        // enemy had left, except for the final boss.
        return changeBlood;
    }

    public IEnumerator OnDefeat()
    {
        // WaitForSeconds uses scaled time, as do all the waits below, so the changes to game speed
        // also change how long they last in real time.
        yield return new WaitForSeconds(0.75f);

        // 死亡前的处理
        var attacks = new Dictionary<uint, long>();
        // Only attacking stages whose enemy exists in EnemyManager are kept; isKilledBoss records
        // whether any were found, for GetIsDamage to read once.
        Manager<BattleManager>.Instance.EachAttackingStage((uint id, long remaining) =>
        {
            var enemy = Manager<EnemyManager>.Instance.Get(Settings<StageSettings>.Instance.EnemyId(id));
            if (enemy != null)
            {
                // Add throws if the same stage is given twice.
                attacks.Add(id, remaining);
            }
        });
        isKilledBoss = attacks.Count > 0;
        // Stages are cleared before the chain plays, so a later call does not collect them again.
        Manager<BattleManager>.Instance.ClearAttackingStages();

        // With nothing to chain, the coroutine ends after a short extra wait without speed lines,
        // bonus or fly-out.
        if (!attacks.Any())
        {
            yield return new WaitForSeconds(0.25f);
            yield break;
        }

        effectController.SpeedlineEffect();
        // Speed drops to 0.3 while the beaten enemy flies out; the 0.1 second wait below therefore
        // lasts about 0.33 real seconds before speed returns to 1.
        Manager<BattleManager>.Instance.ChangeSpeed(0.3f);

        if (Manager<BattleManager>.Instance.Enemy.LighteningBonus > 0)
        {
            OnLighteningBonus();
        }

        // 飞出去以后计分
        enemyView.Fly();
        yield return new WaitForSeconds(0.1f);

        Manager<BattleManager>.Instance.ChangeSpeed(1f);
        // The score bonus receives the player's current health and the enemy's health divided by
        // its attack power.
        battleController.PreparedCountScoreBonus((int)Manager<BattleManager>.Instance.CurrentHealth, Manager<BattleManager>.Instance.Enemy.Health / Manager<BattleManager>.Instance.Enemy.AttackPower);

        // The whole chain plays out before the statistics are reported with the number of chained
        // enemies.
        yield return StartCoroutine(CrossAttack(attacks));

        // 统计
        Manager<EventManager>.Instance.OnEnemyBeat((ulong)attacks.Count);
        Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.MonsterKiller, (ulong)attacks.Count);

        effectController.ClearSpeedlineEffect();
        // Listeners are notified after the speed lines are removed.
        DeadEnemyAttackedEvent();
    }

    public bool GetIsDamage()
    {
        // Read-and-reset: returns whether the last OnDefeat found chained stages, then clears the
        // flag so a second call returns false.
        var returnValue = isKilledBoss;
        isKilledBoss = false;
        return returnValue;
    }

    private IEnumerator CrossAttack(IDictionary<uint, long> attacks)
    {
        // 渐变，速度加速
        float timeScale = 1.2f + attacks.Count * 0.1f;
        int index = 0;

        foreach (var attack in attacks)
        {
            // Speed starts at 1.2 plus 0.1 per chained stage and drops 0.05 per stage played; with
            // three stages it runs 1.5, 1.45, 1.4, then returns to 1 at the end.
            Manager<BattleManager>.Instance.ChangeSpeed(timeScale - index * 0.05f);

            EnemyModel model = Manager<EnemyManager>.Instance.Get(Settings<StageSettings>.Instance.EnemyId(attack.Key));
            bool isDifferentPlanet = battleController.NextStage(attack.Key, model);
            // Keys.Last follows the same order as the foreach, so exactly the final entry is
            // flagged.
            bool isLast = (attack.Key == attacks.Keys.Last());
            // Damage is the enemy's full health minus the remaining value: health 1000 with 300
            // remaining deals 700.
            int damage = Manager<BattleManager>.Instance.Enemy.Health - (int)attack.Value;
            int lighteningBonus = model.LighteningBonus;

            // A stage on another planet brings its enemy in from the hyperspace callback and waits
            // 2.5 seconds; otherwise the enemy is brought in after 0.25 seconds.
            if (isDifferentPlanet)
            {
                // 时空转移
                battleController.HyperSpace(() =>
                {
                    this.UpdateEnemy(model);
                });
                yield return new WaitForSeconds(2.5f);
            }
            else
            {
                yield return new WaitForSeconds(0.25f);
                this.UpdateEnemy(model);
            }

            battleController.BackgroundForward();
            yield return new WaitForSeconds(0.35f);

            // Index -1 skips the floating number, and the real damage feeds the attack score.
            int realDamage = OnAttacked(damage, -1);
            battleController.PreparedCountScoreAttack(realDamage);

            // 技能：恢复
            ApplyRecoverSkill();

            // 按顺序攻击完成后，敌人离开
            yield return StartCoroutine(enemyView.DeadEnemyFly(isLast));

            // 过渡过程
            if (!isLast)
            {
                // 甩奖励
                if (lighteningBonus > 0)
                {
                    // Between stages the enemy just hit throws its own lightning bonus and flies
                    // out, and a new score bonus is prepared; after the last stage none of this
                    // runs here.
                    OnLighteningBonus(model);
                }

                // 上一个飞出去了
                enemyView.Fly();
                battleController.PreparedCountScoreBonus((int)Manager<BattleManager>.Instance.CurrentHealth, Manager<BattleManager>.Instance.Enemy.Health / Manager<BattleManager>.Instance.Enemy.AttackPower);
            }
            index++;
        }

        Manager<BattleManager>.Instance.ChangeSpeed(1f);
        // The idle animation is re-synced to the battle clock once the chain ends.
        SynchronizeTempo();
    }

    /// <summary>
    /// 敌人攻击的时候才会调用
    /// </summary>
    public void AttackCharacter()
    {
        // Subscribed to BattleManager.OnEnemyAttack in Start.
        Manager<AudioManager>.Instance.Play(AudioSoundClip.EnemyAttack);

        enemyView.PlayAnimation(EnemyState.Attack, 0f);
        enemyView.PlayEnemyMask();

        // 一开始敌方blood都是空的
        Manager<BattleManager>.Instance.EnemyHealthSwitch(false);

        // The camera shake starts 0.3 seconds after the attack animation.
        StartCoroutine(DelayShakeCamera(0.3f));
    }

    /// <summary>
    /// 恢复血量技能
    /// </summary>
    private void ApplyRecoverSkill()
    {
        // 技能效果
        float increase = Manager<SkillManager>.Instance.Apply(Skill.Recover, Manager<BattleManager>.Instance.Health);

        // 用于统计
        Manager<BattleManager>.Instance.ChangePlayerHealth((long)increase);

        // 用于表现：频繁update才会出现渐变效果
        battleController.UpdateBlood(1000f * (Manager<BattleManager>.Instance.CurrentHealth / (float)Manager<BattleManager>.Instance.Health));
    }

    /// <summary>
    /// 延迟造成摄像机震动的时间
    /// </summary>
    /// <returns>The shake camera.</returns>
    /// <param name="time">Time.</param>
    private IEnumerator DelayShakeCamera(float time)
    {
        yield return new WaitForSeconds(time);
        // Enemy attacks shake the camera with 0.5, 15 and range 0.3, against 0.3, 5 and a
        // wound-based range for hits in OnAttacked.
        ShakeCamera(mainGameCamera, 0.5f, 15, 0.3f);
    }

    #endregion

    #region Animation - Event

    /// <summary>
    /// 敌人生气： 用于警告
    /// </summary>
    public Animator Anger()
    {
        enemyView.PlayAnimation(EnemyState.Anger, 0f);
        enemyView.PlayAttackMask();

        // Returns the first Animator on this object or its children.
        return GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// 敌人吃惊
    /// </summary>
    public Animator Shock()
    {
        enemyView.PlayEmojiAnimation(0f);
        enemyView.PlayAttackMask();

        return GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// 敌人动画集合
    /// </summary>
    /// <param name="state">State.</param>
    /// <param name="time">Time.</param>
    public void PlayAnimation(EnemyState state, float time)
    {
        enemyView.PlayAnimation(state, time);
    }

    #endregion

    #region GM
    /// <summary>
    /// 改变回合增益
    /// </summary>
    /// <param name="change">Change.</param>
    public void ChangeRound(int change)
    {
        // Sets the rounds left to the current value plus change; a negative change removes rounds.
        Manager<BattleManager>.Instance.ChangeRounds(Manager<BattleManager>.Instance.Enemy.LeftRounds + change);
    }

    /// <summary>
    /// 获取回合数
    /// </summary>
    /// <returns>The used round.</returns>
    public int GetUsedRound()
    {
        var enemyModel = Manager<BattleManager>.Instance.Enemy;
        // The current round counts as used: Rounds 10 with LeftRounds 7 gives 4.
        return enemyModel.Rounds - enemyModel.LeftRounds + 1;
    }

    /// <summary>
    /// 攻击次数修改控制
    /// </summary>
    /// <returns><c>true</c>, if turn change was caned, <c>false</c> otherwise.</returns>
    public bool CanTurnIncrease()
    {
        return turnChange <= 0;
    }

    /// <summary>
    /// 增益！
    /// </summary>
    /// <param name="change">Change.</param>
    public void TurnIncrease(int change)
    {
        // After a positive change the counter stays above zero, so further calls return without
        // effect until ResetEnemyTurn.
        if (turnChange > 0)
        {
            return;
        }
        turnChange += change;
        ChangeRound(change);
    }

    /// <summary>
    /// 能否增加最后一回合
    /// </summary>
    /// <returns><c>true</c>, if last turn change was caned, <c>false</c> otherwise.</returns>
    public bool CanLastTurnChange()
    {
        return finishTurnChange <= 0;
    }

    /// <summary>
    /// 必杀！
    /// </summary>
    /// <param name="change">Change.</param>
    public void LastTurnChange(int change)
    {
        // Same guard as TurnIncrease, but here change only arms the guard; it is not added to the
        // rounds, while the player's health is reset and the round display refreshed.
        if (finishTurnChange > 0)
        {
            return;
        }
        finishTurnChange += change;

        // 回复主角的血量
        Manager<BattleManager>.Instance.ResetPlayerHealth();

        // 表现层更新
        Manager<BattleManager>.Instance.UpdateRound();
    }

    #endregion

    #region 私有
    /// <summary>
    /// 回复血量
    /// </summary>
    private void RestoreBlood()
    {
        // 血量恢复成死亡前状态
        if (lastEnemyBlood > 0)
        {
            // Only a positive saved health is restored; the model gets that health and three
            // rounds, and the saved value is zeroed so it applies once.
            EnemyModel model = Manager<BattleManager>.Instance.Enemy;
            model.CurrentHealth = lastEnemyBlood;

            // 给他额外的次数
            Manager<BattleManager>.Instance.Enemy.LeftRounds = 3;
            lastEnemyBlood = 0;

            enemyView.UpdateBlood(model.HealthPercent);
        }
    }

    /// <summary>
    /// 敌人出现
    /// </summary>
    private void OnEnemyShow()
    {
        // 更新血量至跳动需要的状态
        ChangeBlood();

        // 跳动节奏
        SynchronizeTempo();

        // 触发共鸣动作
        UnitJumpEvent();

        // 表现方面
        Manager<AudioManager>.Instance.Play(AudioSoundClip.EnemyShow);
    }

    /// <summary>
    /// 打死了
    /// </summary>
    private void Defeat()
    {
        Manager<AudioManager>.Instance.Play(AudioSoundClip.EnemyFly);
        enemyView.PlayAnimation(EnemyState.Die, 0f);
    }

    /// <summary>
    /// 同步节奏
    /// </summary>
    private void SynchronizeTempo()
    {
        // The idle animation starts at the current GameTime, which keeps it in step with the
        // battle clock.
        float time = Manager<BattleManager>.Instance.GameTime;
        enemyView.PlayAnimation(EnemyState.Idle, time);
    }

    /// <summary>
    /// 血量变化
    /// </summary>
    /// <param name="change">Change.</param>
    private int ChangeBlood(int change = 0)
    {
        // The final boss keeps a full health bar and reports the whole hit as dealt. Other enemies
        // report at most their remaining health: 80 health hit for 100 reports 80, while
        // CurrentHealth is lowered by the full 100. A change of 0 just refreshes the bar.
        int realChange = 0;

        // 魔王血量不变
        if (Manager<BattleManager>.Instance.IsFinalBoss)
        {
            enemyView.UpdateBlood(100f);
            realChange = -change;
        }
        else
        {
            // 伊修塔尔就无视HP溢出攻击值啦XD
            EnemyModel model = Manager<BattleManager>.Instance.Enemy;
            realChange = Math.Min(-change, model.CurrentHealth);
            model.CurrentHealth += change;
            enemyView.UpdateBlood(model.HealthPercent);
        }

        return realChange;
    }

    /// <summary>
    /// 特效动画: 漂浮的数字
    /// </summary>
    /// <returns>The effect.</returns>
    /// <param name="change">Change.</param>
    private IEnumerator DamageEffect(int change, int index)
    {
        // Zero damage shows no number. The text object comes from CreateByTime with two seconds,
        // after which it is recycled or destroyed.
        if (change != 0)
        {
            float totalTime = 2f;
            float positionTime = 0.3f;

            var effect = effectController.CreateByTime(BattleEffect.HitText, default(Vector3), totalTime);
            var text = effect.GetComponentInChildren<Text>();
            // Damage arrives positive, so -change shows it as a negative number.
            text.text = (-change).ToString();

            // 区分字体
            text.font = damageFonts.Where(f => f.index == index).FirstOrDefault().font;

            effect.transform.position += new Vector3(0, 0.5f, 0);

            // 区分X轴设置方位
            float randomX = UnityEngine.Random.Range(-0.1f, 0.1f);
            // Each index gets its own column, 1.1 apart starting at -1.65, jittered by up to 0.1:
            // index 0 lands near -1.65 and index 2 near 0.55.
            float x = -1.65f + index * 1.1f + randomX;
            float y = effect.transform.position.y;
            Vector3 position = new Vector3(x, y, 0f);

            // 需要改变的颜色
            var color = text.color;
            // Only alpha goes to zero, so the number fades out while keeping its colour.
            color.a = 0f;

            PositionTween.Parabola(effect, position, 1f, positionTime);
            TweenHelper.Create(text, "color", color, 0.5f, 1.5f);
        }
        yield return null;
    }

    /// <summary>
    /// 摄像机震动
    /// </summary>
    /// <param name="target">Target.</param>
    /// <param name="time">Time.</param>
    /// <param name="times">Times.</param>
    /// <param name="range">Range.</param>
    private void ShakeCamera(GameObject target, float time, int times, float range)
    {
        // When the shake ends, the main camera's local x and y are reset to zero, even when the
        // shaken target was the enemy view.
        ShakeTween.Position(target, time, times, range, 0f, () =>
        {
            mainGameCamera.transform.localPosition = new Vector3(0f, 0f, mainGameCamera.transform.localPosition.z);
        });
    }

    /// <summary>
    /// 胜利后甩出奖励
    /// </summary>
    private void OnLighteningBonus(EnemyModel enemy = null)
    {
        // Without an argument the bonus comes from the current battle enemy; CrossAttack passes
        // the model of the stage just finished.
        if (enemy == null)
        {
            enemy = Manager<BattleManager>.Instance.Enemy;
        }

        int bonus = enemy.LighteningBonus;

        // The Treasure skill adds a flat 10 before the same value goes to both the display and the
        // saved increase.
        if (Manager<SkillManager>.Instance.IsSkill(Skill.Treasure))
        {
            bonus += 10;
        }

        // 表现层
        effectController.ShowDefeatLighteningBouns(bonus);

        // 数据层
        battleController.OnSaveLighteningIncrease(bonus);
    }
    #endregion

    #region Class WoundInfo

    /// <summary>
    /// 受伤信息
    /// </summary>
    [Serializable]
    class WoundInfo
    {
        /// <summary>
        /// 动作百分比幅度
        /// </summary>
        public float animationPercent = 0.1f;

        /// <summary>
        /// 镜头震动阈值
        /// </summary>
        public float maxShakePercent = 0.15f;

        /// <summary>
        /// 镜头最大震动幅度
        /// </summary>
        public float maxShake = 0.22f;

        /// <summary>
        /// 获取震荡比
        /// </summary>
        public float GetShakeRange(float percent)
        {
            // The ratio is capped at 1: with the defaults, a wound of 0.15 gives the full 0.22,
            // and a wound of 0.3 is capped to the same 0.22.
            float shakePercent = percent / maxShakePercent;
            if (shakePercent > 1f)
            {
                shakePercent = 1f;
            }

            return maxShake * shakePercent;
        }
    }

    /// <summary>
    /// 伤害特效字体
    /// </summary>
    [Serializable]
    class DamageFont
    {
        /// <summary>
        /// Matched against the index given to OnAttacked to pick the damage font.
        /// </summary>
        public int index;
        public Font font;
    }

    #endregion
}
