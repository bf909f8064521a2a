/*
 * Keeps the state of a beat-timed battle: player health, the current stage and its enemy, a
 * four-value phase, and an integer beat counter. Each AdvanceElapsedTimer call adds one to the
 * counter, and at each beat boundary in the attack phase it decides whether the enemy is down, the
 * player is down, or play goes back to waiting. Damage across stages is tracked against cumulative
 * health thresholds built in Reset. UpdateSkippingTable walks stages forward and pushes the
 * resulting stage onto a stack, and GetStageState and GetEnemyHealth read the top of that stack.
 * Events let other code react to rounds, attacks, defeat and background changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*****
 * 전투 관련 이벤트 핸들러 및 변수, 그리고 로직을 담고 처리함
 */

public class BattleManager : Manager<BattleManager>
{
    /// <summary>
    /// tempo is the number of counter steps per beat and elapsed is the step counter. Both are
    /// integers, so beat boundaries and remainders come from integer division and modulo.
    /// </summary>
    protected int tempo, elapsed, threshold;
    protected float time, tick;
    protected float currentHealth, maximumHealth, countDownHealth;
    protected bool battleStarted, playerAttacking, isAbandonedGame;
    protected BattlePhase battlePhase;

    protected EnemyModel currentEnemy;
    protected StageModel currentStage;

    /// <summary>
    /// The top entry is the stage and remaining health after the latest damage. When the stack is
    /// empty, the live Stage and Enemy are used instead.
    /// </summary>
    protected Stack<StageState> stageSkippingTable;
    /// <summary>
    /// Maps each stage id to the summed enemy health of every stage from the default start stage
    /// through that one. For example, stages of 100 and 200 health map to 100 and 300.
    /// </summary>
    protected Dictionary<uint, long> stageHealthThresholds;
    /// <summary>
    /// Stages entered or passed through by UpdateSkippingTable. The list is created on the first
    /// call and read by EachAttackingStage.
    /// </summary>
    protected List<StageState> attackingStages;

    protected class StageState
    {
        public uint id, next;
        public long remaining;
        public EnemyModel model;

        public StageState(uint id, uint next, long remaining)
        {
            this.id = id;
            this.next = next;
            this.remaining = remaining;
        }
    }

    protected enum BattlePhase
    {
        Pending = 0,
        Waiting,
        Attacking,
        Performing
    }

    public delegate void EnemyAttackHandler();
    public delegate void PlayerDefeatedHandler();
    public delegate void ChangeRoundsHandler(int rounds);
    public delegate void ChangeStageHandler();
    public delegate void ChangeBackgroundHandler();
    public delegate void EachAttackStageHandler(uint id, long remaining);
    public delegate void UserHealthResetHandler();
    public delegate void EnemyHealthSwitchHandler(bool isEnable);

    public event EnemyAttackHandler OnEnemyAttack;
    public event PlayerDefeatedHandler OnPlayerDefeated;
    public event ChangeRoundsHandler OnChangeRounds;
    public event ChangeBackgroundHandler OnChangeBackground;
    public event UserHealthResetHandler OnUserHealthReset;
    public event EnemyHealthSwitchHandler OnEnemyHealthSwitch;

    public EnemyModel Enemy
    {
        get { return currentEnemy; }
    }

    public StageModel Stage
    {
        get { return currentStage; }
        // A non-null stage also loads that stage's enemy from EnemyManager and resets it. Null
        // clears both the stage and the enemy.
        protected set
        {
            if (value != null)
            {
                currentStage = value;
                currentEnemy = EnemyManager.Instance.Get(value.EnemyId);
                currentEnemy.Reset();
            }
            else
            {
                currentStage = null;
                currentEnemy = null;
            }
        }
    }

    public float CurrentHealth
    {
        get { return currentHealth; }
        set { currentHealth = value; }
    }

    public float Health
    {
        get { return maximumHealth; }
    }

    public bool IsAbandonedGame
    {
        get { return isAbandonedGame; }
    }

    public float CountDownHealth
    {
        get { return countDownHealth; }
        set { countDownHealth = value; }
    }

    public float WaitTempoPeriod
    {
        // Integer tempo divided by a float, so the result keeps its fraction. When tempo equals
        // the setting, for example 30 / 90, this gives one third.
        get { return tempo / (Settings<GameSettings>.Instance.Tempo * 3f); }
    }

    public bool IsPlayerAttacking
    {
        get { return playerAttacking; }
        set { playerAttacking = value; }
    }

    public bool IsFinalBoss
    {
        get
        {
            if (currentEnemy == null)
                return false;

            return Settings<EnemySettings>.Instance.IsFinalBoss(currentEnemy.Id);
        }
    }

    public float GameTime { get { return time; } }

    public void StartBattle()
    {
        battleStarted = true;
        battlePhase = BattlePhase.Waiting;
        UpdateRound();
    }

    public void StopBattle()
    {
        battleStarted = false;
        battlePhase = BattlePhase.Pending;
    }

    public void ToPendingPhase()
    {
        battlePhase = BattlePhase.Pending;
    }

    public bool IsPendingPhase()
    {
        return battlePhase == BattlePhase.Pending;
    }

    public void ToWaitingPhase()
    {
        battlePhase = BattlePhase.Waiting;
    }

    public bool IsWaitingPhase()
    {
        return battlePhase == BattlePhase.Waiting;
    }

    public void ToAttackPhase()
    {
        battlePhase = BattlePhase.Attacking;

        AudioManager.Instance.StopMusic();
    }

    public bool IsAttackPhase()
    {
        return battlePhase == BattlePhase.Attacking;
    }

    public void ToPerformingPhase()
    {
        battlePhase = BattlePhase.Performing;
    }

    public bool IsPerformingPhase()
    {
        return battlePhase == BattlePhase.Performing;
    }

    public bool IsPlayerDefeated()
    {
        return currentHealth <= 0;
    }

    public bool IsEnemyDefeated()
    {
        // Requires positive maximum health, so an enemy with zero total health never counts as
        // defeated.
        return currentEnemy.CurrentHealth == 0 && currentEnemy.Health > 0;
    }

    public void EnemyAttack()
    {
        OnEnemyAttack();
    }

    public void DefeatPlayer()
    {
        OnPlayerDefeated();
    }

    /// <summary>
    /// Only the lower bound is clamped at zero. Positive changes can raise health above
    /// maximumHealth.
    /// </summary>
    public void ChangePlayerHealth(float value)
    {
        currentHealth += value;

        if (currentHealth < 0)
            currentHealth = 0;
    }

    public void ChangeRounds(int rounds)
    {
        currentEnemy.LeftRounds = rounds;
        OnChangeRounds(rounds);
    }

    public void ChangeSpeed(float speed)
    {
        Time.timeScale = speed;
    }

    public void UpdateRound()
    {
        // Rounds are the player's health truncated to an int, so 12.7 health gives 12 rounds.
        currentEnemy.LeftRounds = (int) currentHealth;
        OnChangeRounds(currentEnemy.LeftRounds);
    }

    public void ResetCountDownHealth()
    {
        // The countdown starts at the larger of player health and the enemy's TimeDecrease.
        countDownHealth = Mathf.Max(CurrentHealth, Enemy.TimeDecrease);
    }

    public void RebaseCountDownHealth()
    {
        countDownHealth = 0;
    }

    public void ChangeCountDownHealth(float change)
    {
        countDownHealth += change;
    }

    public bool IsComboSuccess()
    {
        // elapsed / tempo > 0 means at least one full beat has passed. Success is exactly one step
        // per beat: with tempo 30 and threshold 10, only remainder 25 counts, and threshold 9 also
        // gives 25 because 9 / 2 is 4.
        if (battleStarted && elapsed / tempo > 0 && !IsPerformingPhase() && !IsAttackPhase())
        {
            int remains = elapsed % tempo;

            if (remains == tempo - threshold / 2)
                return true;
        }

        return false;
    }

    public void ResetTempoTimer()
    {
        tempo = Settings<GameSettings>.Instance.Tempo;
        threshold = Settings<GameSettings>.Instance.Threshold;
        elapsed = 0;
    }

    public void AdvanceElapsedTimer()
    {
        if (battleStarted)
        {
            // Beat-boundary logic runs only in the attack phase.
            if (elapsed / tempo > 0 && !IsPerformingPhase() && IsAttackPhase())
            {
                int remain = elapsed % tempo;

                // The early return also skips the increment, so elapsed stays on the boundary
                // until the player stops attacking. Off the boundary, elapsed goes on counting.
                if (remain == 0 && IsPlayerAttacking)
                    return;

                if (remain == 0)
                {
                    if (IsEnemyDefeated())
                    {
                        ToPendingPhase();
                    }
                    else
                    {
                        // Rounds are refreshed from player health before the defeat check, so
                        // listeners see the final value.
                        ChangeRounds((int) currentHealth);

                        if (IsPlayerDefeated())
                        {
                            // The phase becomes Performing before the events fire, so later calls
                            // skip this block and cannot fire defeat again.
                            ToPerformingPhase();
                            EnemyAttack();
                            DefeatPlayer();
                        }
                        else
                        {
                            ToWaitingPhase();
                        }
                    }
                }
            }

            elapsed += 1;
        }
    }

    public void ResetPlayerHealth()
    {
        currentHealth = maximumHealth;
    }

    public void ResetCurrentStage()
    {
        Stage = Settings<StageSettings>.Instance.DefaultStartStage;
    }

    /// <summary>
    /// Every stage is visited. If no id matches, the stage stays unchanged, and if several match,
    /// the last one wins.
    /// </summary>
    public void SetStage(uint id)
    {
        StageSettings.StageEntityIterator iterator =
        (model) =>
        {
            if (model.Id == id)
            {
                Stage = model;
            }
        };

        Settings<StageSettings>.Instance.EachStageEntity(iterator);
    }

    public void ClearSkippingTable()
    {
        stageSkippingTable.Clear();
    }

    public void UpdateSkippingTable(long damage)
    {
        if (attackingStages == null)
            attackingStages = new List<StageState>();

        StageState state = GetStageState();

        // Turns damage into cumulative damage since the start stage: the threshold minus what is
        // left is the damage already dealt. For example, with thresholds 100, 300 and 600, and the
        // first stage at 60 remaining, new damage 100 becomes 140.
        damage += stageHealthThresholds[state.id] - state.remaining;

        while (true)
        {
            long remaining = stageHealthThresholds[state.next] - damage;

            StageState newState = GetStageState(state.next, remaining);

            // Damage still inside this stage, so the same stage is pushed with its new remaining
            // health.
            if (damage < stageHealthThresholds[state.id])
            {
                stageSkippingTable.Push(GetStageState(state.id, stageHealthThresholds[state.id] - damage));

                break;
            }

            // Damage lands strictly inside the next stage. With 140 damage, the second stage is
            // pushed with 300 - 140 = 160 remaining.
            if (stageHealthThresholds[state.id] < damage && stageHealthThresholds[state.next] > damage)
            {
                stageSkippingTable.Push(newState);
                attackingStages.Add(newState);

                break;
            }
            else if (state.id == state.next)
            {
                break;
            }

            // The next stage is fully passed. Its remaining health, threshold minus damage, is
            // zero or below. With 340 damage, the second stage is recorded with -40, and the walk
            // goes on to push the third stage with 260.
            attackingStages.Add(newState);

            state = GetStageState(state.next);
        }
    }

    public long GetEnemyHealth()
    {
        StageState state = GetStageState();

        return state.remaining;
    }

    public void SwitchStageBackgound()
    {
        OnChangeBackground();
    }

    public void EachAttackingStage(EachAttackStageHandler callback)
    {
        foreach (StageState state in attackingStages)
        {
            callback(state.id, state.remaining);
        }
    }

    public void ClearAttackingStages()
    {
        attackingStages.Clear();
    }

    public void UserHealthReset()
    {
        OnUserHealthReset();
    }

    public void EnemyHealthSwitch(bool isEnable)
    {
        OnEnemyHealthSwitch(isEnable);
    }

    public void UpdateTime()
    {
        // Time.time is scaled game time, so GameTime follows the speed set by ChangeSpeed and
        // counts from the last ResetTick.
        time = Time.time - tick;
    }

    public void ResetTick()
    {
        tick = Time.time;
    }

    public void MarkGameAbandoned()
    {
        isAbandonedGame = true;
    }

    public void UnmarkGameAbandoned()
    {
        isAbandonedGame = false;
    }

    /// <summary>
    /// Replacing the four events below with empty handlers removes any earlier subscribers and lets
    /// them be invoked without null checks.
    /// </summary>
    public override void Reset()
    {
        long accumulatedHealth = 0;

        currentEnemy = null;
        currentStage = null;

        currentHealth = 0;
        maximumHealth = 1000;
        countDownHealth = 0f;

        battleStarted = false;
        isAbandonedGame = false;

        stageSkippingTable = new Stack<StageState>();
        stageHealthThresholds = new Dictionary<uint, long>();

        OnEnemyAttack = new EnemyAttackHandler(Delegate.Empty);
        OnPlayerDefeated = new PlayerDefeatedHandler(Delegate.Empty);
        OnChangeRounds = new ChangeRoundsHandler(Delegate.Empty<int>);
        OnChangeBackground = new ChangeBackgroundHandler(Delegate.Empty);

        StageSettings.StageEntityIterator iterator = 
            (model) =>
            {
                accumulatedHealth += Settings<EnemySettings>.Instance.Health(model.EnemyId);
                // Dictionary.Add throws if the same stage id is visited twice.
                stageHealthThresholds.Add(model.Id, accumulatedHealth);
            };

        Settings<StageSettings>.Instance.ForEachStage(Settings<StageSettings>.Instance.DefaultStartStage.Id, iterator);

        // Leaves the battle in the Pending phase with a fresh beat counter read from the settings.
        StopBattle();
        ResetTempoTimer();
    }

    protected StageState GetStageState()
    {        
        if (stageSkippingTable.Count > 0)
        {
            // Peek leaves the entry on the stack, so repeated reads return the same state.
            return stageSkippingTable.Peek();
        }
        
        // Enemy health is a float and is truncated to long here.
        return GetStageState(Stage.Id, (long) Enemy.CurrentHealth);
    }

    protected StageState GetStageState(uint id)
    {
        // Builds the state of a stage at its enemy's full health.
        return GetStageState(id, Settings<EnemySettings>.Instance.Health(Settings<StageSettings>.Instance.EnemyId(id)));
    }

    protected StageState GetStageState(uint id, long health)
    {
        // The next id is always read from stage settings. A last stage points to itself, which
        // ends the walk in UpdateSkippingTable.
        return new StageState(id, Settings<StageSettings>.Instance.NextStage(id), health);
    }
}
