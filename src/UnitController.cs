/*
 * Drives the player's team in battle. Awake adds two holder-initialization callbacks that seed
 * team and collection data and reset them on restart. Start finds the scene controllers,
 * subscribes to player defeat and loads character and enemy models. During play, OnFocus
 * accumulates per-color counts, and CountDamage turns pending counts into power via BattleLogic
 * and the highest combo. CharacterAttack spends that power on the enemy and ends with EnemyAnger,
 * where the enemy is shocked or hits back. Start must run before Initialize or Reset, and Reset
 * before OnFocus, which needs the arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elnedor.Unity.Tween;
using UnityEngine;

public class UnitController : MonoBehaviour {
  [SerializeField]
  private int unitNum = 4;


  [SerializeField]
  private GameObject hitEffect;

  private BattleController battleController;

  private EnemyController enemyController;

  private PuzzleController puzzleController;
  private EnemyView enemyView;
  private UnitRenderer unitRenderer;

  private BattleLogic battleLogic;

  /// <summary>
  /// The counters below are indexed by UnitColor as int and sized unitNum by Reset. effectNow holds
  /// counts not yet converted by CountDamage, effectTotal holds counts since the unit last
  /// attacked, effectPowerSum holds converted damage, and effectRound holds counts not yet shown by
  /// PlayFocus.
  /// </summary>
  private int[] effectNow;
  private int[] effectTotal;
  private int[] effectPowerSum;
  private int[] effectRound;
  /// <summary>
  /// Highest combo seen since the last CountDamage; it returns to 1 after conversion or Reset.
  /// </summary>
  private int maxCombo;

  /// <summary>
  /// Starting from a no-op lets EnemyAnger raise the event with no subscribers.
  /// </summary>
  public event Action CharacterWoundEvent = Delegate.Empty;

  public void Awake() {
    // Gives every UnitColor a team slot of 0. On restart, the team is rebuilt from characters
    // flagged as default team members, and two such characters of one color would make Add throw.
    Manager<DataManager>.Instance.OnHolderInitialization += (holder, restart) => {
      var values = Enum.GetValues(typeof(UnitColor));

      // Initialize team holder
      foreach (UnitColor color in values) {
        holder.teamCharacters.Add((ulong)color, 0);
      }

      // Set default team if it needs to restart game
      if (restart) {
        var members = new Dictionary<UnitColor,uint>(values.Length);
        Settings<CharacterSettings>.Instance.EachCharacterEntity((model) => {
          if (model.DefaultTeamCharacter) {
            members.Add(model.Color, model.Id);
          }
        });
        Manager<DataManager>.Instance.TeamCharacters = members;
      }
    };
    // Collection starts at 1 for default-unlocked characters and 0 for the rest. On restart, a
    // copy of that map replaces DataManager's collected characters.
    Manager<DataManager>.Instance.OnHolderInitialization += (holder, restart) => {
      Settings<CharacterSettings>.Instance.EachCharacterEntity((model) => {
        if (model.DefaultUnlockedCharacter) {
          holder.collectedCharacters.Add(model.UniqueId, 1);
        } else {
          holder.collectedCharacters.Add(model.UniqueId, 0);
        }
      });

      // Set default team if it needs to restart game
      if (restart) {
        var members = new Dictionary<ulong, ulong>(holder.collectedCharacters.Count);
        foreach (var entry in holder.collectedCharacters) {
          members.Add(entry.Key, entry.Value);
        }
        Manager<DataManager>.Instance.CollectedCharacters = members;
      }
    };
  }

  public void Start() {
    // These scene lookups must succeed before Reset, the attack coroutines or Defeat run, since
    // those use the results without null checks.
    battleController = FindObjectOfType<BattleController>();
    enemyController = FindObjectOfType<EnemyController>();
    puzzleController = FindObjectOfType<PuzzleController>();
    this.enemyView = FindObjectOfType<EnemyView>();
    unitRenderer = FindObjectOfType<UnitRenderer>();
    battleLogic = FindObjectOfType<BattleLogic>();
    Manager<BattleManager>.Instance.OnPlayerDefeated += OnDefeated;
    LoadCharacterModels();
    LoadEnemyModels();
  }

  public void Initialize() {
    Reset();

    var delay = 0f;
    foreach (var unit in unitRenderer.Units) {
      ScaleTween.PingPongOnce(unit, 0.9f, 0.2f, 0, Holoville.HOTween.EaseType.Linear, null);
      delay += 0.05f;
    }
  }

  public void Reset() {
    // Fresh arrays discard all counts from the previous battle.
    effectNow = new int[unitNum];
    effectTotal = new int[unitNum];
    effectPowerSum = new int[unitNum];
    effectRound = new int[unitNum];
    maxCombo = 1;
    Manager<BattleManager>.Instance.IsPlayerAttacking = false;
    unitRenderer.Reset();
    unitRenderer.ClearEffects();
    unitRenderer.PlayAnimation(CharacterState.Idle, 0);
  }

  public void Clear() {
    unitRenderer.ClearEffects();
    unitRenderer.ClearUnits();
  }

  public void SynchronizeTempo(float time) {
    unitRenderer.SynchronizeTempo(time);
    enemyController.PlayAnimation(EnemyState.Idle, time);
  }

  public bool OnClick(int idx) {
    // Accepts only indexes 0 through 3.
    if (idx >= 0 && idx < 4) {
      return true;
    } else {
      return false;
    }
  }

  public void OnFocus(int idx, int num, int combo) {
    // Only a higher combo replaces maxCombo: combos 3 then 2 leave 3.
    if (maxCombo > combo) {
    } else {
      maxCombo = combo;
    }
    effectRound[idx] += num;
    effectNow[idx] += num;
    effectTotal[idx] += num;
  }

  public void PlayFocus() {
    // Units with nothing new since the last focus display are skipped. Each other unit shrinks to
    // 0.75 scale and pulses, passing unit, character and index to OnFocusComplete.
    for (var idx = 0; idx < Manager<UnitManager>.Instance.CharacterCount; ++idx) {
      if (effectRound[idx] <= 0) {
        continue;
      }
      var character = Manager<UnitManager>.Instance.GetTeamMembers()[(UnitColor)idx];
      var unit = unitRenderer.GetUnit(idx);
      unit.transform.localScale = Vector3.one * 0.75f;
      ScaleTween.PingPongOnce(unit, 0.9f, 0.35f, 0.35f, Holoville.HOTween.EaseType.Linear, OnFocusComplete, unit, character, idx);
    }
  }

  private void OnFocusComplete(Holoville.HOTween.TweenEvent evt) {
    // Parameter positions follow the order passed in PlayFocus: 1 is the model and 2 is the index.
    var model = (CharacterModel)evt.parms[1];
    var idx = (int)evt.parms[2];
    // The level comes from the unit's total focus count since its last attack.
    var lv = "LV" + model.GetAttackLevel((uint)effectTotal[idx]);
    var time = Manager<BattleManager>.Instance.GameTime;
    unitRenderer.PlayAnimation(idx, CharacterState.Focus, time);
    unitRenderer.UpdateEffect(idx, model.GetAttackEffect(), lv);
    // Clearing the round count keeps the next PlayFocus from replaying this unit until it is
    // focused again.
    effectRound[idx] = 0;
  }

  public void UpdateDamage() {
    if (maxCombo > 0) {
      // Combos are counted by asynchronously
      CountDamage();
    }
  }

  /// <summary>
  /// Marks the player as attacking and, after 0.15 seconds, totals the power of every unit with
  /// focus counts. It adds the attack skill's bonus: sums of 120 and 80 plus a returned 20 give 220
  /// for the skipping table. It then starts each unit's attack, waits for the enemy defeat
  /// sequence, returns units to idle and plays EnemyAnger.
  /// </summary>
  public IEnumerator CharacterAttack() {
    Manager<BattleManager>.Instance.IsPlayerAttacking = true;

    // Wait for the characters adjusting their combo
    yield return new WaitForSeconds(0.15f);
    Manager<BattleManager>.Instance.ClearSkippingTable();
    var indexes = new List<int>();
    var damage = 0;
    for (var index = 0; index < effectTotal.Length; ++index) {
      if (effectTotal[index] <= 0) {
        continue;
      }
      damage += effectPowerSum[index];
      unitRenderer.PlayAnimation(index, CharacterState.Attack, 0);
      indexes.Add(index);
    }

    // Apply score skill of attack
    damage += (int)Manager<SkillManager>.Instance.Apply(Skill.Attack, damage);
    Manager<BattleManager>.Instance.UpdateSkippingTable(damage);

    yield return new WaitForSeconds(0.2f);

    foreach (var index in indexes) {
      // Unit attacks are not awaited, so they overlap the enemy defeat sequence.
      StartCoroutine(CharacterAttack(index));
    }

    // 撃破演出
    yield return StartCoroutine(enemyController.OnDefeat());

    var time = Manager<BattleManager>.Instance.GameTime;
    unitRenderer.PlayAnimation(CharacterState.Idle, time);

    if (Manager<BattleManager>.Instance.Enemy.HealthPercent >= 100f) {
      // A 0.3 second pause is added when the enemy's health percent is 100 or more.
      yield return new WaitForSeconds(0.3f);
    }

    // Play enemy anger part
    yield return StartCoroutine(EnemyAnger());
  }

  private IEnumerator EnemyAnger() {
    var isDamage = enemyController.GetIsDamage();
    // A damaged enemy plays its shock state on layer 0 and unmasks the puzzle. Otherwise, the
    // enemy's anger animation plays for its longest clip, and the wound event fires. The player
    // then loses the enemy's attack power, the round advances and the blood bar is redrawn on a
    // 1000 scale.
    if (isDamage) {
      // damage performance
      yield return Coroutine.WaitForAnimator(enemyController.Shock(), 0);

      foreach (var member in unitRenderer.Units) {
        ScaleTween.PingPongOnce(member, 0.65f, 0.25f, 0, Holoville.HOTween.EaseType.Linear, null);
      }
      puzzleController.MaskEffect(false);
    } else {
      yield return Coroutine.WaitForAnimator(enemyController.Anger());

      foreach (var member in unitRenderer.Units) {
        ScaleTween.PingPongOnce(member, 0.65f, 0.25f, 0, Holoville.HOTween.EaseType.Linear, null);
      }

      CharacterWoundEvent();
      // Apply enemy damage to player health
      var damage = Manager<BattleManager>.Instance.Enemy.AttackPower;
      Manager<BattleManager>.Instance.ChangePlayerHealth(-damage);
      Manager<BattleManager>.Instance.UpdateRound();
      battleController.UpdateBlood(1000f * (Manager<BattleManager>.Instance.CurrentHealth
                                            / Manager<BattleManager>.Instance.Health));
    }
    // Both branches end here, clearing the attacking flag that CharacterAttack set.
    Manager<BattleManager>.Instance.ResetTick();
    Manager<BattleManager>.Instance.IsPlayerAttacking = false;
  }

  private IEnumerator CharacterAttack(int index) {
    // Each unit attack takes 0.4 seconds: 0.2 before the effect and 0.2 for the effect itself.
    yield return new WaitForSeconds(0.2f);
    var time = 0.2f;
    unitRenderer.EffectAttack(index, time);
    Manager<AudioManager>.Instance.Play(AudioSoundClip.CharacterAttack);
    yield return new WaitForSeconds(time);
    unitRenderer.HitEffect(hitEffect);
    unitRenderer.OnDestroyEffect(index);
    Manager<AudioManager>.Instance.Play(AudioSoundClip.EnemyAttacked);

    // Power is read before the counters are zeroed, so each unit deals its stored power once.
    // effectRound is left untouched.
    var damage = effectPowerSum[index];
    effectNow[index] = 0;
    effectTotal[index] = 0;
    effectPowerSum[index] = 0;
    var realDamage = enemyController.OnAttacked(damage, index);
    // The enemy's returned damage, not the stored power, feeds the score.
    battleController.PreparedCountScoreAttack(realDamage);
  }

  public int GetDamageNow() {
    var sum = 0;
    // Sums only converted power: [50, 0, 30, 0] gives 80. Pending effectNow counts and skill
    // bonuses are not included.
    for (var i = 0; i < effectPowerSum.Length; ++i) {
      var power = effectPowerSum[i];

      sum += power;
    }

    return sum;
  }

  public void Jump() {
    // The first jump starts after 0.15 seconds, and each later unit starts 0.025 seconds after the
    // previous one.
    var delay = 0.15f;
    foreach (var unit in unitRenderer.Units) {
      PositionTween.Parabola(unit, unit.transform.position,
                             0.6f, 0.3f, delay, Holoville.HOTween.EaseType.Linear,
                             OnJumpComplete, unit);
      delay += 0.025f;
    }
  }

  private IEnumerator PlayDefeat() {
    unitRenderer.ClearEffects();
    var delay = 0f;
    var time = 0.5f;
    // Each unit drops 10 units down, staggered by 0.1 seconds. With 4 units, delay ends at 0.4, so
    // the wait of 0.9 covers the last tween, which starts at 0.3 and ends at 0.8.
    foreach (var member in unitRenderer.Units) {
      var position = member.transform.position;
      position.y -= 10f;
      PositionTween.To(member, position, time, delay, Holoville.HOTween.EaseType.EaseInBack, null);
      delay += 0.1f;
    }
    yield return new WaitForSeconds(time + delay);
  }

  protected void OnDefeated() {
    StartCoroutine(Defeat());
  }

  protected IEnumerator Defeat() {
    // The enemy attack plays first. After the units drop, the player's health is reset, the enemy
    // mask is cleared and the Score scene loads.
    Manager<BattleManager>.Instance.EnemyAttack();
    yield return new WaitForSeconds(0.7f);

    yield return StartCoroutine(PlayDefeat());
    battleController.ResetUserHealth();
    this.enemyView.OutEnemyMask();
    this.enemyView.AfterOutEnemyMask();
    Manager<SceneManager>.Instance.Goto(Scene.Score);
  }

  private void OnJumpComplete(Holoville.HOTween.TweenEvent evt) {
    GameObject unit = evt.parms.First() as GameObject;
    var time = Manager<BattleManager>.Instance.GameTime;
    // Restarting Idle at the shared game time keeps each landed unit in step with the battle
    // tempo.
    unit.GetComponent<Animator>().Play(CharacterState.Idle.ToString(), 0, time);
  }

  private void CountDamage() {
    var values = Enum.GetValues(typeof(UnitColor));
    Dictionary<UnitColor, CharacterModel> models = Manager<UnitManager>.Instance.GetTeamMembers();
    // Every UnitColor value is used as an array index, and its team member is looked up only when
    // counts are pending. Each color must therefore fit within unitNum and have a team member.
    foreach (UnitColor color in values) {
      if (0 < effectNow[(int)color]) {
        var model = models[color];
        var multiplier = model.GetAttackMultiplier((uint)effectTotal[(int)color]);
        // Pending counts become damage at the current combo, scaled by the total-count multiplier
        // and truncated: a base of 100 and multiplier 1.5 add 150.
        effectPowerSum[(int)color] += (int)(battleLogic.CountDamage(effectNow[(int)color], maxCombo) * multiplier);
        effectNow[(int)color] = 0;
      }
    }
    // Resetting to 1 starts combo tracking fresh for the next batch of counts.
    maxCombo = 1;
  }

  private void RestoreBlood() {
    // Redraws the blood bar on the same 1000 scale as EnemyAnger.
    battleController.UpdateBlood(1000f * (Manager<BattleManager>.Instance.CurrentHealth
                                          / Manager<BattleManager>.Instance.Health));
  }

  protected void LoadCharacterModels() {
    // Each character model is loaded into UnitManager. Purchasable ones are also registered as
    // store goods, with ProductName used as both name and description.
    Settings<CharacterSettings>.Instance.EachCharacterEntity((model) => {
      Manager<UnitManager>.Instance.Load(model);
      if (model.Purchasable) {
        Manager<StoreManager>.Instance.AddVirtualGood(model.ProductId, model.ProductName, model.ProductName);
      }
    });
  }

  protected void LoadEnemyModels() {
    // Each enemy model is loaded into EnemyManager.
    Settings<EnemySettings>.Instance.EachEnemyEntity((model) => {
      Manager<EnemyManager>.Instance.Load(model);
    });
  }
}
