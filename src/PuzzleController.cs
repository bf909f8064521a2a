/*
 * Runs the tap-to-clear planet board for a battle, keeping it in step with the music tempo. Board
 * state lives in three parallel column-by-row arrays: cells, defaultPositions and colorMaps. In
 * colorMaps, 0 to 3 are colors, values above 3 are special blocks and -1 marks a cell for removal.
 * A tap reaches AddClickBlock through each block's ClickEvent and counts only while the reference
 * planet's input window is open. OnClickSuccess then marks cells -1, and the ProcessDrop coroutine
 * replaces them, shifting columns down and refilling from the top. Misses go to OnError, which
 * drains countdown health or ends the run into the attack phase. UpdateMusic runs once a second
 * and drives the music loop and level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Elnedor.Unity.Utilities;
using Elnedor.Unity.Tween;
using Holoville.HOTween;

public class PuzzleController : MonoBehaviour
{
	#region Fields

	[SerializeField]
	protected GameObject mainGameCamera;

	[SerializeField]
	protected GameObject puzzleMask;

	[SerializeField]
	protected GameObject uiContainer;

	#endregion

	#region Properties
	
	/// <summary>
	/// Holds the combo number the next successful tap will score; ResetCombo sets it to
	/// startComboNumber and AddCombo increments it after each hit.
	/// </summary>
	protected int currentComboNum;

	protected int startComboNumber = 1;

	#endregion

	#region private fields

	/// <summary>
	/// Indexed [column, row], with row 0 at the bottom and row Rows-1 at the top, where new blocks
	/// enter. Each block's name "column_row" must match its slot here, because GetBlockPos reads
	/// positions back from names.
	/// </summary>
	private GameObject[,] cells;

	/// <summary>
	/// Home position of each slot, captured in CreatePuzzle; MoveGrid, SwapBlocks and
	/// AddNewBlockOnTop move blocks toward these points.
	/// </summary>
	private Vector3[,] defaultPositions;

	/// <summary>
	/// Logical board read by the match, drop and no-more-move checks: 0 to 3 index the current
	/// sprite list, above 3 is a BLOCK_DEFINE special, and -1 is waiting for ProcessDrop.
	/// </summary>
	private int[,] colorMaps;

	/// <summary>
	/// Counts, per column, the blocks added during the current drop; AddNewBlockOnTop uses it to
	/// offset the spawn row, and it is cleared after each drop.
	/// </summary>
	private int[] fallDownAry;

	/// <summary>
	/// Highest combo of the current run; a value above 0 means a run is underway, which changes how
	/// misses are handled. It is set back to 0 when the run ends in OnError.
	/// </summary>
	private int maxRoundCombo;

	private int currentAttackNum;

	/// <summary>
	/// Counts UpdateMusic ticks since the music last jumped to its loop point.
	/// </summary>
	private int tempo;

	/// <summary>
	/// Countdown health recorded at the previous hit, so a Great-timed hit can restore the health
	/// lost since then.
	/// </summary>
	private float lastClickHealth;

	/// <summary>
	/// Music level, starting at 1; UpdateMusic raises it as combos grow, and OnError sets it back
	/// to 1 when a run ends.
	/// </summary>
	private int level = 1;
	
	/// <summary>
	/// True while a clear and its drop are in progress; AddClickBlock ignores taps until
	/// ProcessDrop clears it.
	/// </summary>
	private bool setWaiting;

	/// <summary>
	/// Mirrors the reference planet's enabled state, which opens and closes the input window on
	/// each beat.
	/// </summary>
	private bool blockEnabled;

	/// <summary>
	/// Records whether a hit landed during the current input window; a window that closes with no
	/// hit during a run counts as a miss.
	/// </summary>
	private bool isInput;

	private bool isInitialized;

	private bool isPausing;

	/// <summary>
	/// Set by the first hit of a run, when countdown health is reset; cleared when the run ends.
	/// </summary>
	private bool startCountDown;

	/// <summary>
	/// Set by OnError; while it is set, UpdateMusic treats the music as idle. A hit or a music
	/// reset clears it.
	/// </summary>
	private bool isMiss;

	private bool isGameOver;

	#endregion

	#region private refs

	private BattleController battleController;

	private BlockController blockController;

	private EnemyController enemyController;

	private UnitController unitController;

	private EffectController effectController;

	private PuzzleRenderer puzzleRenderer;

	private PlanetRenderer referencePlanet;

	private TipsRenderer tipsRenderer;

	private BattleLogic battleLogic;

    
    private int dataTotalCombo; 
    private int dataTotalDamage;
    private int dataMaxCombo; 
    private int dataTotalBlock;

	/// <summary>
	/// Number of barrier blocks spawned and not yet cleared; GetBlockDefine stops spawning barriers
	/// once this reaches BarrierSize.
	/// </summary>
	private int nowBarrierNum;

	#endregion

	#region Init and Destory

	/// <summary>
	/// Looks up collaborators before subscribing to their events. Reset needs tipsRenderer, so it
	/// must come after these lookups. The board itself is not built here but when an enemy shows.
	/// </summary>
	private void Start()
	{

		battleController = FindObjectOfType<BattleController>();
		blockController = FindObjectOfType<BlockController>();
		effectController = FindObjectOfType<EffectController>();
		battleLogic = FindObjectOfType<BattleLogic>();
		
		puzzleRenderer = FindObjectOfType<PuzzleRenderer>();
		tipsRenderer = FindObjectOfType<TipsRenderer>();

		unitController = FindObjectOfType<UnitController>();
		unitController.CharacterWoundEvent += OnCharacterWound;
		
		enemyController = FindObjectOfType<EnemyController>();
		enemyController.DeadEnemyAttackedEvent += OnEnemyShow;
		enemyController.UnitJumpEvent += UnitJump;

		Manager<BattleManager>.Instance.OnPlayerDefeated += StartDropPuzzle;
		Manager<BattleManager>.Instance.OnChangeRounds += UpdateRound;
        
		Reset();
	}

	private void Update()
	{
		// Advances the battle clock every frame; GameTime is the shared phase used by
		// SynchronizeTempo and the animations.
		Manager<BattleManager>.Instance.UpdateTime();
	}

	/// <summary>
	/// Allocates new empty grid arrays at the current settings size and clears all run state.
	/// isGameOver is not touched here; StartBattle clears it.
	/// </summary>
	private void Reset()
	{
		int columns = Settings<GameSettings>.Instance.Columns;
		int rows = Settings<GameSettings>.Instance.Rows;
		
		cells = new GameObject[columns, rows];
		defaultPositions = new Vector3[columns, rows];
		colorMaps = new int[columns, rows];
		fallDownAry = new int[columns];

		ResetCombo();
		currentAttackNum = 0;
		maxRoundCombo = 0;
		tempo = 0;
		level = 1;
		nowBarrierNum = 0;

		setWaiting = false;
		blockEnabled = false;
		isInput = false;
		isInitialized = false;
		isPausing = false;
		startCountDown = false;
		isMiss = false;
		
		ShowMask(false);

		tipsRenderer.gameObject.SetActive(true);
		tipsRenderer.Hide();
        
        // For Achievement
        dataTotalCombo = 0; 
        dataTotalDamage = 0;
        dataMaxCombo = 0; 
        dataTotalBlock = 0;

	}

	private void ResetCamera()
	{
		// Recenters the camera in x and y while keeping its depth; it is used as the completion
		// callback after camera shakes.
		mainGameCamera.transform.localPosition = new Vector3(0, 0, mainGameCamera.transform.localPosition.z);
	}
	
	#endregion

	#region Game play flow control functions

	public void StartBattle()
	{
		// Round combo and lightening counters carry over when the battle restarts after a defeat,
		// and start from zero otherwise.
		if(!battleController.IsStartFromDead())
		{
			Manager<DataManager>.Instance.RoundCombo = 0;
			Manager<DataManager>.Instance.RoundLightenings = 0;
		}
		
		isGameOver = false;
		ShowMask(true);
		MaskEffect(false);

		// Must run before StartInput and SynchronizeTempo, which both use referencePlanet.
		CreateReferencePlanet();

		unitController.Initialize();
		effectController.ClearDanger();
		Invoke("StartInput", 0.1f);

		// UpdateMusic starts after 0.5 s and repeats every second until Clear cancels all invokes.
		InvokeRepeating("UpdateMusic", 0.5f, 1.0f);

		ResetCamera();
		
		Manager<QuestManager>.Instance.OnReset(QuestType.Turn);
		Manager<QuestManager>.Instance.OnReset(QuestType.Simultaneity);
		
		Manager<AudioManager>.Instance.MusicTime = 0;
		Manager<AudioManager>.Instance.StopMusic();
	}

	/// <summary>
	/// With pauseFinish true this resumes: it waits 0.5 s, shows the cells again and resyncs their
	/// animation to GameTime. With false it hides everything at once. Before the board exists it
	/// only changes nothing.
	/// </summary>
	public IEnumerator Pause(bool pauseFinish) 
	{
		if(pauseFinish)
		{
			yield return new WaitForSeconds(0.5f);
		}

		if(!isInitialized)
		{
			yield break;
		}

		foreach (GameObject cell in cells)
		{
			cell.SetActive(pauseFinish);
		}

		if(pauseFinish)
		{
			SynchronizeTempo();
		}
		
		tipsRenderer.gameObject.SetActive(pauseFinish);
		ShowMask(pauseFinish);
		isPausing = !pauseFinish;
	}

	public bool IsWaiting()
	{
		return setWaiting;
	}

	public bool IsCountDown()
	{
		return startCountDown;
	}
	
	public void Clear()
	{
		effectController.Clear();
		// Stops every pending Invoke and InvokeRepeating on this component, including the
		// UpdateMusic loop and a delayed SynchronizeTempo.
		CancelInvoke();
		Reset();
	}
	
	#endregion
	
	#region Generate cell functions
	private void RecyclePuzzle()
	{
		foreach (GameObject planet in cells)
		{
			// Slots may still be empty, for example before CreatePuzzle has filled the grid.
			if(planet != null) 
			{
				blockController.Reset(planet);
				puzzleRenderer.Recycle(planet);
			}
		}
	}

	private void RecyclePuzzle(GameObject planet)
	{
		if(planet != null) 
		{
			blockController.Reset(planet);
			puzzleRenderer.Recycle(planet);
		}
	}

	/// <summary>
	/// Handles a tap on a block. The tap succeeds only inside the input window and when
	/// OnClickSuccess clears something; it then starts the drop, scores the combo and maintains
	/// countdown health. Otherwise it is treated as a miss.
	/// </summary>
	private void AddClickBlock(GameObject cleanBlock)
	{
		// Taps are dropped while paused, after defeat, during a running drop or while the mask is
		// shown.
		if(isPausing || isGameOver || setWaiting || puzzleRenderer.IsShowMask || Manager<BattleManager>.Instance.IsPlayerDefeated())
		{
			return;
		}

		// Stays -1 when the tap comes outside the input window; the miss branch below uses it to
		// choose a tip.
		int blockType = -1;
		Manager<QuestManager>.Instance.OnReset(QuestType.Simultaneity);
		
		if(blockEnabled)
		{
			Index blockPos = GetBlockPos(cleanBlock);
			blockType = colorMaps[blockPos.X, blockPos.Y];
			
			bool canMove = OnClickSuccess(cleanBlock);
			if(canMove)
			{
				ComboPuzzleEffect(true);
				// StartCoroutine runs ProcessDrop at once up to its first wait, so its combo text
				// shows currentComboNum before the AddCombo call below.
				StartCoroutine(ProcessDrop(cleanBlock, blockType));

                Transform lightening = cleanBlock.transform.FindChild("Lightening");
                if (null != lightening) {
                        // The tapped block's lightening is reported here; ProcessDrop skips the
                        // tapped block when it reports lightening for the other cleared blocks.
                        OnClickLightening(cleanBlock.transform.position, lightening.gameObject);
				}

				AddCombo();
				unitController.PlayFocus();
				// AddCombo has already incremented the counter, so this receives the number of the
				// next hit.
				battleController.PreparedCountScoreCombo(currentComboNum);
				
				isMiss = false;
				isInput = true;
				Manager<QuestManager>.Instance.FinishQuestHint();

				// The first hit of a run resets countdown health and the turn quest. Later hits
				// keep health from draining when they are Great. Example: lastClickHealth is 8 and
				// health has fallen to 6.5; a Great hit puts it back to 8, while a weaker hit
				// leaves 6.5 and records that value.
				if(!startCountDown)
				{
					startCountDown = true;
					Manager<BattleManager>.Instance.ResetCountDownHealth();
					lastClickHealth = 0;
					Manager<QuestManager>.Instance.OnReset(QuestType.Turn);
				}
				else if(Manager<BattleManager>.Instance.CountDownHealth > 0)
				{
					if(lastClickHealth <= 0)
					{
						lastClickHealth = Manager<BattleManager>.Instance.CountDownHealth;
					}

					if(referencePlanet.Tempo == TEMPO.Great)
					{
						Manager<BattleManager>.Instance.CountDownHealth = lastClickHealth;
					}

					lastClickHealth = Manager<BattleManager>.Instance.CountDownHealth;
				}
				
				if(referencePlanet.Tempo == TEMPO.Great)
				{
					Manager<QuestManager>.Instance.OnCalculate(QuestArgument.GreatTiming, 1);
				}

				return;
			}
		}

		// Reached when the tap was outside the window or nothing could be cleared.
		ComboPuzzleEffect(false);

		// With no run underway there is no penalty; the board is masked, a tip explains the
		// reason, and the mask hides itself after 0.75 s. During a run the miss costs countdown
		// health through OnError.
		if(maxRoundCombo <= 0)
		{
			MaskEffect(true);
			
			if(blockEnabled)
			{
				if(blockType == (int)BLOCK_DEFINE.BARRIER) 
				{
					tipsRenderer.CantBarrier();
				}
				else 
				{
					tipsRenderer.SingleTouch();
				}
			}
			else
			{
				tipsRenderer.WrongTempo();
			}
			
			StartCoroutine( AutoHideMask() );
		}
		else
		{
			OnError(GetBlockPos(cleanBlock));
		}
	}

	#endregion

	#region Puzzle Status

	public int Combo { get { return currentComboNum; } }

	public void ResetCombo()
	{
		// startComboNumber is 1, so a reset run scores its first hit as combo 1.
		currentComboNum = startComboNumber;
	}

	/// <summary>
	/// Showing the mask also freezes every block animator. Hiding it restarts them at the current
	/// GameTime once the board exists, so blocks rejoin the beat in phase.
	/// </summary>
	public void MaskEffect(bool isShow)
	{
		puzzleRenderer.MaskEffect(puzzleMask, isShow);
		
		if(!isShow)
		{
			tipsRenderer.Hide();
			if(isInitialized)
			{
				SynchronizeTempo();
			}
		}
		else
		{
			PausePuzzle();
		}
	}

	#endregion

	#region Hyper Space

	/// <summary>
	/// Without a callback, the effect ends by calling a new enemy and building the board if it is
	/// not built yet.
	/// </summary>
	public void HyperSpace(Action callback = null)
	{
		if(callback == null)
		{
			callback = OnHyperSpaceComplete;
		}
		
		Manager<AudioManager>.Instance.Play( AudioSoundClip.HyperSpace );
		effectController.ShowHyperSpace(callback);
	}
	
	protected void UpdateRound(int round)
	{
		var time = Manager<BattleManager>.Instance.GameTime;
		
		// Rounds up to DangerRound play the countdown animation and danger effect, except against
		// the final boss.
		if(round <= Settings<GameSettings>.Instance.DangerRound && !Manager<BattleManager>.Instance.IsFinalBoss)
		{
			battleController.PlayAnimation(BattleState.CountDown, time);
			effectController.ShowDanger(time);
		}
		else
		{
			battleController.PlayAnimation(BattleState.In, time);
			effectController.ClearDanger();
		}
	}

	#endregion

	#region Data for Game Report

	public void ShowMask(bool isShow) 
	{
		// Only toggles the mask sprite, unlike MaskEffect, which also pauses or resyncs the
		// blocks.
		var maskRenderer = puzzleMask.GetComponent<SpriteRenderer>();
		maskRenderer.enabled = isShow;
	}

    public int GetTotalCombo()
    {
        return dataTotalCombo;
    }

    public int GetTotalDamage()
    {
        return dataTotalDamage;
    }

    public int GetMaxCombo()
    {
        return dataMaxCombo;
    }

    public int GetTotalBlock()
    {
        return dataTotalBlock;
    }
    
    #endregion

	#region Puzzle Init Functions

	/// <summary>
	/// Builds the board once; later calls do nothing until Reset clears isInitialized.
	/// </summary>
	private void InitializePuzzle()
	{
		if(isInitialized)
		{
			return;
		}

		CreatePuzzle();
		isInitialized = true;
	}

	/// <summary>
	/// Fills the grid from the top-right cell, column by column from last to first and row by row
	/// from top to bottom. Each character of colors, in that order, overrides the random color of
	/// one cell. A character that does not parse gives 0, because TryParse sets its output to 0 on
	/// failure.
	/// </summary>
	private void CreatePuzzle(string colors = null)
	{
		// Stops any running drop coroutine before its blocks are recycled.
		StopAllCoroutines();
		RecyclePuzzle();
		
		var columns = Settings<GameSettings>.Instance.Columns;
		var rows = Settings<GameSettings>.Instance.Rows;
		var colorSize = Manager<BattleManager>.Instance.Enemy.PlanetColorCount;
		var spriteList = Manager<UnitManager>.Instance.GetNowSprite();
		var time = 0.1f;
		var delayInterval = 0.01f;
		int planetIndex = 0;
		
		for(int column = columns - 1; column >= 0; column--)
		{
			for(int row = rows - 1; row >= 0; row--)
			{
				int rndIndex = RandomHelper.Number(0, colorSize);
				if(!string.IsNullOrEmpty(colors) && colors.Length > planetIndex) 
				{
					int.TryParse(colors.Substring(planetIndex, 1), out rndIndex);
				}

				colorMaps[column, row] = rndIndex;

				Sprite sprite = spriteList[rndIndex];
				GameObject item = puzzleRenderer.InitBlock(column, row, sprite);
				ResetBlock(item, column, row);

				var pos = item.transform.position;
				
				cells[column, row] = item;
				defaultPositions[column, row] = pos;
				
				// Each block starts 10 units below its home and rises in 0.2 s, staggered by 0.01
				// s per block after 0.1 s. For example, the block at planetIndex 19 starts moving
				// at 0.29 s.
				item.transform.position = pos + Vector3.down * 10;
				PositionTween.To(item, pos, 0.2f, delayInterval * planetIndex + time);

				planetIndex++;
			}
		}

		// Waits for the rise-in to settle before putting every animation on the shared beat.
		Invoke("SynchronizeTempo", 0.5f);
	}

	/// <summary>
	/// Called when the player is defeated; isGameOver blocks further taps and errors while the
	/// board falls away.
	/// </summary>
	private void StartDropPuzzle()
	{
		isGameOver = true;
		StartCoroutine( DropPuzzle());
	}
	
	private IEnumerator DropPuzzle()
	{
		yield return new WaitForSeconds(0.9f);
		float index = 0;
		float delay = 0;
		float time = 0.25f;

		foreach (GameObject cell in cells)
		{
			// Each cell falls 5 units with a 0.01 s stagger. The final wait covers the last cell's
			// delay plus the 0.25 s tween before recycling.
			Vector3 position = cell.transform.position + Vector3.down * 5;
			delay = 0.01f * index;
			
			PositionTween.To(cell, position, time, delay, EaseType.EaseInBack);
			index++;
		}

		yield return new WaitForSeconds(time + delay);
		RecyclePuzzle();
	}

	private void PausePuzzle()
	{
		if(!isInitialized)
		{
			return;
		}

		foreach (GameObject cell in cells)
		{
			// Freezes block animation; SynchronizeTempo enables the animators again.
			var animator = cell.GetComponent<Animator>();
			animator.enabled = false;
		}
	}

	/// <summary>
	/// Updates the run maximum, the round record in DataManager and the report maximum before
	/// incrementing. Example: currentComboNum 3 and maxRoundCombo 2 give maxRoundCombo 3, then
	/// currentComboNum becomes 4.
	/// </summary>
	private void AddCombo()
	{
		if(currentComboNum > maxRoundCombo)
		{
			maxRoundCombo = currentComboNum;
		}
		
		if(currentComboNum > (int)Manager<DataManager>.Instance.RoundCombo)
		{
			Manager<DataManager>.Instance.RoundCombo = (ulong) currentComboNum;
		}

		if(currentComboNum > dataMaxCombo)
		{
			dataMaxCombo = currentComboNum;
		}
		
		Manager<EventManager>.Instance.OnComboReached((ulong)dataMaxCombo);
		Manager<GameCenterManager>.Instance.Check(GameCenterAchievementMethod.ComboMaster, dataMaxCombo);
		
		currentComboNum++;
		dataTotalCombo++;
	}

	#endregion

	#region Battle Manager Event and Unit Event

	private void OnHyperSpaceComplete()
	{
		battleController.CallNewEnemy();
		OnEnemyShow();
	}
	
	private void UnitJump()
	{
		// Shakes the camera, then ResetCamera restores its exact position.
		ShakeTween.Position(mainGameCamera, 0.25f, 5, .15f, 0.2f, ResetCamera);
		unitController.Jump();
	}

	private void OnEnemyShow()
	{	
		InitializePuzzle();
	}

	#endregion

	#region Off-screen Function

	/// <summary>
	/// Restarts every block, the reference planet and the battle, unit and effect controllers at
	/// the same GameTime, so all beat animations share one phase. It needs referencePlanet to
	/// exist.
	/// </summary>
	private void SynchronizeTempo()
	{
		var time = Manager<BattleManager>.Instance.GameTime;
		
		foreach (var cell in cells)
		{
			if(cell != null)
			{
				cell.GetComponent<Animator>().enabled = true;
				blockController.PlayAnimation(cell, BlockState.Input, time);
			}
		}

		referencePlanet.Time = time;

		if(battleController != null)
		{
			battleController.SynchronizeTempo(time);
		}
		
		if(unitController != null)
		{
			unitController.SynchronizeTempo(time);
		}
		
		if(effectController != null)
		{
			effectController.SynchronizeTempo(time);
		}
	}

	private void StartInput()
	{
		// Switches the reference planet into its input state, which drives the EnabledEvent
		// windows handled by OnReferencePlanetEnabled.
		referencePlanet.AnimationState = BlockState.Input.ToString();
	}

	#endregion

	#region Error Code

	/// <summary>
	/// Handles a miss. index is the tapped cell, or null when a window closed without a hit. With
	/// countdown health left, only a tapped miss costs health, and the combo restarts while the run
	/// continues. With no health left, the run ends and the units attack.
	/// </summary>
	public void OnError(Index index = null)
	{
		if(!isInitialized || isGameOver)
		{
			return;
		}

		isMiss = true;
		Manager<QuestManager>.Instance.OnEliminate(QuestArgument.Order);

		if(Manager<BattleManager>.Instance.CountDownHealth > 0)
		{
			if(index != null)
			{
				// The penalty is capped at the remaining health, then raised by the ceiling of the
				// Defend skill adjustment. Example: TimeDecrease 2 and health 1.5 give a base
				// penalty of 1.5.
				var decreaseTime = Mathf.Min(Manager<BattleManager>.Instance.Enemy.TimeDecrease, 
				                             Manager<BattleManager>.Instance.CountDownHealth);
				decreaseTime += Mathf.Ceil(Manager<SkillManager>.Instance.Apply(Skill.Defend, decreaseTime));

				Manager<BattleManager>.Instance.ChangeCountDownHealth(-decreaseTime);

				if(Manager<BattleManager>.Instance.CountDownHealth <= 0)
				{
					// Health ran out from this miss, so the null call takes the run-ending branch
					// below, with no second penalty or effect.
					OnError(null);
					return;
				}
			}

			// Stops a later Great hit from restoring health lost to this miss.
			lastClickHealth = Manager<BattleManager>.Instance.CountDownHealth;
			ResetCombo();

			if(index != null)
			{
				CreateEffect(BattleEffect.Miss, index);
				Manager<AudioManager>.Instance.Play( AudioSoundClip.ClickError );
			}
		}
		else
		{
			startCountDown = false;
			lastClickHealth = 0;

			if(maxRoundCombo > 0)
			{
				tipsRenderer.ShowCombo(maxRoundCombo);
			}
			
			// Reports the run's best combo before it is cleared.
			Manager<QuestManager>.Instance.OnCalculate(QuestArgument.Combos, (ulong) maxRoundCombo);

			unitController.UpdateDamage();
			ResetCombo();
			maxRoundCombo = 0;
			
			if(index != null)
			{
				CreateEffect(BattleEffect.Miss, index);
			}

			// Damage for the report is read once per finished run.
			dataTotalDamage = unitController.GetDamageNow();
			
			StartCoroutine(unitController.CharacterAttack());
			Manager<AudioManager>.Instance.Play( AudioSoundClip.ClickError );
			Manager<BattleManager>.Instance.ToAttackPhase();
			Manager<BattleManager>.Instance.ResetTempoTimer();

			// Masks the board for the attack phase; the music level restarts at 1 for the next
			// run.
			MaskEffect(true);
			level = 1;
		}
	}

	#endregion
	
	#region Music function
	
	/// <summary>
	/// Called when the reference planet opens or closes the input window. Opening it clears
	/// isInput. Closing it during a run with no hit counts as a miss without a cell, which restarts
	/// the combo but costs no health.
	/// </summary>
	private void OnReferencePlanetEnabled(bool enabled)
	{
		if(isPausing || isGameOver)
		{
			return;
		}

		blockEnabled = enabled;
		
		if(enabled)
		{
			isInput = false;
		}
		else if(maxRoundCombo > 0 && !isInput)
		{
			OnError();
		}
	}
	
	/// <summary>
	/// Runs once a second. During the attack phase it does nothing. Otherwise it counts a tick,
	/// chooses the play or idle section of the music for the current level, may raise the level,
	/// and applies speed and pitch.
	/// </summary>
	private void UpdateMusic()
	{
		if(!isInitialized)
		{
			return;
		}
		
		if(Manager<BattleManager>.Instance.IsAttackPhase())
		{
			return;
		}

		Manager<BattleManager>.Instance.ResetTick();

		tempo++;
		// The music plays its active section only after at least one hit without a miss.
		bool isPlay = !isMiss && currentComboNum > 1;

		var setting = battleLogic.GetMusicSetting(level);
		var playTotalTime = isPlay ? setting.PlayTime : setting.IdleTime; 
		var musicTempo = battleLogic.GetMusicTempo(isPlay);
		var musicTime = Manager<AudioManager>.Instance.MusicTime;

		Manager<AudioManager>.Instance.Play(AudioMusicClip.Battle);
		
		//speed up music when setting meets
		if(tempo >= musicTempo && isPlay && currentComboNum >= level * musicTempo && !battleLogic.IsLastLevel(level) )
		{
			// Example: with musicTempo 4 at level 1, the level rises once 4 ticks have passed and
			// the combo has reached 4; level 2 then needs a combo of 8.
			level++;
			setting = battleLogic.GetMusicSetting(level);
			playTotalTime = isPlay ? setting.PlayTime : setting.IdleTime;
		}

		Manager<BattleManager>.Instance.ChangeSpeed(setting.Speed);
		Manager<AudioManager>.Instance.Pitch = setting.Pitch;

		if(isMiss)
		{
			// After a miss, music that lies outside the IdleTime to PlayTime range jumps back to
			// IdleTime. The method returns early, so the loop check and auto-click are skipped
			// this tick.
			if(musicTime < setting.IdleTime || musicTime > setting.PlayTime)
			{
				Manager<AudioManager>.Instance.MusicTime = setting.IdleTime;
				tempo = 0;
				isMiss = false;
				return;
			}
		}
		
		CheckMusicLoop(musicTempo, playTotalTime);

		if(Settings<DebugSettings>.Instance.AutoClick)
		{
            // Debug setting that taps a cell chosen by battleLogic once per tick.
            Index autoClickIndex = battleLogic.GetRandomIndex(colorMaps);
			AddClickBlock(cells[autoClickIndex.X, autoClickIndex.Y]);
		}
	}	
	
	/// <summary>
	/// The parameter tempo is the loop length in ticks, while this.tempo is the tick counter. Music
	/// jumps to time when the counter reaches the loop length or when playback is still before the
	/// section start.
	/// </summary>
	private void CheckMusicLoop(float tempo, float time)
	{
		if((this.tempo >= tempo) || (Manager<AudioManager>.Instance.MusicTime < time))
		{
			Manager<AudioManager>.Instance.MusicTime = time;
			this.tempo = 0;
		}
	}
	
	#endregion
	
	#region Generate cell functions

	private void CreateReferencePlanet()
	{
		if(referencePlanet == null)
		{
			// Created once per controller lifetime and kept across Reset; its EnabledEvent
			// subscription opens and closes the input windows.
			var reference = puzzleRenderer.Create(Settings<GameSettings>.Instance.ReferencePlanetPrefab, 
			                                      Manager<UnitManager>.Instance.GetNowSprite().First());

			reference.name = "ReferencePlanet";
			reference.transform.localPosition = new Vector3(0, 100, 0);
			referencePlanet = reference.GetComponent<PlanetRenderer>();
			referencePlanet.EnabledEvent += OnReferencePlanetEnabled;
		}
	}

	private void ComboTextEffect(Index index)
	{
		// The combo text shows the current combo number and the tempo grade name, both colored for
		// that grade.
		var color = Settings<GameSettings>.Instance.GetComboHintTextColors(referencePlanet.Tempo);
		var combo = CreateEffect(BattleEffect.Combo, index);
		
		var number = combo.transform.Find("Text_Number").GetComponent<UnityEngine.UI.Text>();
		number.text = currentComboNum.ToString();
		number.color = color;

		var text = combo.transform.Find("Text_Combo").GetComponent<UnityEngine.UI.Text>();
		text.text = referencePlanet.Tempo.ToString().ToUpper();
		text.color = color;

	}

	private void ComboPuzzleEffect(bool isHit)
	{
		Color color;

		if(isHit)
		{
			// A hit uses the color for the reference planet's tempo grade; a miss uses the default
			// color.
			color = Settings<GameSettings>.Instance.GetComboHintColors(referencePlanet.Tempo);
		}
		else
		{
			color = Settings<GameSettings>.Instance.GetComboHintColors();
		}

		effectController.ComboHintEffect(color);
	}

	/// <summary>
	/// Flies a faded copy of the cleared block's sprite to the unit whose index matches that sprite
	/// in the current list. It moves for 0.65 s, spins once and fades over 1 s, then shrinks to
	/// zero over 0.25 s.
	/// </summary>
	private IEnumerator GatherEffect(GameObject block, Index index)
	{
		Sprite sprite = block.transform.GetComponentInChildren<SpriteRenderer>().sprite;
		int unitIndex = Manager<UnitManager>.Instance.GetNowSprite().IndexOf(sprite);
		Vector3 position = UnitRenderer.GetPosition(unitIndex) + new Vector3(0, 0.3f, 0);

		GameObject planet = effectController.CreateByTime(BattleEffect.Gather, Vector3.zero, 1);
		SpriteRenderer renderer = planet.GetComponent<SpriteRenderer>();
		Color color = renderer.color;
		Color fadeOutColor = new Color(color.r, color.g, color.b, 0.0f);

		renderer.sprite = sprite;
		renderer.Alpha(1);
		planet.transform.parent = block.transform.parent;
		planet.transform.localPosition = block.transform.localPosition;
		planet.transform.localScale = block.transform.localScale;

		float time = 0.65f;

		PositionTween.To(planet, position, time, 0, EaseType.EaseOutExpo);
		ScaleTween.Once(planet, 0.5f, 0.3f, 0, EaseType.Linear);
		RotateTween.Circle(planet, time, 0, EaseType.Linear, 1, RandomHelper.Bool());
		TweenHelper.Create(renderer, "color", fadeOutColor, 1.0f, 0);

		yield return new WaitForSeconds(time);

		ScaleTween.Once(planet, 0, 0.25f, 0, EaseType.Linear);
	}

	private GameObject CreateEffect(BattleEffect effect, Index index)
	{
		Vector3 position = puzzleRenderer.GetPosition(index);

		return effectController.CreateByTime(effect, position, 1);
	}
	
	private void ResetBlock(GameObject block, int column, int row)
	{
		// The name is the block's position record; GetBlockPos, ChangeBlockPos and SwapBlocks all
		// rely on this "column_row" form.
		block.name = column + "_" + row;

		PlanetMover mover = block.GetComponent<PlanetMover>();
		if(mover == null) 
		{
			mover = block.AddComponent<PlanetMover>();
		}
		mover.enabled = false;

		ClickEvent clickEvent = block.GetComponent<ClickEvent>();
		// The null check keeps a reused block from gaining a second ClickEvent and a second tap
		// subscription.
		if(null == clickEvent)
		{
			clickEvent = block.AddComponent<ClickEvent>();
			clickEvent.MouseDownEvent += AddClickBlock;
		}
	}

	private Index GetBlockPos(GameObject block)
	{
		// int.Parse throws if the name is not two integers separated by '_'.
		string[] pos = block.name.Split('_');
		
		return new Index(int.Parse(pos[0]), int.Parse(pos[1]));
	}

	private void ChangeBlockPos(GameObject blockObj, Index newPos)
	{
		blockObj.name = newPos.X + "_" + newPos.Y;
	}
	
	private bool OnClickSuccess(GameObject block, bool isCombo = false)
	{
		Index pos = GetBlockPos(block);
		int planetIndex = colorMaps[pos.X, pos.Y];
		bool success = false;

		// Values above 3 are BLOCK_DEFINE specials; 0 to 3, or -1 for a cell already marked, go
		// through the normal path.
		if(planetIndex > 3)
		{
			success = OnClickSpecial(planetIndex, pos, isCombo, block);
		}
		else
		{
			success = OnClickNormal(planetIndex, pos, isCombo);
		}

		return success;
	}

	/// <summary>
	/// Applies a special block's effect. setWaiting is raised first; every path that clears nothing
	/// lowers it again, except the barrier path that starts its own drop. isCombo is true when the
	/// cell was reached by another special's effect, which mutes the audio.
	/// </summary>
	private bool OnClickSpecial(int blockType, Index pos, bool isCombo, GameObject cleanBlock = null)
	{
		AudioSoundClip audio = AudioSoundClip.Unknown;
		setWaiting = true;
		BattleEffect effect = BattleEffect.None;

		if(blockType == (int)BLOCK_DEFINE.SQUARE)
		{
			ProcessSquareEffect(pos.X, pos.Y);
			effect = BattleEffect.Square;
			audio = AudioSoundClip.SquareClicked;
			Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.FourinOne, 1);
			Manager<QuestManager>.Instance.OnEliminate(QuestArgument.SquareBall);
		}
		else if(blockType == (int)BLOCK_DEFINE.CROSS)
		{
			ProcessCrossEffect(pos.X, pos.Y);
			effect = BattleEffect.Cross;
			audio = AudioSoundClip.CrossClicked;
			Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.Eightinone, 1);
			Manager<QuestManager>.Instance.OnEliminate(QuestArgument.CrossBall);
		}
		else if(blockType == (int)BLOCK_DEFINE.SAME_COLOR)
		{
			// The same-color block clears the color that is most common on the board at the time
			// of the tap.
			int color = battleLogic.GetTheMostNumberOfColor(colorMaps);
			ProcessSameColorEffect(pos.X, pos.Y, color);
			effect = BattleEffect.SameColor;
			audio = AudioSoundClip.SameColorClicked;
			Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.ByeByeSameColor, 1);
			Manager<QuestManager>.Instance.OnEliminate(QuestArgument.SameColorBall);
		}
		else if(blockType == (int)BLOCK_DEFINE.BARRIER)
		{
			if (!isCombo)
			{
				// A tapped barrier can be cleared only during a run, when the combo is above 1 or
				// countdown health remains. It is cleared alone, health is rebased and false is
				// returned, so AddClickBlock still handles the tap as a miss. With the
				// AbsoluteDefend skill the tap does nothing here.
				if (Manager<SkillManager>.Instance.IsSkill(Skill.AbsoluteDefend))
				{
					setWaiting = false;
						return false;
				}
				else
				{
				
					if(currentComboNum > 1 || (Manager<BattleManager>.Instance.CountDownHealth > 0)) 
					{
						effect = BattleEffect.Barrier;	
						CreateEffect(effect, pos);
						                OnClickNormal(-1, pos, true);
						StartCoroutine(ProcessDrop(cleanBlock, blockType));
						OnClickBarrier();
						// The barrier has left the board; ProcessDrop releases setWaiting.
						nowBarrierNum--;
						return false;
					}
					setWaiting = false;
					return false;
				}
			}
			else 
			{
				// A barrier caught in another special's effect is cleared as a single cell and
				// counted for achievements and quests.
				blockController.PlayAnimation(cleanBlock, BlockState.Disappear, 0);
				Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.AceBombDiffuser, 1);
				Manager<QuestManager>.Instance.OnEliminate(QuestArgument.Barrier);
				nowBarrierNum--;
				return OnClickNormal(-1, pos, isCombo);
			}
		    
		}
		else
		{
			setWaiting = false;
			return false;
		}

		if(!isCombo)
		{
			Manager<AudioManager>.Instance.Play( audio );
		}
		
		CreateEffect(effect, pos);

		return true;
	}

	/// <summary>
	/// Clears a normal match and reports it as an attack. For a tap, CheckBlock collects the
	/// connected cells; a match below ClickNum.Min fails. Larger matches turn the tapped cell into
	/// a special, with thresholds checked from largest to smallest. In combo mode only the given
	/// cell is cleared.
	/// </summary>
	private bool OnClickNormal(int blockType, Index pos, bool isCombo)
	{
		currentAttackNum = 1;
		Index firstBlockPos = new Index(pos.X, pos.Y);
		List<Index> matches = new List<Index>();
		List<Index> visitList = new List<Index>();

		var unitIndex = 0;
		if (blockType >= 0)
		{
			// The attacking unit is the index of the block's sprite in the current sprite list.
			// Barriers pass -1, which ProcessOnAttack ignores.
			unitIndex = Manager<UnitManager>.Instance.GetNowSprite().IndexOf( cells[pos.X, pos.Y].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite);
		}
		else
		{
			unitIndex = blockType;
		}

		if(!isCombo)
		{
			currentAttackNum = battleLogic.CheckBlock(pos.X, pos.Y, blockType, matches, visitList, colorMaps);

			if(currentAttackNum < battleLogic.ClickNum.Min)
			{
				return false;
			}
            
			dataTotalBlock += currentAttackNum;
			
			// Example: if SameColor is 10, Cross is 7 and Square is 5, then a 7-cell match makes a
			// cross and a 10-cell match makes a same-color block.
			if(currentAttackNum >= battleLogic.ClickNum.SameColor)
			{
				ProcessSameColor(firstBlockPos, matches);
				Manager<QuestManager>.Instance.OnGenerate(QuestArgument.SameColorBall);
			}
			else if(currentAttackNum >= battleLogic.ClickNum.Cross)
			{
				ProcessCross(firstBlockPos, matches);
				Manager<QuestManager>.Instance.OnGenerate(QuestArgument.CrossBall);
			}
			else if(currentAttackNum >= battleLogic.ClickNum.Square) 
			{
				ProcessSquare(firstBlockPos, matches);
				Manager<QuestManager>.Instance.OnGenerate(QuestArgument.SquareBall);
			}
			else
			{
				ProcessNormal(firstBlockPos, matches, false);
			}
		}
		else
		{
			dataTotalBlock++;
			matches.Add(new Index(firstBlockPos.X, firstBlockPos.Y));
			ProcessNormal(firstBlockPos, matches, true);
		}
		
		// Raised only on success; ProcessDrop lowers it when the refill is done.
		setWaiting = true;

		ProcessOnAttack(unitIndex, matches.Count, currentComboNum, cells[firstBlockPos.X, firstBlockPos.Y], isCombo);
		
		return true;
	}
	
	/// <summary>
	/// Marks the listed cells -1 for ProcessDrop and moves every cell except the tapped one toward
	/// the tapped position. The isCombo flag suppresses the click sound for cells cleared by a
	/// special effect.
	/// </summary>
	private void ProcessNormal(Index index, IList<Index> removeList, bool isCombo)
	{
		if(!isCombo)
		{
			Manager<AudioManager>.Instance.Play( AudioSoundClip.BallClick );
		}

        
        for (int i = 0; i < removeList.Count; i++) {
			int x = removeList[i].X;
            int y = removeList[i].Y;

			colorMaps[x, y] = -1;

			if(index.X != x || index.Y != y) 
			{
				MoveGrid(index, cells[x, y]);
			}
		}
	}

    private void OnClickLightening(Vector3 position, GameObject lightening)
    {
        battleController.OnLighteningIncreace(position, lightening, 1);
        // The lightening child is reported to the battle controller, then destroyed so it cannot
        // be reported twice.
        Destroy(lightening);
    }

    private void OnClickBarrier()
    {
        battleController.RebaseUserHealth();
    }

	private void ProcessSameColor(Index oriIdx, IList<Index> removeList)
	{
		Manager<AudioManager>.Instance.Play( AudioSoundClip.SpecialBallSameColor );
		SpecialEffectMove(oriIdx, removeList, (int)BLOCK_DEFINE.SAME_COLOR);
	}
	
	private void ProcessCross(Index oriIdx, IList<Index> removeList)
	{
		Manager<AudioManager>.Instance.Play( AudioSoundClip.SpecialBallCross );
		SpecialEffectMove(oriIdx, removeList, (int)BLOCK_DEFINE.CROSS);
	}
	
	private void ProcessSquare(Index oriIdx, IList<Index> removeList)
	{
		Manager<AudioManager>.Instance.Play( AudioSoundClip.SpecialBallSquare );
		SpecialEffectMove(oriIdx, removeList, (int)BLOCK_DEFINE.SQUARE);
	}

	private void ProcessOnAttack(int index, int attackNum, int comboNum, GameObject block, bool isCombo)
	{
		// Only indexes within the current sprite list count, so the barrier's -1 gives no unit
		// attack and no color stats.
		if(index >= 0 && index < Manager<UnitManager>.Instance.GetNowSprite().Count)
		{
			switch ( (UnitColor) index )
			{
			case UnitColor.Red:
				Manager<EventManager>.Instance.OnPlanetEliminated(UnitColor.Red, (ulong)attackNum);
				Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.RedLovers, (ulong)attackNum);
				Manager<QuestManager>.Instance.OnEliminate(QuestArgument.RedPlanet, (ulong)attackNum);
				break;

			case UnitColor.Yellow:
				Manager<EventManager>.Instance.OnPlanetEliminated(UnitColor.Yellow, (ulong)attackNum);
				Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.YellowLovers, (ulong)attackNum);
				Manager<QuestManager>.Instance.OnEliminate(QuestArgument.YellowPlanet, (ulong)attackNum);
				break;

			case UnitColor.Green:
				Manager<EventManager>.Instance.OnPlanetEliminated(UnitColor.Green, (ulong)attackNum);
				Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.GreenLovers, (ulong)attackNum);
				Manager<QuestManager>.Instance.OnEliminate(QuestArgument.GreenPlanet, (ulong)attackNum);
				break;

			case UnitColor.Blue:
				Manager<EventManager>.Instance.OnPlanetEliminated(UnitColor.Blue, (ulong)attackNum);
				Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.BlueLovers, (ulong)attackNum);
				Manager<QuestManager>.Instance.OnEliminate(QuestArgument.BluePlanet, (ulong)attackNum);
				break;
			}
			
			if(unitController.OnClick(index))
			{
				unitController.OnFocus(index, attackNum, comboNum);
			}
		}
	}

	private void ProcessClean(List<GameObject> matches)
	{
		if(matches.Count > 0)
		{
			foreach (GameObject match in matches)
			{
                blockController.PlayAnimation(match, BlockState.Disappear, 0);
			}
		}
	}

	/// <summary>
	/// The tapped cell becomes the special block and keeps the special's type in colorMaps, so
	/// ProcessDrop does not collect it. Every other matched cell moves toward it and is marked -1.
	/// </summary>
	private void SpecialEffectMove(Index index, IList<Index> removeList, int type)
	{
		foreach (Index match in removeList)
		{
			if(index == match)
			{
				var prefab = Settings<GameSettings>.Instance.GetPlanetPrefab((BLOCK_DEFINE) type);
				
				if(prefab == null)
				{
					return;
				}

				var time = Manager<BattleManager>.Instance.GameTime;
				blockController.ToSpecial(cells[index.X, index.Y], prefab, time);

				colorMaps[index.X, index.Y] = type;
			}
			else
			{
				MoveGrid(index, cells[match.X, match.Y]);
				colorMaps[match.X, match.Y] = -1;
			}
		}
	}

	private void MoveGrid(Index target, GameObject block)
	{
		Vector3 position = defaultPositions[target.X, target.Y];
		blockController.Move(block, position);
	}

	/// <summary>
	/// The center is set to color 0 first, so visiting it inside the loop clears it as a normal
	/// cell instead of firing the square again. Neighbouring specials fire their own effects.
	/// Example: a square at (0,0) reaches only the 4 cells inside the grid.
	/// </summary>
	private void ProcessSquareEffect(int posX, int posY)
	{
		int columns = Settings<GameSettings>.Instance.Columns;
		int rows = Settings<GameSettings>.Instance.Rows;
		
		colorMaps[posX, posY] = 0;

		for(int x = -1; x <= 1; ++x)
		{
			for(int y = -1; y <= 1; ++y)
			{
				int newPosX = posX + x;
				int newPosY = posY + y;
				
				if (newPosX >= 0 && newPosY >= 0 && newPosX < columns && newPosY < rows)
				{
					OnClickSuccess(cells[newPosX, newPosY], true);			
					blockController.PlayAnimation(cells[newPosX, newPosY], BlockState.Disappear, 0);
				}
			}
		}
	}
	
	/// <summary>
	/// Clears the whole row and the whole column through the tapped cell, with the center set to 0
	/// first so it does not fire again.
	/// </summary>
	private void ProcessCrossEffect(int posX, int posY)
	{
		colorMaps[posX, posY] = 0;
		int columns = Settings<GameSettings>.Instance.Columns;
		int rows = Settings<GameSettings>.Instance.Rows;

		for(int x = 0; x < columns; x++)
		{
            OnClickSuccess(cells[x, posY], true);
			blockController.PlayAnimation(cells[x, posY], BlockState.Disappear, 0);
		}

		for(int y = 0; y < rows; y++)
		{
			OnClickSuccess(cells[posX, y], true);
			blockController.PlayAnimation(cells[posX, y], BlockState.Disappear, 0);
		}
	}
	
	private void ProcessSameColorEffect(int posX, int posY, int color)
	{
		// The center takes the target color, so the sweep clears it with every other cell of that
		// color; barriers anywhere on the board are cleared too.
		colorMaps[posX, posY] = color;

		int columns = Settings<GameSettings>.Instance.Columns;
		int rows = Settings<GameSettings>.Instance.Rows;
		Index index = new Index(posX, posY);
	
		for(int x = 0; x < columns; x++)
		{
			for(int y = 0; y < rows; y++)
			{
				if(colorMaps[x, y] == color || colorMaps[x, y] == (int) BLOCK_DEFINE.BARRIER) 
				{
					OnClickSuccess(cells[x, y], true);
					CreateEffect(BattleEffect.SameColor, new Index(x, y));
				}
			}
		}
		
		CreateEffect(BattleEffect.SameColor, index);
	}
	
	/// <summary>
	/// Finishes a clear: it plays effects for every cell marked -1, waits one tempo period,
	/// replaces each marked cell with a new block from the top, waits for the swaps and resyncs the
	/// beat. It then ensures a move exists and releases setWaiting; taps stay blocked until it
	/// ends.
	/// </summary>
	private IEnumerator ProcessDrop(GameObject cleanBlock, int blockType, int assignColor = -1)
	{
		List<GameObject> matches = GetMatchesFromColorMap();
		bool isSpecial = blockType > 3;
		List<GameObject> newBlocks = new List<GameObject>();
		
		if(matches.Count > 0)
		{
			foreach (GameObject match in matches)
			{
				//keep the special planet which was collected
				if(match == cleanBlock && isSpecial) 
				{
					continue;
				}
				
				Index index = GetBlockPos(match);
				
				ComboTextEffect(index);
				StartCoroutine(GatherEffect(match, index));

                if (blockController.RemoveLightening(match) && match != cleanBlock)
                {
                        OnClickLightening(match.transform.position, match.transform.FindChild("Lightening").gameObject);
				}
				
				blockController.PlayAnimation(match, BlockState.Disappear, 0); 
			}

			yield return new WaitForSeconds(Manager<BattleManager>.Instance.WaitTempoPeriod);   
			
			
			foreach(GameObject match in matches)
			{
				// Matches are in column-then-row order, so a column's lower cells are handled
				// first. Because SwapBlocks renames blocks, each later lookup reads the block's
				// updated slot.
				GameObject block = ProcessNewDrop(match, assignColor);
				newBlocks.Add(block);
			}

			ResetFallDownAry();
			yield return new WaitForSeconds(Settings<GameSettings>.Instance.SwappingWaitingTime);
			SynchronizeTempo();
		}
		
		CheckNoMoreMove(newBlocks);
		setWaiting = false;

		yield return null;
	}

	/// <summary>
	/// Moves the cleared block to the top of its column, with the blocks above each dropping one
	/// row, then recycles it and adds a new block in the top slot.
	/// </summary>
	private GameObject ProcessNewDrop(GameObject match, int assignColor = -1)
	{
		Index pos = GetBlockPos(match);
		int color = RandomHelper.Number(0, Manager<UnitManager>.Instance.CharacterCount);
		EnemyModel enemy = Manager<BattleManager>.Instance.Enemy;
		
		MoveColumn(match.gameObject);
		blockController.Reset(match);
		puzzleRenderer.Recycle(match);
		
		int blockDefine = -1;
		
		if(assignColor < 0)
		{
			// The first and last columns never receive barriers.
			var isSide = pos.X == 0 || pos.X == Settings<GameSettings>.Instance.Columns - 1;
			blockDefine = GetBlockDefine(isSide);
			
			// A result of 3 or less only means "not special"; the actual color is drawn again from
			// the enemy's PlanetColorCount.
			if(blockDefine <= 3)
			{
				var rndMax = enemy.PlanetColorCount;
				color = RandomHelper.Number(0, rndMax);
			}
			else
			{
				color = blockDefine;
			}
		}

		var permille = enemy.LighteningPermille;
		permille += (int)Manager<SkillManager>.Instance.Apply(Skill.Lightening, permille);
		// Example: 50 permille, plus any Lightening skill bonus, adds lightening when the draw out
		// of 1000 is 50 or lower.
		var addLightening = RandomHelper.Number(0, 1000) <= permille;
		return AddNewBlockOnTop(pos.X, pos.Y, color, addLightening);
	}

	private int GetBlockDefine(bool isSide)
	{
		var defineRndMax = 1000f;
		var barrierPermille = Manager<BattleManager>.Instance.Enemy.BarrierPermille;
		barrierPermille += (int)Manager<SkillManager>.Instance.Apply(Skill.Barrier, barrierPermille);
		
		int blockDefine = -1;
		
		var defineRndNum = RandomHelper.Number(0, (int)defineRndMax);
		// A barrier spawns only away from the side columns, while fewer than BarrierSize are on
		// the board, and when the draw falls below barrierPermille; any other case picks a sprite
		// index.
		if(isSide || 
		   nowBarrierNum >= Settings<GameSettings>.Instance.BarrierSize || 
		   defineRndNum >= barrierPermille)
		{
			blockDefine = RandomHelper.Number(0, Manager<UnitManager>.Instance.GetNowSprite().Count);
		}
		else
		{
			blockDefine = (int)BLOCK_DEFINE.BARRIER;
			nowBarrierNum++;
		}

		return blockDefine;
	}
	
	private List<GameObject> GetMatchesFromColorMap()
	{
		List<GameObject> matches = new List<GameObject>();
		int columns = Settings<GameSettings>.Instance.Columns;
		int rows = Settings<GameSettings>.Instance.Rows;
		
		for(int x = 0; x < columns; x++)
		{
			for(int y = 0; y < rows; y++)
			{
				if(colorMaps[x, y] == -1)
				{
					matches.Add(cells[x, y]);
				}
			}
		}
		
		return matches;
	}

	/// <summary>
	/// While battleLogic finds no available move, it picks one random color and repaints every
	/// newly dropped block with it, then checks again.
	/// </summary>
	private void CheckNoMoreMove(IList<GameObject> blocks)
	{
		while(battleLogic.IsNoMoreMove(colorMaps))
		{                    
			var newIndex = RandomHelper.Number(0, Manager<UnitManager>.Instance.GetNowSprite().Count);
			Sprite newSprite = Manager<UnitManager>.Instance.GetNowSprite()[newIndex];
			
			foreach (GameObject block in blocks)
			{
				Index pos = GetBlockPos(block);
				block.GetComponent<PlanetRenderer>().Reset();
				block.transform.FindChild("PuzzlePlanet").GetComponent<SpriteRenderer>().sprite = newSprite;
				colorMaps[pos.X, pos.Y] = newIndex;
			}
		}
	}
	
	/// <summary>
	/// Example: with 5 rows and the cleared block at row 1, it swaps with rows 2, 3 and 4 in turn.
	/// It ends in the top row, and the three blocks above it each move down one.
	/// </summary>
	private void MoveColumn(GameObject match)
	{
		Index pos = GetBlockPos(match);
		int matchColumn = pos.X;
		int index = pos.Y;
		// The loop runs over rows of one column.
		int rows = Settings<GameSettings>.Instance.Rows;

		for(int row = index + 1; row < rows; row++)
		{
			GameObject target = cells[matchColumn, row];
			GameObject cell = cells[matchColumn, index];

			SwapBlocks(target.gameObject, cell.gameObject);
			
			index = row;
		}
	}
	
	/// <summary>
	/// Exchanges the two blocks' names and array slots, then animates each to the other's home
	/// position.
	/// </summary>
	private void SwapBlocks(GameObject firstBlock, GameObject secondBlock)
	{
		Index firstBlockPos = GetBlockPos(firstBlock);
		Index secondBlockPos = GetBlockPos(secondBlock);
		
		Vector3 firstPos = defaultPositions[firstBlockPos.X, firstBlockPos.Y];
		Vector3 secondPos = defaultPositions[secondBlockPos.X, secondBlockPos.Y];
		
		ChangeBlockPos(secondBlock, firstBlockPos);
		cells[firstBlockPos.X, firstBlockPos.Y] = secondBlock;

		ChangeBlockPos(firstBlock, secondBlockPos);	
		cells[secondBlockPos.X, secondBlockPos.Y] = firstBlock;

		blockController.Move(firstBlock, secondPos);
		blockController.Move(secondBlock, firstPos);
	}

	private GameObject AddNewBlockOnTop(int column, int row, int color, bool addLightening = false)
	{
		int maxRow = Settings<GameSettings>.Instance.Rows;
		Vector3 oriPosition = defaultPositions[column, maxRow - 1];
		Sprite sprite = null;

		if(color <= 3)
		{
			sprite = Manager<UnitManager>.Instance.GetNowSprite()[color];
		}
		
		// Each block already added to this column during the drop raises the spawn row by one, so
		// blocks arriving together do not start in the same place.
		GameObject newBlock = puzzleRenderer.InitBlock(column, maxRow - (5 - fallDownAry[column]), sprite);
		var time = Manager<BattleManager>.Instance.GameTime;

		if(color > 3)
		{
			GameObject prefab = Settings<GameSettings>.Instance.GetPlanetPrefab((BLOCK_DEFINE) color);
			blockController.ToSpecial(newBlock, prefab, time);
		}

		if(addLightening)
		{
			// The object returned here is used as the block from this point on.
			newBlock = effectController.Create(BattleEffect.Lightening, newBlock, new Vector3());
		}
		
		ResetBlock(newBlock, column, row);
		Index pos = new Index(column, maxRow - 1);
		// The block is renamed to the top row right after ResetBlock, because MoveColumn has just
		// emptied that slot.
		ChangeBlockPos(newBlock, pos);
		cells[column, maxRow - 1] = newBlock;

		newBlock.transform.position = oriPosition + Vector3.up * 1.5f;
		blockController.Move(newBlock, oriPosition);
		blockController.PlayAnimation(newBlock, BlockState.Input, time);
		PrepareAddNewBlock(column);
		// Keeps colorMaps in step with the physical shift MoveColumn made for the same column.
		ResortColorMap(column, color);

		return newBlock;
	}

	/// <summary>
	/// Plays a wound effect above each unit and a stronger camera shake, then hides the mask so the
	/// board resyncs to the beat.
	/// </summary>
	private void OnCharacterWound()
	{
		for (int i = 0; i < Manager<UnitManager>.Instance.CharacterCount; i++)
		{
			Vector3 position = UnitRenderer.GetPosition(i) + new Vector3(0, 1.0f, 0);
			effectController.CreateByTime(BattleEffect.Wound, position, 1);
		}

		ShakeTween.Position(mainGameCamera, 0.25f, 8, .15f, 0, ResetCamera);
		MaskEffect(false);
		Manager<AudioManager>.Instance.Play( AudioSoundClip.CharacterAttacked );
	}

	#endregion

	#region Fall Down Array functions
	
	private void PrepareAddNewBlock(int column)
	{
		fallDownAry[column]++;
	}

	private void ResetFallDownAry()
	{
		fallDownAry = new int[Settings<GameSettings>.Instance.Columns];
	}

	/// <summary>
	/// Compacts one column. Every entry above the first -1 moves down one row, and that -1 ends at
	/// the top, which then takes the new color. Example: [2,-1,0,1] becomes [2,0,1,color]. With two
	/// -1 entries, one remains below the top for the next call on that column.
	/// </summary>
	private void ResortColorMap(int column, int color)
	{
		int convert = -1;
		int rows = Settings<GameSettings>.Instance.Rows;
		
		for(int row = 0; row < rows; row++)
		{
			if(colorMaps[column, row] == -1 && convert == -1) 
			{
				convert = row;
			}
			else if(convert != -1) 
			{
				colorMaps[column, convert] = colorMaps[column, row];
				colorMaps[column, row] = -1;
				convert = row;
			}
		}

		if(convert == -1)
		{
			Debug.LogError("Error in column: " + column);
			return;
		}
		
		colorMaps[column, convert] = color;
	}

	/// <summary>
	/// Hides the no-penalty miss tip and mask after 0.75 s.
	/// </summary>
	private IEnumerator AutoHideMask()
	{
		yield return new WaitForSeconds(0.75f);
		MaskEffect(false);
		yield return null;
	}
	#endregion
	
}
