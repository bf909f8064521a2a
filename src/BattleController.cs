/*
 * Runs a battle scene and its health bars. Start wires this controller to the battle and scene
 * manager singletons. After that, each frame advances the battle timer and either drains countdown
 * health or eases the shade bar toward the real health value. Scene enter and leave callbacks
 * start, resume, pause and finish a battle. The startFromDead flag set by LastTurnIncrease makes
 * the next entry continue the current stage instead of resetting score and health. Player input
 * steps a two-state combo automaton that sends the battle manager back to its attack phase. Score,
 * lightening counts and stage progress go to the data manager and are reported to the analytics,
 * event and game-center managers.
 */
using System;
using System.Collections;
using System.Linq;
using Elnedor.Unity.Tween;
using UnityEngine;
using UnityEngine.UI;

public class BattleController : MonoBehaviour
{
	protected enum ComboStreak
	{
		Waiting, Success
	}

	[SerializeField]
	private RollingText score;

	[SerializeField]
	private Animator battleAnimator;

	[SerializeField]
	private Animator tempoAnimator;

	[SerializeField]
	private Text stageName;

	[SerializeField]
	private GameObject unitHealthSlider;

	[SerializeField]
	private GameObject unitHealthShadeSlider;

	[SerializeField]
	private GameObject enemyHealthSlider;

	[SerializeField]
	private GameObject mainCamera;

	private EnemyController enemyController;

	private PuzzleController puzzleController;

	private EffectController effectController;

	private EnemyView enemyView;

	private TipsRenderer tipsRenderer;

	/// <summary>
	/// True between LastTurnIncrease and the next battle entry. While it is set, StartBattle skips
	/// the stage, score and health reset and then clears it. FinishBattle also clears it when
	/// leaving.
	/// </summary>
	private bool startFromDead;

	/// <summary>
	/// Value shown on the shade slider. It eases down toward targetBlood, the value on the main
	/// health slider, so lost health shows as a trailing shade.
	/// </summary>
	private float nowBlood;

	private float targetBlood;

	/// <summary>
	/// Set by Pause and cleared by Resume. While it is true, UserHealthCountDown does nothing.
	/// </summary>
	private bool onPause;

	protected Automata<ComboStreak> comboStreakAutomata;

	private void Awake()
	{
		// The countdown drain is applied once per frame, so this cap also sets how fast health
		// drains in real time.
		Application.targetFrameRate = 30;
		this.stageName.gameObject.SetActive(false);
	}

	private void Start()
	{
		this.effectController = GetComponent<EffectController>();
		this.enemyController = FindObjectOfType<EnemyController>();
		this.puzzleController = FindObjectOfType<PuzzleController>();
		this.enemyView = FindObjectOfType<EnemyView>();
		this.tipsRenderer = FindObjectOfType<TipsRenderer>();
		this.startFromDead = false;
		// Waiting calls ToAttackPhase and moves to Success once IsComboSuccess is true. Success
		// calls ToAttackPhase only during the pending phase, and its transition condition is
		// always true, so the following step returns to Waiting.
		this.comboStreakAutomata = new Automata<ComboStreak>(ComboStreak.Waiting);
		this.comboStreakAutomata
			.Configure(ComboStreak.Waiting)
				.OnState(() => {
					Manager<BattleManager>.Instance.ToAttackPhase();
				})
				.Transit(ComboStreak.Success, () => {
					return Manager<BattleManager>.Instance.IsComboSuccess();
				});
		this.comboStreakAutomata
			.Configure(ComboStreak.Success)
				.OnState(() => {
					if (Manager<BattleManager>.Instance.IsPendingPhase()) {
						Manager<BattleManager>.Instance.ToAttackPhase();
					}
				})
				.Transit(ComboStreak.Waiting, () => {
					return true;
				});
		Manager<BattleManager>.Instance.OnChangeBackground += new BattleManager.ChangeBackgroundHandler(OnChangeBackground);
		Manager<BattleManager>.Instance.OnUserHealthReset += new BattleManager.UserHealthResetHandler(ResetUserHealth);
		Manager<BattleManager>.Instance.OnEnemyHealthSwitch += new BattleManager.EnemyHealthSwitchHandler(SwitchEnemyHealth);
		Manager<SceneManager>.Instance.OnEnter(Scene.Battle, StartBattle);
		Manager<SceneManager>.Instance.OnLeave(Scene.Battle, FinishBattle);
		// Both bar values start at the slider maximum, matching the full health set by
		// ResetUserHealth.
		this.nowBlood = this.unitHealthSlider.GetComponent<Slider>().maxValue;
		this.targetBlood = this.nowBlood;
	}

	private void Update()
	{
		BattleManager battleManager = Manager<BattleManager>.Instance;
		battleManager.AdvanceElapsedTimer();
		// During the puzzle countdown, health drains directly and both bars snap to it. Otherwise
		// the shade bar eases toward the last value given to UpdateBlood.
		if (this.puzzleController.IsCountDown()) {
			this.UserHealthCountDown();
		} else {
			this.UpdateUserHealth();
		}
	}

	public void OnInput()
	{
		this.comboStreakAutomata.Update();
	}

	public void StartBattle(bool entering)
	{
		// When entering is true, the battle starts in full. When it is false, any running
		// coroutines are stopped and the paused battle is restarted through Resume.
		if (entering) {
			Manager<SkillManager>.Instance.SetTeam(Manager<UnitManager>.Instance.Team);
			// The enemy controller receives the flag before it is cleared below, so it can tell a
			// continued battle from a fresh one.
			this.enemyController.OnEnemyClean(this.startFromDead);
			if (!this.startFromDead) {
				Manager<BattleManager>.Instance.ResetCurrentStage();
				Manager<BattleManager>.Instance.ResetPlayerHealth();
				Manager<QuestManager>.Instance.OnReset(QuestType.Round);
				this.ResetScoreSetting();
				this.ResetUserHealth();
				this.enemyController.ResetEnemyTurn();
			} else {
				this.startFromDead = false;
			}
			this.puzzleController.StartBattle();
			this.HyperSpace();
		} else {
			// Cancels the unpause started by Pause, or any other coroutine, so that only Resume's
			// unpause runs.
			this.StopAllCoroutines();
			StartCoroutine(this.Resume());
		}
	}

	public void FinishBattle(bool leaving)
	{
		// When leaving is true, the battle is torn down, the speed is reset to 1, progress is
		// saved and the music returns to Home. When it is false, the battle is only paused.
		if (leaving) {
			this.startFromDead = false;
			this.stageName.text = string.Empty;
			this.tipsRenderer.Hide();
			Manager<BattleManager>.Instance.StopBattle();
			this.comboStreakAutomata.Stop();
			this.enemyController.HideEnemy();
			this.enemyView.ResetRenderer();
			this.tempoAnimator.gameObject.SetActive(false);
			this.puzzleController.Clear();
			Manager<BattleManager>.Instance.ChangeSpeed(1f);
			Manager<DataManager>.Instance.Save();
			Manager<AudioManager>.Instance.Play(AudioMusicClip.Home);
		} else {
			this.Pause();
		}
	}

	/// <summary>
	/// The tempo animator is turned on only after the puzzle unpause routine has finished. The
	/// combo state machine that Pause stopped starts again.
	/// </summary>
	IEnumerator Resume()
	{
		this.ChangeStageName(Manager<BattleManager>.Instance.Enemy.Name);
		Manager<BattleManager>.Instance.StartBattle();
		this.comboStreakAutomata.Start();
		this.onPause = false;
		yield return StartCoroutine(this.puzzleController.Pause(true));
		this.tempoAnimator.gameObject.SetActive(true);
	}

	/// <summary>
	/// Reverses what Resume starts: it stops the battle and the automaton, hides the stage name and
	/// tempo animator, and saves so progress survives while the battle is paused.
	/// </summary>
	private void Pause()
	{
		this.stageName.gameObject.SetActive(false);
		Manager<BattleManager>.Instance.StopBattle();
		this.comboStreakAutomata.Stop();
		this.onPause = true;
		StopAllCoroutines();
		StartCoroutine(this.puzzleController.Pause(false));
		Manager<DataManager>.Instance.Save();
		this.tempoAnimator.gameObject.SetActive(false);
	}

	public void BackgroundForward()
	{
		Manager<ResourceManager>.Instance.Load<BackgroundViewRenderer>().PlayForwardAnimation();
	}

	public void PreparedCountScoreCombo(int comboNow)
	{
		comboNow -= 1;
	}

	public void PreparedCountScoreAttack(int damage)
	{
		// The score gain is the damage plus the Extension skill bonus rounded up. For example,
		// damage 10 with a bonus of 2.3 adds 13.
		damage += (int)Mathf.Ceil(Manager<SkillManager>.Instance.Apply(Skill.Extension, damage));
		this.ChangeScore(damage);
	}

	public void PreparedCountScoreBonus(int userHealthLeft, int enemyDef)
	{
	}

	public bool NextStage(uint stageId, EnemyModel model)
	{
		// The completed stage is reported with the old enemy and stage before SetStage replaces
		// them. The return value tells whether the new enemy's background sprite differs from the
		// old one.
		EnemyModel oldModel = Manager<BattleManager>.Instance.Enemy;
		Manager<AnalyticsManager>.Instance.CompletedStage(
			Manager<BattleManager>.Instance.Stage.Id,
			oldModel.Name,
			(ulong)this.score.GetTargetNum(),
			Manager<DataManager>.Instance.HighestScore,
			(ulong)this.enemyController.GetUsedRound(),
			(ulong)this.puzzleController.GetTotalCombo(),
			(ulong)this.puzzleController.GetTotalDamage(),
			(ulong)this.puzzleController.GetMaxCombo(),
			(ulong)this.puzzleController.GetTotalBlock(),
			Manager<UnitManager>.Instance.Team,
			Manager<UnitManager>.Instance.GetTeamMembers());
		Manager<BattleManager>.Instance.SetStage(stageId);
		Manager<EventManager>.Instance.OnStageReached(Manager<BattleManager>.Instance.Stage.GetStageOrder());
		Manager<GameCenterManager>.Instance.CheckStage((int)Manager<BattleManager>.Instance.Stage.GetStageOrder());
		return oldModel.BackgroundSprite != model.BackgroundSprite;
	}

	public void CallNewEnemy()
	{
		Manager<BattleManager>.Instance.StartBattle();
		this.comboStreakAutomata.Start();
		EnemyModel enemy = Manager<BattleManager>.Instance.Enemy;
		// Health is reset before UpdateEnemy so the new enemy is shown at full health.
		enemy.ResetHealth();
		this.enemyController.UpdateEnemy (enemy);
		this.BackgroundForward();
		Manager<BattleManager>.Instance.UpdateRound();
	}

	public void OnLighteningIncreace(Vector3 originPos, GameObject lightening, int change)
	{
		GameObject lighteningWaitingBack = UnityEngine.Object.Instantiate<GameObject>(lightening);
		// The copy is parented next to the bolt counter, moves linearly to the counter's position
		// over 0.3 seconds, and is then removed by the tween callback.
		lighteningWaitingBack.transform.parent = Manager<ResourceManager>.Instance.Load<BoltViewRenderer>().GetObjectTransform().parent;
		lighteningWaitingBack.transform.position = originPos;
		PositionTween.To(lighteningWaitingBack, Manager<ResourceManager>.Instance.Load<BoltViewRenderer>().GetObjectTransform().position, 0.3f, 0, Holoville.HOTween.EaseType.Linear, CommonTweenCallback.Remove, lighteningWaitingBack);
		this.OnSaveLighteningIncrease(change);
		this.effectController.CreateByTime(BattleEffect.GetLightening, new Vector3 (), 1f);
		Manager<AudioManager>.Instance.Play(AudioSoundClip.GetLightening);
	}

	public void OnSaveLighteningIncrease(int change)
	{
		// Both the free and the per-round counts grow by the same amount and are saved at once.
		Manager<DataManager>.Instance.FreeLightenings += (ulong)change;
		Manager<DataManager>.Instance.RoundLightenings += (ulong)change;
		Manager<DataManager>.Instance.Save();
	}

	public void OnChangeBackground()
	{
		EnemyModel enemy = Manager<BattleManager>.Instance.Enemy;
		if (enemy != null) {
			Manager<ResourceManager>.Instance.Load<BackgroundViewRenderer>().Change(enemy.BackgroundSprite, enemy.ForegroundSprite);
		}
	}

	public bool CanPausing()
	{
		// Pausing is allowed only in the waiting phase and while the puzzle itself is not waiting.
		return Manager<BattleManager>.Instance.IsWaitingPhase() && !this.puzzleController.IsWaiting();
	}

	public bool CanTurnIncrease()
	{
		return this.enemyController.CanTurnIncrease();
	}

	public void TurnIncrease()
	{
		this.enemyController.TurnIncrease(1);
	}

	public bool CanLastTurnIncrease()
	{
		return this.enemyController.CanLastTurnChange();
	}

	public bool IsRetryAvailable()
	{
		// A retry needs the last-turn extension to be available and a stage level above 15. For
		// example, a stage at level 15 returns false.
		if (this.CanLastTurnIncrease() && Manager<BattleManager>.Instance.Stage.Level > 15) {
			return true;
		}
		return false;
	}

	public void LastTurnIncrease()
	{
		// Grants 3 more turns, sets the pending phase and startFromDead, then re-enters the battle
		// scene, so StartBattle takes its continue path.
		this.enemyController.LastTurnChange(3);
		Manager<BattleManager>.Instance.ToPendingPhase();
		this.startFromDead = true;
		Manager<SceneManager>.Instance.Goto(Scene.Battle);
	}

	public void PlayAnimation(BattleState state, float time = 0)
	{
		// Only the countdown state is started at the given normalized time, so it can resume
		// mid-animation. Other states play from the animator's default.
		if (state == BattleState.CountDown) {
			this.battleAnimator.Play(state.ToString(), 0, time);
		} else {
			this.battleAnimator.Play(state.ToString());
		}
	}

	public bool IsStartFromDead()
	{
		return this.startFromDead;
	}

	public void ChangeStageName(string name)
	{
		// The final boss keeps the stage name hidden; Resume and others show it through this
		// method.
		if (Manager<BattleManager>.Instance.IsFinalBoss) {
			return;
		}
		this.stageName.text = name;
		this.stageName.gameObject.SetActive(true);
	}

	public void SynchronizeTempo(float time)
	{
		this.tempoAnimator.gameObject.SetActive(true);
		this.tempoAnimator.JumpTo(time);
		Manager<ResourceManager>.Instance.Load<BackgroundViewRenderer>().PlayIdleAnimation(time);
	}

	private void ChangeScore(int change)
	{
		// Adds the change to the current score and raises the high score when it is exceeded. For
		// example, current 90, high 100 and change 20 set both to 110.
		ulong score = Manager<DataManager>.Instance.CurrentScore;
		score += (ulong)change;
		if (score > Manager<DataManager>.Instance.HighestScore) {
			Manager<DataManager>.Instance.HighestScore = score;
		}
		Manager<DataManager>.Instance.CurrentScore = score;
		Manager<EventManager>.Instance.OnScoreReached(score);
		Manager<GameCenterManager>.Instance.Check(GameCenterAchievementMethod.ScoreMaster, (int)score);
		this.effectController.CreateByTime(BattleEffect.Score, new Vector3(), 1f);
		this.score.Play(score);
	}

	public void HyperSpace(Action callback = null)
	{
		Manager<ResourceManager>.Instance.Load<BackgroundViewRenderer>().PlayBackgroundAnimation();
		this.puzzleController.HyperSpace(callback);
		ShakeTween.Position(this.mainCamera, 2.5f, 60, 0.05f);
	}

	public void UpdateUserHealth()
	{
		// The shade drops by a fifth of the gap, but at least 0.2 per frame. For example, from 100
		// toward 50 it shows 90, then 82. A rise of more than 0.1, such as healing, snaps it
		// straight up.
		if (nowBlood - targetBlood > 0.001f) {
			this.nowBlood -= Mathf.Max(0.2f, (this.nowBlood - this.targetBlood) / 5);
		} else if (this.targetBlood - this.nowBlood > 0.1f) {
			this.nowBlood = this.targetBlood;
		}
		this.unitHealthShadeSlider.GetComponent<Slider>().value = this.nowBlood;
	}

	public void UserHealthCountDown()
	{
		if (this.onPause) {
			return;
		}
		if (Manager<BattleManager>.Instance.CountDownHealth > 0) {
			// The drain is 2 × timeScale per frame plus the Energy skill bonus, capped at the
			// remaining health. For example, 1.5 health with a drain of 2 subtracts 1.5 and
			// reaches 0.
			float damage = Time.timeScale * 2;
			damage += Manager<SkillManager>.Instance.Apply(Skill.Energy, damage);
			Manager<BattleManager>.Instance.ChangeCountDownHealth(-Mathf.Min(damage, Manager<BattleManager>.Instance.CountDownHealth));
			this.targetBlood = Manager<BattleManager>.Instance.CountDownHealth;
			this.nowBlood = this.targetBlood;
			this.unitHealthSlider.GetComponent<Slider>().value = Manager<BattleManager>.Instance.CountDownHealth;
			this.unitHealthShadeSlider.GetComponent<Slider>().value = Manager<BattleManager>.Instance.CountDownHealth;
		}
		// Once countdown health is zero, the puzzle's error handler is called only when the combo
		// is at most 1. It is rechecked every frame, so an ongoing combo delays it.
		if (Manager<BattleManager>.Instance.CountDownHealth <= 0 && this.puzzleController.Combo <= 1) {
			this.puzzleController.OnError(null);
		}
	}

	public void UpdateBlood(float bloodNow)
	{
		// Moves the main slider at once; UpdateUserHealth then eases the shade slider toward it.
		this.targetBlood = bloodNow;
		this.unitHealthSlider.GetComponent<Slider>().value = this.targetBlood;
	}

	public void UpdateTimeCD(float healthNow)
	{
		// Only stores the value; the bars show it on the next countdown frame.
		Manager<BattleManager>.Instance.CountDownHealth = healthNow;
	}

	public void ResetUserHealth()
	{
		this.unitHealthSlider.GetComponent<Slider>().value = this.unitHealthSlider.GetComponent<Slider>().maxValue;
		this.unitHealthShadeSlider.GetComponent<Slider>().value = this.unitHealthShadeSlider.GetComponent<Slider>().maxValue;
		this.nowBlood = this.unitHealthSlider.GetComponent<Slider>().maxValue;
		this.targetBlood = this.nowBlood;
	}

	public void RebaseUserHealth()
	{
		// After the manager rebases countdown health, both bars snap to it with no trailing shade.
		Manager<BattleManager>.Instance.RebaseCountDownHealth();
		this.targetBlood = Manager<BattleManager>.Instance.CountDownHealth;
		this.nowBlood = this.targetBlood;
		this.unitHealthSlider.GetComponent<Slider>().value = Manager<BattleManager>.Instance.CountDownHealth;
		this.unitHealthShadeSlider.GetComponent<Slider>().value = Manager<BattleManager>.Instance.CountDownHealth;
	}

	public void SwitchEnemyHealth(bool isEnable)
	{
		this.enemyHealthSlider.SetActive(isEnable);
	}

	private void ResetScoreSetting()
	{
		Manager<DataManager>.Instance.CurrentScore = 0;
		this.score.Reset();
	}
}
