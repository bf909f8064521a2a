/*
 * Drives every menu and game scene by registering callbacks with SceneManager and building each
 * scene's renderer when the scene is entered. Each EnterXScene method creates its renderer, binds
 * its buttons, and appends closures to three shared events: OnEnterScene, OnUnbindScene and
 * OnLeaveScene. Entering, Leaving and SceneTransitionOut decide when those events fire. Entering
 * runs the builder and then fires OnEnterScene once isSceneTransiting clears. Leaving fires
 * OnUnbindScene, waits for the same flag, then fires OnLeaveScene and empties all three events so
 * the next scene starts from a blank set. The per-scene property structs hold flags that carry
 * state between scenes, such as pending bonuses, auto-draw, restart and abandon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using AnimatorStateInfo = UnityEngine.AnimatorStateInfo;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Texture2D = UnityEngine.Texture2D;

/// <summary>
/// Unity adds an Animator whenever this component is attached. One instance owns all scene wiring,
/// so its Awake must run before Start registers any scene callback.
/// </summary>
[RequireComponent(typeof(Animator))]
public class SceneController : MonoBehaviour
{
    /// <summary>
    /// The camera and the container below are passed to every renderer's Create or Setup call, so
    /// all scene UI is parented and rendered the same way.
    /// </summary>
    [SerializeField] 
    protected Camera mainGameCamera;
    [SerializeField] 
    protected GameObject mainInterfaceContainer;
    [SerializeField] 
    protected BattleSceneParameters battleSceneParameters;
    /// <summary>
    /// These runtime battle flags are not serialized. Awake resets them, and the pause, score and
    /// battle callbacks read and write them across scene changes.
    /// </summary>
    protected BattleSceneProperties battleSceneProperties;
    [SerializeField] 
    protected MainSceneParameters mainSceneParameters;
    [SerializeField] 
    protected ScoreSceneParameters scoreSceneParameters;
    [SerializeField] 
    protected TeamSceneParameters teamSceneParameters;
    /// <summary>
    /// Delay, in seconds, that SceneTransitionIn waits after the transition has settled before it
    /// closes the transition mask.
    /// </summary>
    [SerializeField] 
    protected float transitionWaitSeconds;
    /// <summary>
    /// True only while SceneTransitionOut is playing the mask animation. While it is set, escape is
    /// ignored in Update, Pause refuses to open, and the second step of the Entering and Leaving
    /// chains is held back.
    /// </summary>
    protected bool isSceneTransiting;
    
    protected GachaSceneProperties gachaSceneProperties;
    protected MainSceneProperties mainSceneProperties;
    protected ScoreSceneProperties scoreSceneProperties;
    protected TeamSceneProperties teamSceneProperties;
    
    /// <summary>
    /// The enter, leave and unbind signatures all take one bool that SceneManager passes through,
    /// so a single closure shape fits every scene.
    /// </summary>
    protected delegate void UnbindSceneHandler(bool leaving);
    protected delegate void EnterSceneHandler(bool entering);
    protected delegate void LeaveSceneHandler(bool leaving);
    protected delegate void UpgradingFinishedHandler();
    
    /// <summary>
    /// These events are shared by all scenes rather than owned by one. They are invoked without
    /// null checks, so ResetEventHandlers must keep them assigned; Awake and Leaving both call it.
    /// </summary>
    protected event EnterSceneHandler OnEnterScene;
    protected event LeaveSceneHandler OnLeaveScene;
    protected event UnbindSceneHandler OnUnbindScene;

    /// <summary>
    /// Used by Draw(CharacterDrawHandler). It receives the drawn model and a callback to run once
    /// the draw animation has finished playing.
    /// </summary>
    public delegate void CharacterDrawHandler(CharacterModel model, GachaSceneRenderer.DrawPlayedHandler handler);
    
    /// <summary>
    /// Built when the score screen is entered, one per achievement-unlocked character whose level
    /// rose during OnGameFinished. It keeps the old level so the unlock screen can show the change.
    /// </summary>
    protected struct UpgradedCharacterEntity
    {
        public ulong id;
        public int previousLevel;
        public CharacterModel model;
    }

    /// <summary>
    /// Resets every flag before Start registers scene callbacks, subscribes to manager events that
    /// live for the whole session, and hides content that Start reveals later.
    /// </summary>
    public void Awake()
    {
        isSceneTransiting = false;
        
        battleSceneParameters.scoreText.text = "0";
        battleSceneProperties.isAbandoningGame = false;
        battleSceneProperties.isBattleRestarting = false;
        battleSceneProperties.isQuestShown = false;
        battleSceneProperties.isGamePuzzleClickStarted = false;

        mainSceneProperties.isButtonsLocked = false;
        mainSceneProperties.isFacebookBonus = false;
        mainSceneProperties.isGameCenterBonus = false;

        gachaSceneProperties.isAutoDraw = false;
        
        // Holds the polling coroutine for each advertisement placement. SetupVideoAdvertisement
        // adds to it and ResetVideoAdvertisement removes from it, so each placement has at most
        // one entry.
        scoreSceneProperties.coroutines = new Dictionary<Placement, IEnumerator>();
        scoreSceneProperties.isFromGacha = false;
        scoreSceneProperties.isQuestChanged = false;
        scoreSceneProperties.isQuestClaimed = false;
        // Starts as true so the first score screen can offer a reward video. Score entry turns it
        // back on except after Gacha, and OnRewardAdvertisement turns it off.
        scoreSceneProperties.isVideoAvailable = true;
        
        teamSceneProperties.isCharacterPurchasing = false;

        Manager<AnalyticsManager>.Instance.Activate();
        Manager<GameCenterManager>.Instance.Start(this);
        Manager<EventManager>.Instance.OnAchievementFinished(() => 
            Manager<ResourceManager>.Instance.Load<AchievementHintRenderer>().Create(mainInterfaceContainer, mainGameCamera).Open()
        );
        // The quest hint opened in battle is given a checker that reads this flag. Finishing the
        // hint sets the flag, and battle entry clears it again.
        Manager<QuestManager>.Instance.OnHintFinished += () => battleSceneProperties.isGamePuzzleClickStarted = true;
        Manager<QuestManager>.Instance.OnQuestFinished += (model) => 
            Manager<ResourceManager>.Instance.Load<QuestHintRenderer>().Create(mainInterfaceContainer, mainGameCamera).Open(model.Bolts.ToString());
        // Unlocks a purchased character only the first time. If Collected is already nonzero,
        // nothing here changes, nothing is saved and nothing is logged.
        Manager<StoreManager>.Instance.OnItemPurchased += (id) => {
            CharacterModel character = Manager<UnitManager>.Instance.GetByProductId(id);
            if (character != null && character.Collected == 0)
            {
                character.Collected = 1;
                Manager<GameCenterManager>.Instance.CheckCharacter(character.Id);
                Manager<DataManager>.Instance.Save();
                Manager<AnalyticsManager>.Instance.UnlockedCharacterOnPaying(character.UniqueId, character.Name, character.Collected, character.Level);
            }
        };
        // Clears the flag that the team view's buy checker reads, so the buy button works again
        // whether the purchase succeeded or not.
        Manager<StoreManager>.Instance.OnPurchaseFinished += () => teamSceneProperties.isCharacterPurchasing = false;
        
        // The main scene's team buttons make the same call before entering Team. Here it sets Red
        // as the initial editing color, so the Team entry handler in Start takes the editing
        // branch.
        Manager<UnitManager>.Instance.PrepareEditingState(UnitColor.Red);
        
        // These objects stay inactive until the enemy prefab preload in Start completes and turns
        // them back on.
        foreach (var deprecatedGameObject in mainSceneParameters.deprecatedGameObjects)
        {
            deprecatedGameObject.SetActive(false);
        }

        // Battle buttons and objects begin hidden. Only EnterBattleScene's enter closure shows
        // them.
        HideBattleComponents();
        // Gives the three scene events a value before any callback can invoke them.
        ResetEventHandlers();
    }
    
    /// <summary>
    /// Registers the transition, build and flag callbacks for each scene. Then, one step into a
    /// coroutine, it starts preloading and opens the introduction that enters the first scene.
    /// </summary>
    public void Start()
    {                
        // Entering wraps each builder so that OnEnterScene fires only after any transition-out has
        // finished.
        Manager<SceneManager>.Instance.OnEnterAfterTransition(this, Scene.Gacha, Entering(EnterGachaScene));
        Manager<SceneManager>.Instance.OnEnterAfterTransition(this, Scene.Main, Entering(EnterMainScene));
        Manager<SceneManager>.Instance.OnEnterAfterTransition(this, Scene.Pause, Entering(EnterPauseScene)); 
        Manager<SceneManager>.Instance.OnEnterAfterTransition(this, Scene.Score, Entering(EnterScoreScene));
        Manager<SceneManager>.Instance.OnEnterAfterTransition(this, Scene.Settings, Entering(EnterSettingScene));
        // The Team scene has two views. Editing an existing color uses EnterTeamScene; otherwise
        // the view shows the character recorded by the last gacha draw.
        Manager<SceneManager>.Instance.OnEnterAfterTransition(this, Scene.Team, Entering((entering) => {
                UnitManager.TeamEditingState state = Manager<UnitManager>.Instance.CurrentEditingState;
                if (state.IsEditing) {
                    EnterTeamScene(entering, state.color);
                } else {
                    EnterTeamSceneWithResult(entering, state.drew);
                }
            }
        ));
        // Battle and Pause are left through plain OnLeave registrations further down, not through
        // OnLeaveWithTransition.
        Manager<SceneManager>.Instance.OnLeaveWithTransition(this, Scene.Gacha, Leaving);
        Manager<SceneManager>.Instance.OnLeaveWithTransition(this, Scene.Main, Leaving);
        Manager<SceneManager>.Instance.OnLeaveWithTransition(this, Scene.Score, Leaving);
        Manager<SceneManager>.Instance.OnLeaveWithTransition(this, Scene.Settings, Leaving);
        Manager<SceneManager>.Instance.OnLeaveWithTransition(this, Scene.Team, Leaving);
        // Every scene except Battle closes the transition mask through SceneTransitionIn. Battle's
        // entry uses its own delayed chain.
        Manager<SceneManager>.Instance.OnEnter(Scene.Gacha, SceneTransitionIn);
        Manager<SceneManager>.Instance.OnEnter(Scene.Main, SceneTransitionIn);
        Manager<SceneManager>.Instance.OnEnter(Scene.Pause, SceneTransitionIn);
        Manager<SceneManager>.Instance.OnEnter(Scene.Score, SceneTransitionIn);
        Manager<SceneManager>.Instance.OnEnter(Scene.Settings, SceneTransitionIn);
        Manager<SceneManager>.Instance.OnEnter(Scene.Team, SceneTransitionIn);
        // When leaving Battle, the mask is skipped if SceneManager.Current, read when this
        // callback runs, is Battle or Pause.
        Manager<SceneManager>.Instance.OnLeave(Scene.Battle, SceneTransitionOut(Scene.Battle, Scene.Pause));
        // The bare method group resolves to SceneTransitionOut(bool), because only that overload
        // matches the handler signature. So leaving Gacha, Settings or Team always plays the mask.
        Manager<SceneManager>.Instance.OnLeave(Scene.Gacha, SceneTransitionOut);
        Manager<SceneManager>.Instance.OnLeave(Scene.Main, SceneTransitionOut(Scene.Battle));
        Manager<SceneManager>.Instance.OnLeave(Scene.Pause, SceneTransitionOut(Scene.Battle));
        Manager<SceneManager>.Instance.OnLeave(Scene.Score, SceneTransitionOut(Scene.Battle));
        Manager<SceneManager>.Instance.OnLeave(Scene.Settings, SceneTransitionOut);
        Manager<SceneManager>.Instance.OnLeave(Scene.Team, SceneTransitionOut);
        // Battle entry does not go through Entering. It waits through Coroutine.Skip(3) and then
        // builds and fires OnEnterScene directly, without waiting on isSceneTransiting.
        Manager<SceneManager>.Instance.OnEnter(Scene.Battle, (entering) => StartCoroutine(Coroutine.Chain(this, new[] {
            Coroutine.Skip(3),
            Coroutine.Do(() => {
                // The Pause restart path sets this flag. The next Battle entry then skips building
                // and firing, and the flag is cleared either way so it affects only one entry.
                if (!battleSceneProperties.isBattleRestarting)
                {
                    EnterBattleScene(entering);
                    OnEnterScene(entering);
                }
                battleSceneProperties.isBattleRestarting = false;
            })
        })));
        Manager<SceneManager>.Instance.OnLeave(Scene.Battle, Leaving);
        Manager<SceneManager>.Instance.OnLeave(Scene.Pause, Leaving);
        // Every visit to Score starts with the quest unchanged and unclaimed. The reward video is
        // offered again only when the previous scene was not Gacha.
        Manager<SceneManager>.Instance.OnEnter(Scene.Score, (_) => {
            if (!scoreSceneProperties.isFromGacha)
            {
                scoreSceneProperties.isVideoAvailable = true;
            }
            scoreSceneProperties.isQuestChanged = false;
            scoreSceneProperties.isQuestClaimed = false;
        });
        // These two handlers record which scene was left last, so score entry knows whether it
        // follows a battle or a gacha draw.
        Manager<SceneManager>.Instance.OnLeave(Scene.Battle, (leaving) => scoreSceneProperties.isFromGacha = false);
        Manager<SceneManager>.Instance.OnLeave(Scene.Gacha, (leaving) => scoreSceneProperties.isFromGacha = true);
        // Marks a ranking bonus only while the Facebook tutorial flag is still set and the user is
        // logged in. The next Main entry pays it and clears the tutorial flag, so it is granted
        // once.
        Manager<SceneManager>.Instance.OnLeave(Scene.Ranking, (leaving) => {
            if (Manager<DataManager>.Instance.ShowFacebookTutorial && Manager<AnalyticsManager>.Instance.IsFacebookLogin())
            {
                mainSceneProperties.isFacebookBonus = true;
            }
            else
            {
                mainSceneProperties.isFacebookBonus = false;
            }
        });
        // Applies the same one-time bonus rule to the game-center login made from Settings.
        Manager<SceneManager>.Instance.OnLeave(Scene.Settings, (leaving) => {
            if (Manager<DataManager>.Instance.ShowGameCenterTutorial && Manager<GameCenterManager>.Instance.IsAuthenticated())
            {
                mainSceneProperties.isGameCenterBonus = true;
            }
            else
            {
                mainSceneProperties.isGameCenterBonus = false;
            }
        });
        // The preload list holds one resource path per enemy. Boss models load from
        // Prefabs/Enemies and all others from Prefabs/Monsters, followed by the file name from
        // EnemySettings.
        StartCoroutine(Coroutine.Chain(this, new[] {
            Coroutine.Skip(),
            Coroutine.Do(() => {               
                // The introduction and the preload completion callback both capture this flag. It
                // is what tells the introduction that loading has finished.
                bool loaded = false;
                List<string> prefabs = new List<string>();
                Settings<EnemySettings>.Instance.EachEnemyEntity((EnemyModel model) => prefabs.Add(
                    string.Format("Prefabs/{0}/{1}", model is BossModel ? "Enemies" : "Monsters", Settings<EnemySettings>.Instance.ModelPrefabFilename(model.Id))
                ));
                
                Manager<ResourceManager>.Instance.Load<BackgroundViewRenderer>().Setup(mainInterfaceContainer, mainGameCamera);
                Manager<ResourceManager>.Instance.Load<TransitionMaskRenderer>().Setup(mainInterfaceContainer, mainGameCamera);
                // The first callback enters the default start scene and sets up the bolt counter.
                // The second callback returns whether preloading is done, and when it is done and
                // the game-center tutorial is off, it also requests game-center authentication
                // with true.
                Manager<ResourceManager>.Instance.Load<GameIntroductionRenderer>().Create(mainInterfaceContainer, mainGameCamera).Open(() => 
                {
                    Manager<SceneManager>.Instance.Enter(Settings<SceneSettings>.Instance.DefaultStartScene);
                    Manager<ResourceManager>.Instance.Load<BoltViewRenderer>().Setup(mainInterfaceContainer, mainGameCamera);
                    Manager<ResourceManager>.Instance.Load<BoltViewRenderer>().Refresh(Manager<DataManager>.Instance.Lightenings);
                }, () => {
                    if (loaded && !Manager<DataManager>.Instance.ShowGameCenterTutorial)
                    {
                        Manager<GameCenterManager>.Instance.Authenticate(true);
                    }
                    return loaded;
                });
                // On completion, re-enables the objects hidden in Awake and sets loaded, which the
                // introduction's second callback reports.
                Manager<ResourceManager>.Instance.SequentialAssetPreload<EnemyModelObject>(this, prefabs, () => {
                    foreach(GameObject deprecatedGameObject in mainSceneParameters.deprecatedGameObjects)
                    {
                        deprecatedGameObject.SetActive(true);
                    }
                    loaded = true;
                });
            })
        }));
    }

    /// <summary>
    /// Forwards the escape key to whatever escape action the current scene registered, except while
    /// a transition-out is playing.
    /// </summary>
    public void Update()
    {
        if (!isSceneTransiting && Input.GetKeyDown(KeyCode.Escape))
        {
            Manager<EventManager>.Instance.OnEscapeAction();
        }
    }

    /// <summary>
    /// On resume, activates analytics again. On pause during Battle, it calls Pause, which applies
    /// its own guards before opening the pause menu.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            Manager<AnalyticsManager>.Instance.Activate();   
        }
        else if (Manager<SceneManager>.Instance.Current == Scene.Battle)
        {
            Pause();            
        }
    }

    /// <summary>
    /// Inspector references for the battle HUD. Because this is a struct, code that copies it still
    /// points at the same buttons and animator.
    /// </summary>
    [Serializable]
    protected struct BattleSceneParameters
    {
        [SerializeField]
        public BattleController battleController;
        [SerializeField]
        public Animator battleMenuAnimator;
        [SerializeField]
        public string onInAnimation;
        [SerializeField]
        public string onOutAnimation;
        [SerializeField]
        public Button pauseButton;
        [SerializeField]
        public Button questButton;
        [SerializeField]
        public Text scoreText;
        [SerializeField]
        public GameObject[] battleGameObjects;
        [SerializeField]
        public Button helpButton;
    }

    /// <summary>
    /// The four flags coordinate battle, pause and score. Abandoning blocks pause and escape,
    /// restarting skips one rebuild, quest-shown limits the hint to one per score cycle, and
    /// puzzle-click feeds the hint checker.
    /// </summary>
    protected struct BattleSceneProperties
    {
        public bool isAbandoningGame;
        public bool isBattleRestarting;
        public bool isGamePuzzleClickStarted;
        public bool isQuestShown;
    }
    
    /// <summary>
    /// Replaces every subscriber with Delegate.Empty&lt;bool&gt;. This drops the closures of the
    /// scene just left and keeps the events non-null for the next direct invocation.
    /// </summary>
    protected void ResetEventHandlers()
    {
        OnEnterScene = Delegate.Empty<bool>;
        OnLeaveScene = Delegate.Empty<bool>;
        OnUnbindScene = Delegate.Empty<bool>;
    }

    /// <summary>
    /// Returns a handler that runs the scene builder at once, so its renderer exists early.
    /// OnEnterScene, which opens the renderer, is held until isSceneTransiting reads false.
    /// </summary>
    protected SceneManager.EnterSceneHandler Entering(SceneManager.EnterSceneHandler handler)
    {
        return entering => {            
            StartCoroutine(Coroutine.Chain(this, new[] {
                Coroutine.Do(() => handler(entering)),
                Coroutine.Until(() => isSceneTransiting, false),
                Coroutine.Do(() => OnEnterScene(entering))
            }));
        };
    }

    /// <summary>
    /// Unbinds input immediately and waits for the transition-out mask. Only then does it close
    /// renderers through OnLeaveScene and clear all events, so the scene still looks the same while
    /// the mask covers it.
    /// </summary>
    protected void Leaving(bool leaving)
    {
        StartCoroutine(Coroutine.Chain(this, new[] {
            Coroutine.Do(() => OnUnbindScene(leaving)),
            Coroutine.Until(() => isSceneTransiting, false),
            Coroutine.Do(() => {
                OnLeaveScene(leaving);
                ResetEventHandlers();
            })
        }));
    }

    /// <summary>
    /// Waits a frame, then for SceneManager to stop transiting, then for this controller's flag to
    /// clear. After one more frame it closes the mask once transitionWaitSeconds has passed.
    /// </summary>
    protected void SceneTransitionIn(bool entering)
    {
        StartCoroutine(Coroutine.Chain(this, new[] {
            Coroutine.Skip(),
            Coroutine.Until(() => Manager<SceneManager>.Instance.IsTransiting, false),
            Coroutine.Until(() => isSceneTransiting, false),
            Coroutine.Skip(),
            Coroutine.Delayed(() => Manager<ResourceManager>.Instance.Load<TransitionMaskRenderer>().Close(), transitionWaitSeconds)
        }));
    }

    /// <summary>
    /// Brackets the mask's opening animation with BeginTransition and EndTransition. Entering and
    /// Leaving chains started during this time wait for its final step.
    /// </summary>
    protected void SceneTransitionOut(bool leaving)
    {
        StartCoroutine(Coroutine.Chain(this, new[] {
            Coroutine.Skip(),
            Coroutine.Do(() => { 
                Manager<SceneManager>.Instance.BeginTransition();
                isSceneTransiting = true;
            }),
            Coroutine.WaitForAnimator(Manager<ResourceManager>.Instance.Load<TransitionMaskRenderer>().Open()),
            Coroutine.Do(() => { 
                isSceneTransiting = false;
                Manager<SceneManager>.Instance.EndTransition();
            })
        }));
    }

    /// <summary>
    /// Returns a leave handler that plays the transition only when SceneManager.Current is not in
    /// excludeScenes. With no arguments it behaves like SceneTransitionOut(bool).
    /// </summary>
    protected SceneManager.LeaveSceneHandler SceneTransitionOut(params Scene[] excludeScenes)
    {
        return leaving => { 
            if (Array.IndexOf(excludeScenes, Manager<SceneManager>.Instance.Current) < 0)
            {
                SceneTransitionOut(leaving);
            }
        };
    }

    /// <summary>
    /// Appends battle behaviour to the shared events. The enter closure shows and binds the HUD and
    /// sets up the quest, the unbind closure removes listeners, and the leave closure hides the
    /// HUD.
    /// </summary>
    protected void EnterBattleScene(bool entering)
    {
        OnEnterScene += (bool _) => {    
            battleSceneParameters.helpButton.gameObject.SetActive(true);
            battleSceneParameters.pauseButton.gameObject.SetActive(true);
            battleSceneParameters.questButton.gameObject.SetActive(false);

            foreach (GameObject gameObject in battleSceneParameters.battleGameObjects)
            {
                gameObject.SetActive(true);
            }

            battleSceneProperties.isGamePuzzleClickStarted = false;

            // Listeners are added on every entry. The matching RemoveAllListeners calls in the
            // unbind closure stop them from stacking across battles.
            battleSceneParameters.helpButton.onClick.AddListener(() => ShowBattleTutorial());
            battleSceneParameters.pauseButton.onClick.AddListener(Pause);
            battleSceneParameters.questButton.onClick.AddListener(() => {
                if (Manager<QuestManager>.Instance.IsQuestStarted)
                {
                    // Copies the struct into a local so the modal callbacks use it. Its Button
                    // fields are references, so they still toggle the real buttons.
                    BattleSceneParameters parameters = battleSceneParameters;
                    ModalWindowHelper.Open(ModalWindowHelper.Setup(Manager<ResourceManager>.Instance.Load<MessageWindowRenderer>().Setup(          
                        Settings<LocaleSettings>.Instance.ModalQuestTitle, 
                        Manager<QuestManager>.Instance.Quest.Description, 
                        mainInterfaceContainer, mainGameCamera
                     ), (ModalWindowRenderer renderer) => {
                        parameters.helpButton.interactable = false;
                        parameters.pauseButton.interactable = false;
                        parameters.questButton.interactable = false;
                        }, (ModalWindowRenderer renderer) => {
                        parameters.helpButton.interactable = true;
                        parameters.pauseButton.interactable = true;
                        parameters.questButton.interactable = true;
                    }));
                }
            });
        
            // None of the escape binding, quest start or hint happens for a game already marked as
            // abandoned.
            if (!Manager<BattleManager>.Instance.IsAbandonedGame)
            {
                Manager<EventManager>.Instance.OnEscapeAction(() => {
                    if (!battleSceneProperties.isAbandoningGame)
                    {
                        // Pressing escape clicks the pause button, so it follows Pause's guards,
                        // but it does nothing while an abandon is in progress.
                        battleSceneParameters.pauseButton.onClick.Invoke();
                    }
                });
                if (!Manager<DataManager>.Instance.ShowQuestTutorial && !battleSceneProperties.isAbandoningGame)
                {
                    if (!Manager<QuestManager>.Instance.IsQuestStarted)
                    {
                        // A stored id of 0 means no quest is waiting. The next available quest
                        // then starts and its id is saved. A nonzero id resumes that quest on
                        // later battles until it is cleared.
                        uint currentReceivedQuest = (uint)Manager<DataManager>.Instance.CurrentReceivedQuest;
                        if (currentReceivedQuest == 0)
                        {
                            if (Manager<QuestManager>.Instance.IsNextQuestAvailable)
                            {
                                Manager<QuestManager>.Instance.Start();
                                Manager<DataManager>.Instance.CurrentReceivedQuest = Manager<QuestManager>.Instance.Quest.Id;
                                Manager<DataManager>.Instance.Save();
                            }
                        }
                        else
                        {       
                            Manager<QuestManager>.Instance.Start(currentReceivedQuest);
                        }
                    }
                    // Score entry resets isQuestShown, so the hint appears at most once between
                    // two visits to the score screen.
                    if (!battleSceneProperties.isQuestShown && Manager<QuestManager>.Instance.IsQuestStarted)
                    {       
                        Manager<ResourceManager>.Instance.Load<QuestHintRenderer>().Create(mainInterfaceContainer, mainGameCamera).Open(
                            Manager<QuestManager>.Instance.Quest.Description, 
                            Manager<QuestManager>.Instance.Quest.Bolts.ToString(), 
                            () => battleSceneProperties.isGamePuzzleClickStarted
                        );
                        battleSceneProperties.isQuestShown = true;
                    }
                }
            }     
            if (Manager<DataManager>.Instance.ShowBattleTutorial)
            {
                ShowBattleTutorial();
            }
            // Runs after the quest may have just started, so the quest button is shown exactly
            // when a quest is active.
            battleSceneParameters.questButton.gameObject.SetActive(Manager<QuestManager>.Instance.IsQuestStarted);
            battleSceneParameters.battleMenuAnimator.Play(battleSceneParameters.onInAnimation, 0, 0);
        };
        OnUnbindScene += (bool _) => {
            // Clears escape and removes every button listener. This is the counterpart of the
            // bindings made in the enter closure.
            Manager<EventManager>.Instance.OnEscapeAction(null);
            battleSceneParameters.helpButton.onClick.RemoveAllListeners();
            battleSceneParameters.pauseButton.onClick.RemoveAllListeners();
            battleSceneParameters.questButton.onClick.RemoveAllListeners();
        };
        OnLeaveScene += (bool leaving) => {
            HideBattleComponents();
            // The out animation plays only when SceneManager reports leaving as true, but the HUD
            // is hidden in either case.
            if (leaving)
            {
                battleSceneParameters.battleMenuAnimator.Play(battleSceneParameters.onOutAnimation, 0, 0);
            }
        };
    }
    
    /// <summary>
    /// Deactivates the three HUD buttons and every battle object. Awake calls it, and so does the
    /// battle leave closure.
    /// </summary>
    protected void HideBattleComponents()
    {
        battleSceneParameters.helpButton.gameObject.SetActive(false);
        battleSceneParameters.pauseButton.gameObject.SetActive(false);
        battleSceneParameters.questButton.gameObject.SetActive(false);
        foreach(GameObject gameObject in battleSceneParameters.battleGameObjects)
        {
            gameObject.SetActive(false);
        }
    }    

    /// <summary>
    /// Saves the current escape action, points escape at closing the tutorial, and restores the
    /// saved action on close. Closing also disables the auto-show flag and saves it.
    /// </summary>
    protected void ShowBattleTutorial()
    {
        EventManager.EscapeActionHandler handler = Manager<EventManager>.Instance.CurrentEscapeAction;
        TutorialWindowRenderer renderer = Manager<ResourceManager>.Instance.Load<TutorialWindowRenderer>().Create(mainInterfaceContainer, mainGameCamera);                
        renderer.OnOpenRenderer += (_) => {
            battleSceneParameters.helpButton.interactable = false;
            battleSceneParameters.pauseButton.interactable = false;
            battleSceneParameters.questButton.interactable = false;
        };
        renderer.OnCloseRenderer += (_) => {
            battleSceneParameters.helpButton.interactable = true;
            battleSceneParameters.pauseButton.interactable = true;
            battleSceneParameters.questButton.interactable = true;
            Manager<EventManager>.Instance.OnEscapeAction(handler);
            Manager<DataManager>.Instance.ShowBattleTutorial = false;
            Manager<DataManager>.Instance.Save();
        };
        renderer.Open(TutorialWindowRenderer.Position.Battle);
        Manager<EventManager>.Instance.OnEscapeAction(() => renderer.Close());
    }  
    
    /// <summary>
    /// Opens Pause only if the battle controller allows it, the game is not abandoned or being
    /// abandoned, and no transition-out is running. It first ends any quest hint on screen.
    /// </summary>
    protected void Pause()
    {
        if (battleSceneParameters.battleController.CanPausing() && !Manager<BattleManager>.Instance.IsAbandonedGame && !battleSceneProperties.isAbandoningGame && !isSceneTransiting)
        {
            Manager<QuestManager>.Instance.FinishQuestHint();
            Manager<SceneManager>.Instance.Enter(Scene.Pause);
        }
    }

    /// <summary>
    /// Builds the gacha screen. The confirm button draws, the close button leaves, and the shop
    /// button opens the shop window.
    /// </summary>
    protected void EnterGachaScene(bool entering)
    {
        GachaSceneRenderer gachaSceneRenderer = Manager<ResourceManager>.Instance.Load<GachaSceneRenderer>().Create(mainInterfaceContainer, mainGameCamera);
        gachaSceneRenderer.BindCloseHandler(() => Manager<SceneManager>.Instance.Leave());
        gachaSceneRenderer.BindConfirmHandler(() => Draw(gachaSceneRenderer));
        gachaSceneRenderer.BindShopHandler(() => OpenShopWindow());
        
        OnEnterScene += (bool _) => {
            Manager<EventManager>.Instance.OnEscapeAction(() => Manager<SceneManager>.Instance.Leave());            
            gachaSceneRenderer.Open(Settings<GachaSettings>.Instance.CostPerDraw);
            
            // Set to true by the gacha result view's draw-again button and to false by the main
            // and score gacha buttons. When true, a draw starts as soon as the screen opens.
            if (gachaSceneProperties.isAutoDraw)
            {
                Draw(gachaSceneRenderer);          
            }
        };
        OnUnbindScene += (bool leaving) => {
            Manager<EventManager>.Instance.OnEscapeAction(null);            
            gachaSceneRenderer.Unbind();
        };
        // The renderer is closed only after the mask covers it, because Leaving defers
        // OnLeaveScene.
        OnLeaveScene += (bool leaving) => gachaSceneRenderer.Close();
    }

    /// <summary>
    /// Swaps escape so it closes the shop. The shop's close callback puts back the escape action
    /// that was active before.
    /// </summary>
    protected void OpenShopWindow()
    {
        EventManager.EscapeActionHandler handler = Manager<EventManager>.Instance.CurrentEscapeAction;
        Manager<EventManager>.Instance.OnEscapeAction(() => 
            Manager<ResourceManager>.Instance.Load<ShopViewRenderer>().Close()
        );
        Manager<ResourceManager>.Instance.Load<ShopViewRenderer>().Open(() =>
            Manager<EventManager>.Instance.OnEscapeAction(handler)
        );
    }
    
    /// <summary>
    /// Checks affordability against total lightenings. If affordable, it unbinds the gacha renderer
    /// so no second tap can start another draw, then plays the animation for the drawn character's
    /// planet. Otherwise it opens the shop.
    /// </summary>
    protected void Draw(GachaSceneRenderer renderer)
    {
        if (Settings<GachaSettings>.Instance.IsGachaDrawable(Manager<DataManager>.Instance.Lightenings))
        {
            renderer.Unbind();
            Draw((CharacterModel model, GachaSceneRenderer.DrawPlayedHandler handler) => {
                renderer.Play(model.GetCharacterPlanet(), handler);
            });
        }
        else
        {
            OpenShopWindow();
        }
    }   

    /// <summary>
    /// Spends the draw cost once there is a character to draw, and draws only if Deduct succeeds.
    /// The drawn model is handed to handler with a callback that moves on to the Team scene once
    /// the draw animation has played.
    /// </summary>
    protected void Draw(CharacterDrawHandler handler)
    {
        // target is the random ticket, drawSum is the running weight total, and totalWeights is
        // the sum over drawable entries only.
        uint target = 0;
        uint drawSum = 0;
        uint totalWeights = 0;
        
        Dictionary<uint, uint> drawCandidates = new Dictionary<uint, uint>();
        Settings<GachaSettings>.Instance.EachEntityEvent((id, weight) => {
            if (Manager<UnitManager>.Instance.Get(id).Drawable)
            {
                totalWeights += weight;
                drawCandidates.Add(id, weight);
            }
        });        
        // Lightenings are deducted only after this check passes, so an empty or zero-weight pool
        // never costs anything.
        if (drawCandidates.Count == 0 || totalWeights == 0)
        {
            Debug.LogError("Gacha is not available");
        }
        else if (Deduct())
        {
            // totalWeights is uint, so the float overload of Random.Range is called and its result
            // is truncated. For weights A=10 and B=30, total 40: a ticket of 7 picks A because 7 <
            // 10, and 25 passes A at 10 and picks B at 40.
            target = (uint)Random.Range(0, totalWeights);              
            foreach (KeyValuePair<uint, uint> candidate in drawCandidates)
            {
                uint id = candidate.Key;
                uint weight = candidate.Value;
                drawSum += weight;
                if (target < drawSum)
                {
                    CharacterModel model = Manager<UnitManager>.Instance.Get(id);
                    // The level, progress and requirement from before the draw are kept so the
                    // Team result view can animate from the old values to the new ones.
                    int previousLevel = model.Level;
                    uint previousProgress = model.LevelUpgradeProgress;
                    uint previousRequirement = model.LevelUpgradeRequirement;
                    
                    model.Collected += 1;
                    // A character that had no level yet gets the new-dot marker for its color.
                    if (previousLevel <= 0)
                    {
                        Manager<UnitManager>.Instance.SetNewDot(model.Color, model.Id);
                    }
                    // Team is entered only when the renderer reports that the animation has
                    // finished. By then PrepareGachaState has recorded the drawn id that the Team
                    // entry handler reads.
                    handler(model, () => { 
                        Manager<UnitManager>.Instance.PrepareGachaState(id, previousLevel, previousProgress, previousRequirement);
                        Manager<SceneManager>.Instance.Goto(Scene.Team);
                    });
                    
                    Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.IHaveaLotofFriends, 1);
                    Manager<DataManager>.Instance.ShowGachaTutorial = false;
                    Manager<DataManager>.Instance.Save();
                    Manager<AnalyticsManager>.Instance.UnlockedCharacterOnGacha(model.UniqueId, model.Name, model.Collected, model.Level);
                    // The game-center character check runs only when adding the copy changed the
                    // model's level.
                    if (model.Level != previousLevel)
                    {
                        Manager<GameCenterManager>.Instance.CheckCharacter(model.Id);
                    }
                    break;
                }
            }
            Manager<AudioManager>.Instance.Play(AudioSoundClip.Gasha);
        }
    }
    
    /// <summary>
    /// Spends paid lightenings first and takes any remainder from free ones. Example: cost 100,
    /// paid 30, free 200 leaves paid 0 and free 130. Analytics records only the paid part, here 30.
    /// Returns false when the combined amount is not drawable or below cost.
    /// </summary>
    protected bool Deduct() {
        ulong cost = Settings<GachaSettings>.Instance.CostPerDraw;
        ulong free = Manager<DataManager>.Instance.FreeLightenings;
        ulong paid = Manager<DataManager>.Instance.PaidLightenings;
        if (Settings<GachaSettings>.Instance.IsGachaDrawable(paid + free)) {
            if (paid >= cost)
            {
                Manager<DataManager>.Instance.PaidLightenings -= cost;
                Manager<AnalyticsManager>.Instance.SpentLighteningsOnGacha(cost);
                return true;
            }
            else if (paid + free >= cost)
            {
                ulong toDeduct = cost - paid;
                Manager<DataManager>.Instance.PaidLightenings -= paid;
                Manager<DataManager>.Instance.FreeLightenings -= toDeduct;
                Manager<AnalyticsManager>.Instance.SpentLighteningsOnGacha(paid);
                return true;
            }
        }
        return false;
        
    }

    /// <summary>
    /// Builds the main menu. Its three event handlers are stored in locals so the exact same
    /// instances are registered on enter and removed on unbind.
    /// </summary>
    protected void EnterMainScene(bool entering)
    {
        EventManager.GachaAvailableHandler gachaAvailableHandler = null;
        EventManager.GiftAvailableHandler giftAvailableHandler = null;
        EventManager.GiftFinishedHandler giftFinishedHandler = null;
        
        MainSceneRenderer mainSceneRenderer = Manager<ResourceManager>.Instance.Load<MainSceneRenderer>().Create(mainInterfaceContainer, mainGameCamera);  
        // While buttons are locked by a modal or a team transition, the gacha button is disabled
        // and shows 0 times, whatever the event reports.
        gachaAvailableHandler = (bool available, ulong times) => {
            if (mainSceneProperties.isButtonsLocked)
            {
                mainSceneRenderer.DisableGachaButton();
                times = 0;
            }
            else
            {
                mainSceneRenderer.EnableGachaButton();
            }
            mainSceneRenderer.SetGachaTimes(times);
        };
        // A locked menu counts as unavailable. The button text then falls back to the countdown
        // when positive time remains, and otherwise to the default gift text.
        giftAvailableHandler = (bool available, DateTime remaining) => {
            if (mainSceneProperties.isButtonsLocked)
            {
                available = false;
            }
            mainSceneRenderer.SetGiftText(Settings<LocaleSettings>.Instance.MenuGiftText);
            if (available)
            {
                mainSceneRenderer.EnableGiftButton();
            }
            else
            {
                mainSceneRenderer.DisableGiftButton();
                if (remaining.Ticks > 0)
                {
                    mainSceneRenderer.SetGiftText(remaining.ToString(Settings<LocaleSettings>.Instance.LocaleCountdownFormat));
                }
            }
        };
        giftFinishedHandler = (amount, reminder) => {
            mainSceneRenderer.ShowLighteningEffect(MainSceneRenderer.LighteningEffectButton.Gift, amount.ToString());
            if (reminder)
            {
                // The reminder confirmation saves Reminder as true on accept and false on decline.
                ModalWindowHelper.Open(Manager<ResourceManager>.Instance.Load<ConfirmationWindowRenderer>().Setup(  
                    ConfirmationWindowRenderer.Content.Reminder, 
                    () => {
                        Manager<DataManager>.Instance.Reminder = true;
                        Manager<DataManager>.Instance.Save();                        
                    }, () => {
                        Manager<DataManager>.Instance.Reminder = false;
                        Manager<DataManager>.Instance.Save();                        
                    }, mainInterfaceContainer, mainGameCamera)
                );
            }
            Manager<AudioManager>.Instance.Play(AudioSoundClip.LotLighting);
            Manager<DataManager>.Instance.ShowGiftTutorial = false;
            Manager<DataManager>.Instance.Save();
        };
        // Entering Gacha from the menu always clears auto-draw, so the gacha screen waits for the
        // user to tap.
        mainSceneRenderer.BindGachaHandler(() => {
            gachaSceneProperties.isAutoDraw = false;
            Manager<SceneManager>.Instance.Enter(Scene.Gacha);
        });
        mainSceneRenderer.BindGiftHandler(() => Manager<EventManager>.Instance.OnGiftSend());
        mainSceneRenderer.BindPlayHandler(() => Manager<SceneManager>.Instance.Goto(Scene.Battle));
        mainSceneRenderer.BindRankingHandler(() => {
            if (Manager<AnalyticsManager>.Instance.IsFacebookLogin())
            {
                Manager<SceneManager>.Instance.Enter(Scene.Ranking);
            }
            else
            {
                // Users who are not logged in get the Facebook window first, and its success
                // callback enters Ranking. While the window is open, the menu stays locked.
                ModalWindowHelper.Open(ModalWindowHelper.Setup(Manager<ResourceManager>.Instance.Load<FacebookWindowRenderer>().Setup( 
                    Manager<DataManager>.Instance.ShowFacebookTutorial,
                    () => Manager<SceneManager>.Instance.Enter(Scene.Ranking), mainInterfaceContainer, mainGameCamera
                ), (ModalWindowRenderer _) => {
                        mainSceneProperties.isButtonsLocked = true;
                        mainSceneRenderer.DisableAllButtons();
                    }, (ModalWindowRenderer _) => {
                        // After a modal closes, the menu is resynced to the team animation time
                        // and OnGameUpdated is raised before the lock is released.
                        mainSceneRenderer.EnableAllButtons();
                        mainSceneRenderer.Synchronize(GetReferenceTime());
                        Manager<EventManager>.Instance.OnGameUpdated();
                        mainSceneProperties.isButtonsLocked = false;
                    }
                ));
            }
        });
        mainSceneRenderer.BindSettingHandler(() => Manager<SceneManager>.Instance.Enter(Scene.Settings));
        mainSceneRenderer.BindSkillHandler(() => 
            ModalWindowHelper.Open(ModalWindowHelper.Setup(Manager<ResourceManager>.Instance.Load<SkillWindowRenderer>().Setup(
                new SkillModel(Manager<UnitManager>.Instance.Team),
                Manager<UnitManager>.Instance.GetByTeam(Manager<UnitManager>.Instance.Team), mainInterfaceContainer, mainGameCamera
            ), (ModalWindowRenderer _) => {
                    mainSceneProperties.isButtonsLocked = true;
                    mainSceneRenderer.DisableAllButtons();
                }, (ModalWindowRenderer _) => {
                    mainSceneRenderer.EnableAllButtons();
                    mainSceneRenderer.Synchronize(GetReferenceTime());
                    Manager<EventManager>.Instance.OnGameUpdated();
                    mainSceneProperties.isButtonsLocked = false;
                }
            )).ShowConfirmButton()
        );       

        // Team models and the skill sprite are set up during the build, before the transition
        // finishes, not in the enter closure.
        RenderTeamCharacters(mainSceneRenderer);

        // A team value of 0 has no skill model, so the skill sprite is cleared.
        if (Manager<UnitManager>.Instance.Team != 0) {
            var skillModel = new SkillModel(Manager<UnitManager>.Instance.Team);
            mainSceneRenderer.SetSkillSprite(skillModel.Planet);
        } else {
            mainSceneRenderer.SetSkillSprite(null);
        }

        // Unlocks the buttons left locked by a team-button tap, starts home music and resets
        // player health. It then binds escape to the quit dialog and registers the availability
        // handlers.
        OnEnterScene += (bool _) => {
            mainSceneProperties.isButtonsLocked = false;
            Manager<AudioManager>.Instance.Play(AudioMusicClip.Home);
            Manager<BattleManager>.Instance.ResetPlayerHealth();
            Manager<EventManager>.Instance.OnEscapeAction(() => Game.Quit(mainInterfaceContainer, mainGameCamera));
            Manager<EventManager>.Instance.OnGachaAvailable(gachaAvailableHandler);
            Manager<EventManager>.Instance.OnGiftAvailable(giftAvailableHandler);
            Manager<EventManager>.Instance.OnGiftFinished(giftFinishedHandler);
            
            mainSceneRenderer.Synchronize(GetReferenceTime());
            // Before the first game, the one flag passes HideButtonsBeforeFirstGame and the next
            // two pass its negation. The gift and gacha flag is true only after both tutorials are
            // done, and the map gives the new-dot state for each of the four colors.
            mainSceneRenderer.Open(
                entering, 
                Manager<DataManager>.Instance.HideButtonsBeforeFirstGame, 
                !Manager<DataManager>.Instance.HideButtonsBeforeFirstGame, 
                !Manager<DataManager>.Instance.HideButtonsBeforeFirstGame, 
                    !Manager<DataManager>.Instance.ShowGachaTutorial 
                && !Manager<DataManager>.Instance.ShowGiftTutorial,
                new Dictionary<UnitColor, bool>() {
                    { UnitColor.Red, Manager<UnitManager>.Instance.IsNewDot(UnitColor.Red) }, 
                    { UnitColor.Green, Manager<UnitManager>.Instance.IsNewDot(UnitColor.Green) },
                    { UnitColor.Yellow, Manager<UnitManager>.Instance.IsNewDot(UnitColor.Yellow) },
                    { UnitColor.Blue, Manager<UnitManager>.Instance.IsNewDot(UnitColor.Blue) }
                }
            );            
            // Pays the bonus marked when Ranking was left. The flag and the tutorial flag are both
            // cleared before saving, so the bonus cannot be paid twice.
            if (mainSceneProperties.isFacebookBonus)
            {
                ulong amount = Settings<GiftSettings>.Instance.RankingFacebookBonus;
                mainSceneProperties.isFacebookBonus = false;
                mainSceneRenderer.ShowLighteningEffect(MainSceneRenderer.LighteningEffectButton.Ranking, amount.ToString());
                Manager<DataManager>.Instance.FreeLightenings += amount;
                Manager<DataManager>.Instance.ShowFacebookTutorial = false;
                Manager<DataManager>.Instance.Save();
            }
            // Pays the game-center bonus marked when Settings was left, following the same
            // one-time rule as the Facebook bonus.
            if (mainSceneProperties.isGameCenterBonus)
            {
                ulong amount = Settings<GiftSettings>.Instance.GameCenterBonus;
                mainSceneProperties.isGameCenterBonus = false;
                mainSceneRenderer.ShowLighteningEffect(MainSceneRenderer.LighteningEffectButton.Setting, amount.ToString());
                Manager<DataManager>.Instance.FreeLightenings += amount;
                Manager<DataManager>.Instance.ShowGameCenterTutorial = false;
                Manager<DataManager>.Instance.Save();
            }
        };
        // The false argument unregisters the same handler instances that the enter closure
        // registered.
        OnUnbindScene += (bool _) => {
            Manager<EventManager>.Instance.OnEscapeAction(null);
            Manager<EventManager>.Instance.OnGachaAvailable(gachaAvailableHandler, false);
            Manager<EventManager>.Instance.OnGiftAvailable(giftAvailableHandler, false);
            Manager<EventManager>.Instance.OnGiftFinished(giftFinishedHandler, false);
            
            mainSceneRenderer.Unbind();
        };
        OnLeaveScene += (bool leaving) => mainSceneRenderer.Close();        
    }

    /// <summary>
    /// Re-renders the current team into the shared unit renderer, one model per color. It passes
    /// each color's integer value to Render and binds each slot to open Team for that color.
    /// </summary>
    protected void RenderTeamCharacters(MainSceneRenderer mainSceneRenderer)
    {
        UnitRenderer unitRenderer = mainSceneParameters.unitRenderer;
        unitRenderer.ClearUnits();
        
        foreach (var tuple in Manager<UnitManager>.Instance.GetTeamMembers())
        {
            UnitColor color = tuple.Key;
            mainSceneRenderer.RenderTeamCharacter(color, unitRenderer.Render(tuple.Value.GetModelObject().gameObject, (int)tuple.Key));
            mainSceneRenderer.BindTeamHandler(color, (GameObject _) => {
                // Locks the menu so the gift and gacha handlers stop enabling buttons while Team
                // opens. The main enter closure releases the lock.
                mainSceneProperties.isButtonsLocked = true;
                mainSceneRenderer.DisableAllButtons();
                Manager<AudioManager>.Instance.Play(AudioSoundClip.BtnPress);
                // Sets the editing state, so the Team entry handler in Start chooses
                // EnterTeamScene for this color.
                Manager<UnitManager>.Instance.PrepareEditingState(color);
                Manager<SceneManager>.Instance.Enter(Scene.Team);
                
            });            
        }
    }

    /// <summary>
    /// Builds the pause menu with abandon, restart, settings, skill, close and mask handlers.
    /// Abandon and restart both go through a confirmation modal first.
    /// </summary>
    protected void EnterPauseScene(bool entering)
    {
        PauseSceneRenderer pauseSceneRenderer = Manager<ResourceManager>.Instance.Load<PauseSceneRenderer>().Create(mainInterfaceContainer, mainGameCamera);
        pauseSceneRenderer.BindAbandonHandler(() => {
            ModalWindowHelper.Open(ModalWindowHelper.Setup(Manager<ResourceManager>.Instance.Load<ConfirmationWindowRenderer>().Setup(
            ConfirmationWindowRenderer.Content.Abandon,
            () => {
                // Setting the abandoning flag before leaving blocks Pause, the battle escape
                // action and the pause escape action while the defeat is processed.
                battleSceneProperties.isAbandoningGame = true;
                Manager<BattleManager>.Instance.MarkGameAbandoned();
                Manager<BattleManager>.Instance.DefeatPlayer();
                Manager<SceneManager>.Instance.Leave();
            },
            () => {}, mainInterfaceContainer, mainGameCamera
        ), (ModalWindowRenderer _) => pauseSceneRenderer.DisableAllButtons(), 
              (ModalWindowRenderer _) => {
                    // The renderer may be destroyed by the time the modal closes. A destroyed
                    // Unity object tests as false, so the buttons are touched only if it still
                    // exists.
                    if (pauseSceneRenderer)
                    {
                        pauseSceneRenderer.EnableAllButtons();
                        pauseSceneRenderer.Synchronize(GetReferenceTime());
                    }
              }));            
        });        
        pauseSceneRenderer.BindCloseHandler(() => Manager<SceneManager>.Instance.Leave());
        pauseSceneRenderer.BindMaskHandler(() => Manager<SceneManager>.Instance.Leave());
        pauseSceneRenderer.BindRestartHandler(() => {
            // The confirm button only records the choice. The restart runs after the modal's close
            // event, so the modal is gone before the scenes change.
            bool restart = false;
            ModalWindowHelper.Open(ModalWindowHelper.Setup(Manager<ResourceManager>.Instance.Load<ConfirmationWindowRenderer>().Setup(
                ConfirmationWindowRenderer.Content.Abandon,
                () => {
                    restart = true;
                    // Makes the next Battle enter callback skip rebuilding the HUD and clear this
                    // flag.
                    battleSceneProperties.isBattleRestarting = true;
                },
                () => {}, mainInterfaceContainer, mainGameCamera
            ), (ModalWindowRenderer _) => pauseSceneRenderer.DisableAllButtons(), 
                  (ModalWindowRenderer _) => {
                        if (pauseSceneRenderer)
                        {
                            pauseSceneRenderer.EnableAllButtons();
                            pauseSceneRenderer.Synchronize(GetReferenceTime());
                        }
                  }
            )).OnCloseRenderer += (_) => {
                if (restart)
                {
                    // Leaves Pause, then rebases the countdown health, then goes to Battle.
                    Manager<SceneManager>.Instance.Leave();
                    Manager<BattleManager>.Instance.RebaseCountDownHealth();
                    Manager<SceneManager>.Instance.Goto(Scene.Battle);
                }
            };

        });
        pauseSceneRenderer.BindSettingHandler(() => Manager<SceneManager>.Instance.Enter(Scene.Settings));
        pauseSceneRenderer.BindSkillHandler(() => 
            ModalWindowHelper.Open(ModalWindowHelper.Setup(
                Manager<ResourceManager>.Instance.Load<SkillWindowRenderer>().Setup(
                    new SkillModel(Manager<UnitManager>.Instance.Team),
                    Manager<UnitManager>.Instance.GetByTeam(Manager<UnitManager>.Instance.Team), mainInterfaceContainer, 
                    mainGameCamera
                ), (ModalWindowRenderer _) => pauseSceneRenderer.DisableAllButtons(), 
                   (ModalWindowRenderer _) => {
                        pauseSceneRenderer.EnableAllButtons();
                        pauseSceneRenderer.Synchronize(GetReferenceTime());
                   }
            )).ShowConfirmButton()
        );
        
        if (Manager<UnitManager>.Instance.Team != 0) {
            SkillModel skillModel = new SkillModel(Manager<UnitManager>.Instance.Team);
            pauseSceneRenderer.SetSkillSprite(skillModel.Planet);
        } else {
            pauseSceneRenderer.SetSkillSprite(null);
        }

        OnEnterScene += (bool _) => {
            Manager<AudioManager>.Instance.Play(AudioMusicClip.Home);
            // Escape closes the pause menu unless an abandon has already started.
            Manager<EventManager>.Instance.OnEscapeAction(() => {
                if (!battleSceneProperties.isAbandoningGame)
                {
                    Manager<SceneManager>.Instance.Leave();
                }
            });
            pauseSceneRenderer.Synchronize(GetReferenceTime());
            pauseSceneRenderer.Open();
        };
        OnUnbindScene += (bool _) => {
            Manager<EventManager>.Instance.OnEscapeAction(null);  
            pauseSceneRenderer.Unbind();
        };
        OnLeaveScene += (bool _) => pauseSceneRenderer.Close();
    }
    
    /// <summary>
    /// Inspector references for the main menu. The deprecated objects are hidden until preloading
    /// finishes, and unitRenderer draws the team and supplies GetReferenceTime.
    /// </summary>
    [Serializable]
    protected struct MainSceneParameters
    {
        [SerializeField]
        public GameObject[] deprecatedGameObjects;
        [SerializeField]
        public UnitRenderer unitRenderer;
    }

    /// <summary>
    /// isButtonsLocked makes the gacha and gift handlers keep their buttons disabled. The two bonus
    /// flags are set when Ranking or Settings is left and are paid on the next Main entry.
    /// </summary>
    [Serializable]
    protected struct MainSceneProperties
    {
        public bool isButtonsLocked;
        public bool isFacebookBonus;
        public bool isGameCenterBonus;
    }

    /// <summary>
    /// States of the score screen's quest button, chosen from whether a quest is running, finished
    /// or changed and whether a new quest is available.
    /// </summary>
    protected enum QuestButtonState
    {
        Unknown,
        QuestFinished,
        QuestNotFinishedButChangeable,
        QuestNotFinishedButUnchangeable,
        NoQuestAndCoolingDown,
        NoQuestButNewQuestAvailable
    }
    
    /// <summary>
    /// Inspector references for the score screen: the recorder and capture area used for sharing,
    /// and the animator prefab and state names used by the unlock presentation.
    /// </summary>
    [Serializable]
    protected struct ScoreSceneParameters
    {
        [SerializeField]
        public Recorder recorder;
        [SerializeField]
        public Rect shareCapturedArea;
        [SerializeField]
        public Animator transitionAnimatorPrefab;
        [SerializeField]
        public string transitionMaskIn;
        [SerializeField]
        public string transitionMaskOut;
    }

    /// <summary>
    /// Per-visit score flags and the placement-to-coroutine map. Score entry and the advertisement
    /// callbacks reset or set the flags.
    /// </summary>
    protected struct ScoreSceneProperties
    {
        public Dictionary<Placement, IEnumerator> coroutines;
        public bool isFromGacha;
        public bool isQuestChanged;
        public bool isQuestClaimed;
        public bool isVideoAvailable;
        
        /// <summary>
        /// Polled every 0.1 seconds by AdvertisementUpdateCoroutine to decide whether a video
        /// button can be enabled.
        /// </summary>
        public delegate bool AdvertisementAvailableChecker();
    }
    
    /// <summary>
    /// Builds the score screen from values read at build time. It configures a state machine for
    /// the quest button, fills slots 1 to 3, and on enter shows any character upgrades before
    /// opening the menu.
    /// </summary>
    protected void EnterScoreScene(bool entering)
    {
        Automata<QuestButtonState> questMenuAutomata = new Automata<QuestButtonState>(QuestButtonState.Unknown);
        IEnumerator questUpdateCoroutine = null;
        EventManager.EscapeActionHandler escapeActionHandler = null;
        EventManager.VideoFinishedHandler videoFinishedHandler = null;
        ScoreMenuRenderer.MenuButtonHandler questButtonHandler = null;
        
        ScoreMenuRenderer scoreMenuRenderer = Manager<ResourceManager>.Instance.Load<ScoreMenuRenderer>().Create(mainInterfaceContainer, mainGameCamera);         
        WebCamRenderer webCamRenderer = Manager<ResourceManager>.Instance.Load<WebCamRenderer>().Create(mainInterfaceContainer, mainGameCamera);        
        ulong currentScore = Manager<DataManager>.Instance.CurrentScore;
        ulong highestScore = Manager<DataManager>.Instance.HighestScore;
        ulong roundCombos = Manager<DataManager>.Instance.RoundCombo;
        ulong roundLightenings = Manager<DataManager>.Instance.RoundLightenings;
        // Uses >=, so matching the stored best also counts as a new best.
        bool isNewBestScore = currentScore >= highestScore;
        bool retryAvailable = !Manager<BattleManager>.Instance.IsAbandonedGame && !scoreSceneProperties.isFromGacha && battleSceneParameters.battleController.IsRetryAvailable();
        // More than 50 round lightenings offers the Double video in slot 2 instead of Reward. For
        // example, 51 gives Double and 50 gives Reward, as long as retry is not available.
        bool doubleLighteningReward = Manager<DataManager>.Instance.RoundLightenings > 50;
        escapeActionHandler = () => Manager<SceneManager>.Instance.Goto(Scene.Main);
        videoFinishedHandler = (amount) => {
            if (doubleLighteningReward)
            {
                scoreMenuRenderer.ShowLighteningEffect(ScoreMenuRenderer.MenuButton.Double, amount.ToString());
            }
            else
            {
                scoreMenuRenderer.ShowLighteningEffect(ScoreMenuRenderer.MenuButton.Reward, amount.ToString());
            }
        };
        // The quest button always calls this variable. Each state's OnEnter replaces it, so one
        // bound click follows the current state.
        questButtonHandler = Delegate.Empty;
        questUpdateCoroutine = QuestUpdateCoroutine(questMenuAutomata);
        Manager<RecorderManager>.Instance.Setup(scoreSceneParameters.recorder, scoreSceneParameters.shareCapturedArea);
        
        // Only the Transit entries are configured from Unknown, so it acts as the starting point
        // and picks the first matching quest state once the machine starts.
        questMenuAutomata.Configure(QuestButtonState.Unknown)
            .Transit(QuestButtonState.QuestFinished, () => Manager<QuestManager>.Instance.IsQuestStarted && Manager<QuestManager>.Instance.IsQuestFinished)
            .Transit(QuestButtonState.QuestNotFinishedButChangeable, () => Manager<QuestManager>.Instance.IsQuestStarted && !Manager<QuestManager>.Instance.IsQuestFinished && !scoreSceneProperties.isQuestChanged)
            .Transit(QuestButtonState.QuestNotFinishedButUnchangeable, () => Manager<QuestManager>.Instance.IsQuestStarted && !Manager<QuestManager>.Instance.IsQuestFinished && scoreSceneProperties.isQuestChanged)
            .Transit(QuestButtonState.NoQuestAndCoolingDown, () => !Manager<QuestManager>.Instance.IsQuestStarted && !Manager<QuestManager>.Instance.IsNextQuestAvailable)
            .Transit(QuestButtonState.NoQuestButNewQuestAvailable, () => !Manager<QuestManager>.Instance.IsQuestStarted && Manager<QuestManager>.Instance.IsNextQuestAvailable);
        
        // A finished quest is claimed through the button, which shows the lightening effect. It
        // moves to a no-quest state only after the claim sets isQuestClaimed.
        questMenuAutomata.Configure(QuestButtonState.QuestFinished)
            .OnEnter(() => {
                questButtonHandler = () => FinishCurrentQuest(scoreMenuRenderer, false);
                scoreMenuRenderer.UpdateButtonText(ScoreMenuRenderer.MenuButton.Quest, Settings<LocaleSettings>.Instance.ScoreMenuQuestFinish);
                scoreMenuRenderer.UpdateButtonType(ScoreMenuRenderer.MenuButton.Quest, ScoreMenuRenderer.MenuButton.Quest);
            })
            .Transit(QuestButtonState.NoQuestAndCoolingDown, () => !Manager<QuestManager>.Instance.IsQuestStarted && !Manager<QuestManager>.Instance.IsNextQuestAvailable && scoreSceneProperties.isQuestClaimed)
            .Transit(QuestButtonState.NoQuestButNewQuestAvailable, () => !Manager<QuestManager>.Instance.IsQuestStarted && Manager<QuestManager>.Instance.IsNextQuestAvailable && scoreSceneProperties.isQuestClaimed);
        // The Change video's polling coroutine and finished callback exist only while this state
        // is active; OnLeave removes both. Watching the video sets isQuestChanged, which moves the
        // state to QuestNotFinishedButUnchangeable.
        questMenuAutomata.Configure(QuestButtonState.QuestNotFinishedButChangeable)
            .OnEnter(() => {
                questButtonHandler = () => ShowVideoAdvertisement(Placement.Change);
                scoreMenuRenderer.UpdateButtonText(ScoreMenuRenderer.MenuButton.Quest, Settings<LocaleSettings>.Instance.ScoreMenuQuestChange);
                scoreMenuRenderer.UpdateButtonType(ScoreMenuRenderer.MenuButton.Quest, ScoreMenuRenderer.MenuButton.Video);
                SetupVideoAdvertisement(Placement.Change, scoreMenuRenderer, ScoreMenuRenderer.MenuButton.Quest, OnChangeAdvertisement, () => Manager<QuestManager>.Instance.IsQuestStarted && !Manager<QuestManager>.Instance.IsQuestFinished && !scoreSceneProperties.isQuestChanged);
            })
            .OnLeave(() => ResetVideoAdvertisement(Placement.Change, OnChangeAdvertisement))
            .Transit(QuestButtonState.QuestNotFinishedButUnchangeable, () => scoreSceneProperties.isQuestChanged);            
        // No transitions are configured out of this state, so the quest button stays disabled for
        // the rest of the visit once the quest has been changed.
        questMenuAutomata.Configure(QuestButtonState.QuestNotFinishedButUnchangeable)
            .OnEnter(() => {
                questButtonHandler = Delegate.Empty;
                scoreMenuRenderer.UpdateButtonText(ScoreMenuRenderer.MenuButton.Quest, Settings<LocaleSettings>.Instance.ScoreMenuQuestStart);
                scoreMenuRenderer.UpdateButtonType(ScoreMenuRenderer.MenuButton.Quest, ScoreMenuRenderer.MenuButton.Video);
                scoreMenuRenderer.DisableMenuButton(ScoreMenuRenderer.MenuButton.Quest);
            });
        // While cooling down, the button offers a video that starts a quest. OnState rewrites the
        // countdown text on every automaton update.
        questMenuAutomata.Configure(QuestButtonState.NoQuestAndCoolingDown)            
            .OnEnter(() => {
                questButtonHandler = () => ShowVideoAdvertisement(Placement.Quest);
                scoreMenuRenderer.UpdateButtonType(ScoreMenuRenderer.MenuButton.Quest, ScoreMenuRenderer.MenuButton.Video);
                SetupVideoAdvertisement(Placement.Quest, scoreMenuRenderer, ScoreMenuRenderer.MenuButton.Quest, OnQuestAdvertisement, () => !Manager<QuestManager>.Instance.IsQuestStarted && !Manager<QuestManager>.Instance.IsNextQuestAvailable);
            })
            .OnState(() => scoreMenuRenderer.UpdateButtonText(ScoreMenuRenderer.MenuButton.Quest, LocaleSettings.Format(Settings<LocaleSettings>.Instance.ScoreMenuQuestCountdown, new Dictionary<string, string>{ 
                {"$countdown", Manager<QuestManager>.Instance.NextQuestRemaining.ToString(Settings<LocaleSettings>.Instance.LocaleCountdownFormat)}
            })))
            .OnLeave(() => ResetVideoAdvertisement(Placement.Quest, OnQuestAdvertisement))
            .Transit(QuestButtonState.NoQuestButNewQuestAvailable, () => Manager<QuestManager>.Instance.IsNextQuestAvailable);            
        // The icon is hidden here and restored in OnLeave. No transitions are configured out of
        // this state.
        questMenuAutomata.Configure(QuestButtonState.NoQuestButNewQuestAvailable)
            .OnEnter(() => {
                questButtonHandler = Delegate.Empty;
                scoreMenuRenderer.UpdateButtonText(ScoreMenuRenderer.MenuButton.Quest, Settings<LocaleSettings>.Instance.ScoreMenuQuestStart);
                scoreMenuRenderer.UpdateButtonType(ScoreMenuRenderer.MenuButton.Quest, ScoreMenuRenderer.MenuButton.Video);
                scoreMenuRenderer.HideButtonIcon(ScoreMenuRenderer.MenuButton.Quest);
                scoreMenuRenderer.DisableMenuButton(ScoreMenuRenderer.MenuButton.Quest);
            })
            .OnLeave(() => scoreMenuRenderer.ShowButtonIcon(ScoreMenuRenderer.MenuButton.Quest));
        
        // The video-finished handler is registered only while the menu is open and removed on
        // close.
        scoreMenuRenderer.OnOpenRenderer += (_) => {
            if (isNewBestScore)
            {
                Manager<AudioManager>.Instance.Play(AudioSoundClip.NewRecord);
            }
            if (currentScore > 0)
            {
                Manager<AudioManager>.Instance.Play(AudioSoundClip.ScoreCounting);
            }
            Manager<EventManager>.Instance.OnVideoFinished(videoFinishedHandler);
            Manager<AudioManager>.Instance.Play(AudioMusicClip.Home);
        };
        scoreMenuRenderer.OnCloseRenderer += (_) => {
            Manager<EventManager>.Instance.OnVideoFinished(videoFinishedHandler, false);
        };
        scoreMenuRenderer.OnRefreshAvatar((isAvatarShown) => {
            Manager<DataManager>.Instance.Avatar = isAvatarShown;
            Manager<DataManager>.Instance.Save();
        });        
        scoreMenuRenderer.BindConfirmHandler(() => Manager<SceneManager>.Instance.Goto(Scene.Main));
        // Menu buttons are disabled before checking permission. Every path re-enables them: the
        // webcam's camera or close handlers, or either button of the no-permission dialog.
        scoreMenuRenderer.BindCameraHandler(() => {
            Game.CameraPermissionGranter.PermissionGrantedHandler granted = null;
            granted = () => {
                webCamRenderer.OnCameraShot(() => scoreMenuRenderer.ShowAvatar(true));
                webCamRenderer.Open();
            };
            scoreMenuRenderer.DisableMenuButtons();
            if (Game.CheckCameraPermission())
            {
                granted();
            }
            else
            {
                Game.RequestCameraPermission(granted, () => ModalWindowHelper.Open(Manager<ResourceManager>.Instance.Load<ConfirmationWindowRenderer>().Setup(
                    ConfirmationWindowRenderer.Content.NoCameraPermission,
                    () =>
                    {
                        Game.OpenAppSetting();
                        scoreMenuRenderer.EnableMenuButtons();
                    }, () => scoreMenuRenderer.EnableMenuButtons(), mainInterfaceContainer, mainGameCamera)));
            }
        });    
        scoreMenuRenderer.BindResultData(Manager<DataManager>.Instance.CurrentScore, webCamRenderer.BindImageHandler);  
        // The share button is disabled right away and enabled again only inside the capture
        // callback, so a second capture cannot be requested while one is pending.
        scoreMenuRenderer.BindShareHandler(() => {
            Manager<RecorderManager>.Instance.RequestRecorderCapture(() => {
                scoreMenuRenderer.EnableShareButton();
                Manager<RecorderManager>.Instance.Share(    
                    Settings<LocaleSettings>.Instance.GetDialogText("shareScoreSubject"), 
                    LocaleSettings.Format(Settings<LocaleSettings>.Instance.GetDialogText("shareScoreMessageTextOnly"), new Dictionary<string, string>{{"$score", Manager<DataManager>.Instance.CurrentScore.ToString()}}),
                    Manager<RecorderManager>.Instance.AlternativeCapturedFilepath, 
                    Settings<GameSettings>.Instance.GameShareLink);
                Manager<AnalyticsManager>.Instance.SharedScoreInformation(Manager<DataManager>.Instance.CurrentScore, String.Empty);
            });
            scoreMenuRenderer.DisableShareButton();
        });        
        // Quest
        scoreMenuRenderer.ShowMenuButton(1, Settings<LocaleSettings>.Instance.ScoreMenuQuestCountdown, ScoreMenuRenderer.MenuButton.Quest, () => questButtonHandler());
        // Slot 2 gets the first match in this order: Retry, Double or Reward. Each choice uses its
        // own availability checker, and the unbind closure makes the same choice to reset the same
        // placement.
        if (retryAvailable)
        {
            scoreMenuRenderer.ShowMenuButton(2, Settings<LocaleSettings>.Instance.ScoreMenuRetry, ScoreMenuRenderer.MenuButton.Retry,  
                () => ShowVideoAdvertisement(Placement.Retry)
            );        
            SetupVideoAdvertisement(Placement.Retry, scoreMenuRenderer, ScoreMenuRenderer.MenuButton.Retry, OnRetryAdvertisement, () => 
                !Manager<BattleManager>.Instance.IsAbandonedGame && !scoreSceneProperties.isFromGacha && battleSceneParameters.battleController.IsRetryAvailable()    
            );
        }
        else if (doubleLighteningReward)
        {
            scoreMenuRenderer.ShowMenuButton(2, Settings<LocaleSettings>.Instance.ScoreMenuDouble, ScoreMenuRenderer.MenuButton.Double,   
                () => ShowVideoAdvertisement(Placement.Double)
            );        
            SetupVideoAdvertisement(Placement.Double, scoreMenuRenderer, ScoreMenuRenderer.MenuButton.Double, OnRewardAdvertisement, () => 
                scoreSceneProperties.isVideoAvailable    
            );
        }
        else
        {
            scoreMenuRenderer.ShowMenuButton(2, Settings<LocaleSettings>.Instance.ScoreMenuReward, ScoreMenuRenderer.MenuButton.Reward,  
                () => ShowVideoAdvertisement(Placement.Reward)
            );        
            SetupVideoAdvertisement(Placement.Reward, scoreMenuRenderer, ScoreMenuRenderer.MenuButton.Reward, OnRewardAdvertisement, () => 
                scoreSceneProperties.isVideoAvailable    
            );
        }                
        // Gacha
        if (!Manager<DataManager>.Instance.ShowGachaTutorial && !Manager<DataManager>.Instance.ShowGiftTutorial && Manager<DataManager>.Instance.Lightenings >= Settings<GachaSettings>.Instance.CostPerDraw)
        {
            scoreMenuRenderer.ShowMenuButton(3, Settings<LocaleSettings>.Instance.ScoreMenuGacha, ScoreMenuRenderer.MenuButton.Gacha,  
                () => {
                    gachaSceneProperties.isAutoDraw = false;
                    Manager<SceneManager>.Instance.Enter(Scene.Gacha);
                }
            );
        }
        else if(currentScore > 1000 && isNewBestScore)
        {
            scoreMenuRenderer.ShowMenuButton(3, Settings<LocaleSettings>.Instance.ScoreMenuRating, ScoreMenuRenderer.MenuButton.Rating,  
                () => { 
                    Application.OpenURL(Settings<GameSettings>.Instance.AppStoreLink);
                }
            );
        }
        
        webCamRenderer.BindCameraHandler(() => scoreMenuRenderer.EnableMenuButtons());
        webCamRenderer.BindCloseHandler(() => scoreMenuRenderer.EnableMenuButtons());
        // escapeActionHandler is reused. Showing the webcam stores the current escape action in it
        // and points escape at hiding the webcam, and hiding puts the stored action back.
        webCamRenderer.OnShowRenderer += (_) => {
            escapeActionHandler = Manager<EventManager>.Instance.CurrentEscapeAction;
            Manager<EventManager>.Instance.OnEscapeAction(() => {
                scoreMenuRenderer.EnableMenuButtons();
                webCamRenderer.Hide();
            });
        };
        webCamRenderer.OnHideRenderer += (_) => {
            Manager<EventManager>.Instance.OnEscapeAction(escapeActionHandler);
        };
        OnEnterScene += (_) => {
            // Levels of achievement-unlocked characters are recorded before OnGameFinished and
            // compared after it. The recording must come first, or upgrades would not be detected.
            Dictionary<ulong, int> characterLevelTable = new Dictionary<ulong, int>();
            List<UpgradedCharacterEntity> upgradedCharacterEntities = new List<UpgradedCharacterEntity>();
            
            battleSceneProperties.isAbandoningGame = false;
            battleSceneProperties.isQuestShown = false;
            Manager<EventManager>.Instance.OnEscapeAction(escapeActionHandler);            
            Settings<CharacterSettings>.Instance.EachCharacterEntity((model) => {
                if (model.UnlockedByAchievement)
                {
                    characterLevelTable.Add(model.UniqueId, model.Level);
                }
            });
            Manager<EventManager>.Instance.OnGameFinished();
            Settings<CharacterSettings>.Instance.EachCharacterEntity((model) => {
                if (model.UnlockedByAchievement && model.Level > characterLevelTable[model.UniqueId])
                {
                    upgradedCharacterEntities.Add(new UpgradedCharacterEntity() {
                        id = model.UniqueId,
                        previousLevel = characterLevelTable[model.UniqueId],
                        model = model
                    });
                }
            });
            // Reaching Score counts as having played a game, so the main menu's hidden buttons and
            // the quest tutorial are both turned off.
            Manager<DataManager>.Instance.HideButtonsBeforeFirstGame = false;
            Manager<DataManager>.Instance.ShowQuestTutorial = false;
            Manager<DataManager>.Instance.Save();
            // Stored as one IEnumerator so the unbind closure can stop this same instance.
            StartCoroutine(questUpdateCoroutine);
            // The menu opens and the quest automaton starts only after any upgrade presentation
            // finishes. If there are no upgrades, this happens immediately.
            StartCoroutine(UpgradingSceneCoroutine(
                () => {
                    scoreMenuRenderer.Open(
                        currentScore, highestScore, roundCombos, roundLightenings, 
                        Manager<DataManager>.Instance.Avatar, webCamRenderer.IsCameraAvailable);
                    questMenuAutomata.Start();
                }, 
                upgradedCharacterEntities
            ));
        };
        OnUnbindScene += (_) => {
            StopCoroutine(questUpdateCoroutine);
            Manager<EventManager>.Instance.OnEscapeAction(null);
            Manager<RecorderManager>.Instance.Stop();
            // A quest that finished but was not claimed is claimed fast, without the effect, when
            // leaving.
            if (Manager<QuestManager>.Instance.IsQuestFinished)
            {
                FinishCurrentQuest(scoreMenuRenderer, true);
            }
            if (retryAvailable)
            {
                ResetVideoAdvertisement(Placement.Retry, OnRetryAdvertisement);
            }
            else if (doubleLighteningReward)
            {
                ResetVideoAdvertisement(Placement.Double, OnRewardAdvertisement);
            }
            else
            {
                ResetVideoAdvertisement(Placement.Reward, OnRewardAdvertisement);
            }
            // Placements set up by automaton states are reset by their OnLeave handlers. Only the
            // slot 2 placement is reset directly above.
            questMenuAutomata.Stop();
            webCamRenderer.OnCameraShot(null);
            webCamRenderer.Unbind();
            scoreMenuRenderer.Unbind();
        };
        OnLeaveScene += (_) => {
            webCamRenderer.Close();
            scoreMenuRenderer.Close();
        };        
    }    

    /// <summary>
    /// Sets isQuestClaimed, which unlocks the automaton's exit from QuestFinished. It shows the
    /// bolt effect only when not fast, and clears the stored quest id so the next battle starts a
    /// new quest.
    /// </summary>
    protected void FinishCurrentQuest(ScoreMenuRenderer renderer, bool fast)
    {
        scoreSceneProperties.isQuestClaimed = true;
        if (!fast)
        {
            renderer.ShowLighteningEffect(ScoreMenuRenderer.MenuButton.Quest, Manager<QuestManager>.Instance.Quest.Bolts.ToString());
        }
        Manager<DataManager>.Instance.CurrentReceivedQuest = 0;
        Manager<EventManager>.Instance.OnQuestFinished();
        Manager<QuestManager>.Instance.Finish();
        Manager<DataManager>.Instance.Save();
    }    

    /// <summary>
    /// Drops the running quest without reward. It clears the stored id so battle entry picks the
    /// next available quest, and it sets isQuestChanged, which moves the automaton to the
    /// unchangeable state.
    /// </summary>
    protected void OnChangeAdvertisement(Elnedor.Unity.Advertisements.Advertisement advertisement) {
        scoreSceneProperties.isQuestChanged = true;
        Manager<DataManager>.Instance.CurrentReceivedQuest = 0;
        Manager<QuestManager>.Instance.Finish();
        Manager<AnalyticsManager>.Instance.WatchedAdvertisement(advertisement.Placement.ToString(), 0f);
        Manager<DataManager>.Instance.Save();        
    }
    
    /// <summary>
    /// Starts a quest right away, skipping the cooldown, and logs the watched video.
    /// </summary>
    protected void OnQuestAdvertisement(Elnedor.Unity.Advertisements.Advertisement advertisement) {
        Manager<QuestManager>.Instance.Start();
        Manager<AnalyticsManager>.Instance.WatchedAdvertisement(advertisement.Placement.ToString(), 0f);
    }
    
    /// <summary>
    /// Turns off isVideoAvailable, so the Reward or Double checker disables its button on the next
    /// poll. The sound plays one frame later.
    /// </summary>
    protected void OnRewardAdvertisement(Elnedor.Unity.Advertisements.Advertisement advertisement) {
        scoreSceneProperties.isVideoAvailable = false;
        StartCoroutine(Coroutine.Chain(this, new [] {
            Coroutine.Skip(),
            Coroutine.Do(() => Manager<AudioManager>.Instance.Play(AudioSoundClip.LotLighting))
        }));
        Manager<AnalyticsManager>.Instance.WatchedAdvertisement(advertisement.Placement.ToString(), 0f);
    }

    /// <summary>
    /// Availability is checked again when the video finishes. The extra turn is granted one frame
    /// later, and the view is logged only when retry is still possible.
    /// </summary>
    protected void OnRetryAdvertisement(Elnedor.Unity.Advertisements.Advertisement advertisement) {
        if (battleSceneParameters.battleController.IsRetryAvailable()) {
            StartCoroutine(Coroutine.Chain(this, new [] {
                Coroutine.Skip(),
                Coroutine.Do(() => battleSceneParameters.battleController.LastTurnIncrease())
            }));
            Manager<AnalyticsManager>.Instance.WatchedAdvertisement(advertisement.Placement.ToString(), 0f);
        }
    }

    /// <summary>
    /// Gives the button its first enabled state from the ad's load status, subscribes the finished
    /// callback, and starts a polling coroutine. A placement with no ad still gets the coroutine,
    /// which keeps the button disabled.
    /// </summary>
    protected void SetupVideoAdvertisement(Placement placement, ScoreMenuRenderer renderer, ScoreMenuRenderer.MenuButton button, Elnedor.Unity.Advertisements.Advertisement.EventHandler callback, ScoreSceneProperties.AdvertisementAvailableChecker checker) {
        Elnedor.Unity.Advertisements.Advertisement ad = Manager<AdvertisementManager>.Instance[placement];
        if (ad != null)
        {
            if (ad.IsLoaded())
            {
                renderer.EnableMenuButton(button);
            }
            else
            {
                Elnedor.Unity.Advertisements.Advertisement.EventHandler handler = (Elnedor.Unity.Advertisements.Advertisement advertisement) => renderer.EnableMenuButton(button);
                // Unsubscribing the load handler is queued on OnUnbindScene so it cannot outlive
                // the score screen. Subscribing happens afterwards.
                OnUnbindScene += (bool leaving) => ad.OnLoaded -= handler;
                
                ad.OnLoaded += handler;
                
                renderer.DisableMenuButton(button);
            }
            ad.OnFinished += callback;
        }        
        // Dictionary.Add throws for a placement already present, so every Setup must be paired
        // with a ResetVideoAdvertisement before the same placement is set up again.
        scoreSceneProperties.coroutines.Add(placement, AdvertisementUpdateCoroutine(placement, renderer, button, checker));
        StartCoroutine(scoreSceneProperties.coroutines[placement]);
    }

    /// <summary>
    /// Undoes SetupVideoAdvertisement. The dictionary lookup throws when the placement was never
    /// set up, so the caller must make the same choice it made at setup.
    /// </summary>
    protected void ResetVideoAdvertisement(Placement placement, Elnedor.Unity.Advertisements.Advertisement.EventHandler callback) {
        Elnedor.Unity.Advertisements.Advertisement ad = Manager<AdvertisementManager>.Instance[placement];
        if (ad != null)
        {
            ad.OnFinished -= callback;
        }        
        StopCoroutine(scoreSceneProperties.coroutines[placement]);
        scoreSceneProperties.coroutines.Remove(placement);
    }
    
    /// <summary>
    /// Does nothing when the manager has no ad for the placement; otherwise it runs the ad's Show
    /// coroutine.
    /// </summary>
    protected void ShowVideoAdvertisement(Placement placement) {
        Elnedor.Unity.Advertisements.Advertisement ad = Manager<AdvertisementManager>.Instance[placement];
        if (ad != null)
        {
            StartCoroutine(ad.Show());
        }        
    }
    
    /// <summary>
    /// With no entities, it calls handler in the same step. Otherwise it shows each upgraded
    /// character in turn behind the transition animator, restores escape, and then calls handler.
    /// </summary>
    protected IEnumerator UpgradingSceneCoroutine(UpgradingFinishedHandler handler, List<UpgradedCharacterEntity> entities)
    {
        if (entities.Count > 0)
        {
            EventManager.EscapeActionHandler previousEscapeAction = Manager<EventManager>.Instance.CurrentEscapeAction;
            Animator transition = Object.Instantiate(scoreSceneParameters.transitionAnimatorPrefab);
            CharacterUnlockRenderer renderer = Manager<ResourceManager>.Instance.Load<CharacterUnlockRenderer>().Create(mainInterfaceContainer, mainGameCamera);

            // Normalized time 1 starts the mask-out state at its end, so the first character
            // appears without an animation.
            transition.Play(scoreSceneParameters.transitionMaskOut, 0, 1);
            renderer.Open();
            Manager<EventManager>.Instance.OnEscapeAction(() => renderer.Skip());

            yield return null;
            foreach (UpgradedCharacterEntity entity in entities)
            {
                renderer.ClearCharacterModel();
                renderer.RenderCharacterModel(entity.model);
                renderer.Show(entity.model, entity.previousLevel);
                // Struct Equals compares field values, and each entity has a distinct id. So the
                // first and last checks work: with three entities, the middle one gets both a
                // mask-out before and a mask-in after.
                if (!entity.Equals(entities[0]))
                {
                    transition.Play(scoreSceneParameters.transitionMaskOut);
                    yield return Coroutine.WaitForAnimator(transition);
                }
                // Each character stays on screen until the renderer reports that its performance
                // was skipped. The escape action set above triggers that skip.
                yield return Coroutine.Until(() => renderer.IsPerformanceSkipped, true);
                Manager<GameCenterManager>.Instance.CheckCharacter(entity.model.Id);
                if (!entity.Equals(entities[entities.Count - 1]))
                {
                    transition.Play(scoreSceneParameters.transitionMaskIn);
                    yield return Coroutine.WaitForAnimator(transition);
                }
                yield return null;
            }

            // The shared transition mask covers the screen while the unlock renderer and animator
            // are removed. It is closed again once escape has been restored.
            yield return Coroutine.WaitForAnimator(Manager<ResourceManager>.Instance.Load<TransitionMaskRenderer>().Open());

            renderer.Close();
            Object.Destroy(transition.gameObject);
            Manager<EventManager>.Instance.OnEscapeAction(previousEscapeAction);
            Manager<ResourceManager>.Instance.Load<TransitionMaskRenderer>().Close();
        }
        handler();
    }

    /// <summary>
    /// Runs until ResetVideoAdvertisement stops it through the instance stored in the coroutines
    /// map.
    /// </summary>
    protected IEnumerator AdvertisementUpdateCoroutine(Placement placement, ScoreMenuRenderer renderer, ScoreMenuRenderer.MenuButton button, ScoreSceneProperties.AdvertisementAvailableChecker checker)
    {
        while (true)
        {
            // Polls every 0.1 seconds and enables the button only while the checker holds and the
            // ad exists and is loaded, as the setup path checks.
            Elnedor.Unity.Advertisements.Advertisement ad = Manager<AdvertisementManager>.Instance[placement];
            if (checker() && ad != null && ad.IsLoaded())
            {
                renderer.EnableMenuButton(button);
            }
            else
            {
                renderer.DisableMenuButton(button);
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Drives the quest automaton every 0.1 seconds. Score entry starts it and the unbind closure
    /// stops it.
    /// </summary>
    protected IEnumerator QuestUpdateCoroutine(Automata<QuestButtonState> automata)
    {
        while (true)
        {
            automata.Update();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Builds the settings screen. The music and sound switches show enabled while the stored mute
    /// flags hold the inverse, and each change is written to both AudioManager and DataManager.
    /// </summary>
    protected void EnterSettingScene(bool entering)
    {
        SettingSceneRenderer settingSceneRenderer = Manager<ResourceManager>.Instance.Load<SettingSceneRenderer>().Create(mainInterfaceContainer, mainGameCamera);
        settingSceneRenderer.BindOptionHandler(SettingSceneRenderer.Options.Music, (bool enabled) => {
            Manager<AudioManager>.Instance.MusicMute = !enabled;
            Manager<DataManager>.Instance.MusicMute = !enabled;
            Manager<DataManager>.Instance.Save();
        }, !Manager<DataManager>.Instance.MusicMute);
        settingSceneRenderer.BindOptionHandler(SettingSceneRenderer.Options.Sound, (bool enabled) => {
            Manager<AudioManager>.Instance.SoundMute = !enabled;
            Manager<DataManager>.Instance.SoundMute = !enabled;
            Manager<DataManager>.Instance.Save();
        }, !Manager<DataManager>.Instance.SoundMute);
        settingSceneRenderer.BindOptionHandler(SettingSceneRenderer.Options.Notification, (bool enabled) => {
            Manager<DataManager>.Instance.Reminder = enabled;
            Manager<DataManager>.Instance.Save();
        }, Manager<DataManager>.Instance.Reminder);
        settingSceneRenderer.BindOptionHandler(SettingSceneRenderer.Options.Restore, () => Manager<StoreManager>.Instance.Restore());
        settingSceneRenderer.BindOptionHandler(SettingSceneRenderer.Options.Achievement, () => {
            // After the achievements UI returns, the GooglePlayGames switch is refreshed to match
            // the current authentication state.
            Manager<GameCenterManager>.Instance.Show(() => {
                settingSceneRenderer.UpdateSwitchableOption(SettingSceneRenderer.Options.GooglePlayGames, (handler) => handler(Manager<GameCenterManager>.Instance.IsAuthenticated()));
            });
        });
        settingSceneRenderer.BindOptionHandler(SettingSceneRenderer.Options.Language, () => ModalWindowHelper.Open(Manager<ResourceManager>.Instance.Load<LanguageWindowRenderer>().Setup(
            Settings<LocaleSettings>.Instance.Locale, (Locale locale) => {
                // Only the data value changes here. The locale is applied from it when Settings is
                // left.
                Manager<DataManager>.Instance.Language = locale;
                Manager<SceneManager>.Instance.Leave();
            }, mainInterfaceContainer, mainGameCamera
        )));
        // Turning Facebook on asks for the user_friends permission when not logged in, then
        // reports the login state through OnFacebookLogin. Turning it off logs out and reports
        // false.
        settingSceneRenderer.BindOptionHandler(SettingSceneRenderer.Options.Facebook, (handler) => {
            if (!Manager<AnalyticsManager>.Instance.IsFacebookLogin())
            {
                List<string> permissions = new List<string>();
                permissions.Add("user_friends");
                Facebook.Unity.FB.LogInWithReadPermissions(permissions, (Facebook.Unity.ILoginResult result) => OnFacebookLogin(result, handler));
            }
            else
            {
                OnFacebookLogin(null, handler);
            }
        }, (handler) => {
            Facebook.Unity.FB.LogOut();
            handler(false);
        }, Manager<AnalyticsManager>.Instance.IsFacebookLogin());
        settingSceneRenderer.BindOptionHandler(SettingSceneRenderer.Options.GooglePlayGames, (handler) => Manager<GameCenterManager>.Instance.Authenticate(false, (bool success) => handler(success)), (handler) => {
            Manager<GameCenterManager>.Instance.Signout();
            handler(false);
        }, Manager<GameCenterManager>.Instance.IsAuthenticated());
        settingSceneRenderer.BindCloseHandler(() => Manager<SceneManager>.Instance.Leave());

        OnEnterScene += (bool _) => {
            Manager<EventManager>.Instance.OnEscapeAction(() => Manager<SceneManager>.Instance.Leave());
            settingSceneRenderer.Show(SettingSceneRenderer.Options.GooglePlayGames);
            settingSceneRenderer.Hide(SettingSceneRenderer.Options.Restore);
            // The Restore option is hidden and GooglePlayGames is shown each time. The tutorial
            // flags decide what the open call highlights.
            settingSceneRenderer.Open(Manager<DataManager>.Instance.ShowFacebookTutorial, Manager<DataManager>.Instance.ShowGameCenterTutorial, false);
        };
        OnLeaveScene += (bool _) => {
            Settings<LocaleSettings>.Instance.Locale = Manager<DataManager>.Instance.Language;
            settingSceneRenderer.Close();
        };
        OnUnbindScene += (bool _) => {
            Manager<EventManager>.Instance.OnEscapeAction(null);
            settingSceneRenderer.Unbind();
        };
    }

    /// <summary>
    /// Ignores result and reads the login state instead. Without network, it also shows a message
    /// whose action logs out, and it reports false in that case.
    /// </summary>
    protected void OnFacebookLogin(Facebook.Unity.ILoginResult result, SettingSceneRenderer.SwitchableChangeHandler handler)
    {
        if (Manager<AnalyticsManager>.Instance.IsFacebookLogin())
        {
            handler(true);
        }
        else
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ModalWindowHelper.Open(Manager<ResourceManager>.Instance.Load<MessageWindowRenderer>().Setup(MessageWindowRenderer.Content.Facebook, () => Facebook.Unity.FB.LogOut(), mainInterfaceContainer, mainGameCamera));
            }
            handler(false);
        }
    }

    /// <summary>
    /// Builds the character picker for one color. It covers buying, confirming a team member, help,
    /// sharing and the skill window.
    /// </summary>
    protected void EnterTeamScene(bool entering, UnitColor color)
    {
        TeamViewRenderer teamViewRenderer = Manager<ResourceManager>.Instance.Load<TeamViewRenderer>().Create(mainInterfaceContainer, mainGameCamera);
        
        teamViewRenderer.SetViewColor(color);
        teamViewRenderer.BindBuyChecker(() => !teamSceneProperties.isCharacterPurchasing);
        teamViewRenderer.BindBuyHandler((model) => {
            // Set before the confirmation opens, so the buy checker blocks repeated taps. It is
            // cleared on cancel, or by the purchase-finished handler from Awake after Buy.
            teamSceneProperties.isCharacterPurchasing = true;
            ModalWindowHelper.Open(Manager<ResourceManager>.Instance.Load<ConfirmationWindowRenderer>().Setup(
                ConfirmationWindowRenderer.Content.Purchase,
                () => {
                    StartCoroutine(Coroutine.Chain(this, new [] {
                        Coroutine.Skip(),
                        Coroutine.Do(() => Manager<StoreManager>.Instance.Buy(model.ProductId))
                    }));
                },
                () => teamSceneProperties.isCharacterPurchasing = false, 
                mainInterfaceContainer, mainGameCamera
            ));
        });
        teamViewRenderer.BindCloseHandler((model) => Manager<SceneManager>.Instance.Leave());
        teamViewRenderer.BindConfirmHandler((model) => {
            // Picking a character that is not already on the current team asks for LostTeam
            // confirmation first. With team 0, it binds straight away.
            if (Manager<UnitManager>.Instance.Team != 0 && !Manager<UnitManager>.Instance.GetTeamMembers().ContainsValue(model))
            {
                ModalWindowHelper.Open(Manager<ResourceManager>.Instance.Load<ConfirmationWindowRenderer>().Setup(
                    ConfirmationWindowRenderer.Content.LostTeam, () => BindCharacter(teamViewRenderer, color, model), 
                    mainInterfaceContainer, mainGameCamera
                ));
            }
            else
            {
                BindCharacter(teamViewRenderer, color, model);
            }
        });
        teamViewRenderer.BindHelpHandler((model) => ShowCharacterTutorial(teamViewRenderer));
        teamViewRenderer.BindShareHandler((model) => {
            Manager<RecorderManager>.Instance.RequestRecorderCapture(() => {
                teamViewRenderer.EnableShareButton();
                Manager<RecorderManager>.Instance.Share(
                    Settings<LocaleSettings>.Instance.GetDialogText("shareCharacterSubject"), 
                    LocaleSettings.Format(Settings<LocaleSettings>.Instance.GetDialogText("shareCharacterMessageTextOnly"), new Dictionary<string, string>{{"$name", model.Name}}),
                    Manager<RecorderManager>.Instance.AlternativeCapturedFilepath, 
                    Settings<GameSettings>.Instance.GameShareLink
                );
                Manager<AnalyticsManager>.Instance.SharedCharacterInformation(model.UniqueId, model.Name, String.Empty);
            });
            teamViewRenderer.DisableShareButton();
        });
        teamViewRenderer.BindSkillHandler((model) => {
            CharacterModel[] characterModelArray = Manager<UnitManager>.Instance.GetByTeam(model.Team);
            ModalWindowHelper.Open(ModalWindowHelper.Setup(
                Manager<ResourceManager>.Instance.Load<SkillWindowRenderer>().Setup(
                    new SkillModel(model.Team),
                    Array.TrueForAll(characterModelArray, (c) => c.Useable),
                    characterModelArray, () => { Manager<SceneManager>.Instance.Leave(); },
                    mainInterfaceContainer, mainGameCamera
                ), (_) => {
                    teamViewRenderer.DisableAllButtons();
                    teamViewRenderer.DisableShareButton();
                }, (_) => {
                    teamViewRenderer.EnableShareButton();
                    teamViewRenderer.EnableAllButtons();
                    
                }));
        });
        
        // Sharing starts disabled, and the tutorial and skill-window handlers enable it again when
        // they close.
        teamViewRenderer.DisableShareButton();
        RenderSelectableCharacters(teamViewRenderer, color);
        OnEnterScene += (_) => {
            Manager<RecorderManager>.Instance.Setup(teamSceneParameters.recorder, teamSceneParameters.shareCapturedArea);
            Manager<EventManager>.Instance.OnEscapeAction(() => Manager<SceneManager>.Instance.Leave());
            // Viewing this color clears its new-dot marker.
            Manager<UnitManager>.Instance.SetNewDot(color, 0);
            if (Manager<DataManager>.Instance.ShowCharacterTutorial)
            {
                ShowCharacterTutorial(teamViewRenderer);
            }
            teamViewRenderer.Open();
        };
        OnUnbindScene += (_) => {
            Manager<EventManager>.Instance.OnEscapeAction(null);   
            Manager<RecorderManager>.Instance.Stop();
            teamViewRenderer.Unbind();
        };
        OnLeaveScene += (_) => teamViewRenderer.Close();
    }

    /// <summary>
    /// Shows the character recorded by the last draw, together with the before-draw level, progress
    /// and requirement that Draw stored through PrepareGachaState.
    /// </summary>
    protected void EnterTeamSceneWithResult(bool entering, uint drew)
    {
        CharacterModel model = Manager<UnitManager>.Instance.Get(drew);
        UnitManager.TeamEditingState state = Manager<UnitManager>.Instance.CurrentEditingState;
        GachaViewRenderer gachaViewRenderer = Manager<ResourceManager>.Instance.Load<GachaViewRenderer>().Create(mainInterfaceContainer, mainGameCamera);
        
        gachaViewRenderer.OnNewCharacter += () => Manager<AudioManager>.Instance.Play(AudioSoundClip.NewCharacter);
        gachaViewRenderer.SetViewColor(model.Color);
        gachaViewRenderer.BindCloseHandler(() => Manager<SceneManager>.Instance.Leave());
        gachaViewRenderer.BindConfirmHandler(() => {
            // Drawing again sets isAutoDraw, so the gacha screen draws as soon as it opens. It
            // opens the shop instead if the player cannot afford a draw.
            if (Settings<GachaSettings>.Instance.IsGachaDrawable(Manager<DataManager>.Instance.Lightenings))
            {
                gachaSceneProperties.isAutoDraw = true;
                Manager<SceneManager>.Instance.Goto(Scene.Gacha);
            }
            else
            {
                OpenShopWindow();
            }
        });
        gachaViewRenderer.BindUseHandler(() => {
            if (Manager<UnitManager>.Instance.Team != 0 && !Manager<UnitManager>.Instance.GetTeamMembers().ContainsValue(model))
            {
                ModalWindowHelper.Open(Manager<ResourceManager>.Instance.Load<ConfirmationWindowRenderer>().Setup(
                    ConfirmationWindowRenderer.Content.LostTeam, () => BindCharacter(gachaViewRenderer, model.Color, model), 
                    mainInterfaceContainer, mainGameCamera
                ));
            }
            else
            {
                BindCharacter(gachaViewRenderer, model.Color, model);
            }
            
        });
        OnEnterScene += (_) => {
            Manager<EventManager>.Instance.OnEscapeAction(() => Manager<SceneManager>.Instance.Leave());        
            gachaViewRenderer.RenderCharacterModel(model);
            gachaViewRenderer.Open(model, state.level, state.progress, state.requirement);
        };
        OnUnbindScene += (_) => {
            Manager<EventManager>.Instance.OnEscapeAction(null);  
            gachaViewRenderer.Unbind();
        };
        OnLeaveScene += (_) => gachaViewRenderer.Close();
    }

    /// <summary>
    /// Works like the battle tutorial, but escape is swapped when the window reports it is open,
    /// and the team view's buttons are disabled for as long as it is open.
    /// </summary>
    protected void ShowCharacterTutorial(TeamViewRenderer teamViewRenderer)
    {
        EventManager.EscapeActionHandler handler = Manager<EventManager>.Instance.CurrentEscapeAction;
        TutorialWindowRenderer renderer = Manager<ResourceManager>.Instance.Load<TutorialWindowRenderer>().Create(mainInterfaceContainer, mainGameCamera);
        renderer.OnOpenRenderer += (_) => {
            teamViewRenderer.DisableAllButtons();
            teamViewRenderer.DisableShareButton();
            Manager<EventManager>.Instance.OnEscapeAction(() => renderer.Close());
        };
        renderer.OnCloseRenderer += (_) => {
            teamViewRenderer.EnableAllButtons();
            teamViewRenderer.EnableShareButton();
            Manager<EventManager>.Instance.OnEscapeAction(handler);
            Manager<DataManager>.Instance.ShowCharacterTutorial = false;
            Manager<DataManager>.Instance.Save();
        };
        renderer.Open(TutorialWindowRenderer.Position.Character);
    }

    /// <summary>
    /// Renders every unit of the color and focuses one. The new-dot character wins when its index
    /// is above 0; otherwise the current team member is focused. Example: units X, Y, Z with new
    /// dot on Y and member Z focuses index 1; with no new dot, it focuses 2.
    /// </summary>
    protected void RenderSelectableCharacters(TeamViewRenderer teamViewRenderer, UnitColor color)
    {
        int focusComparisonIndex = 0;
        int focusIndex = 0;
        
        Dictionary<UnitColor, CharacterModel> snaps = Manager<UnitManager>.Instance.GetTeamMembers();
        List<CharacterModel> units = Manager<UnitManager>.Instance.GetUnits(color);

        for (int index = 0; index < units.Count; index++)
        {
            CharacterModel model = units[index];
            teamViewRenderer.RenderCharacterModel(model);
            if (Manager<UnitManager>.Instance.GetNewDot(color) == model.Id)
            {
                focusIndex = index;
            }
            // The dictionary indexer throws when the team has no member for this color.
            if (snaps[color].Id == model.Id)
            {
                focusComparisonIndex = index;                
            }
        }
        teamViewRenderer.FocusOnCharacter(focusIndex > 0 ? focusIndex : focusComparisonIndex);
    }

    /// <summary>
    /// Unbinds first so a second tap cannot save twice. On a successful save, it leaves only after
    /// the selection animation ends.
    /// </summary>
    protected void BindCharacter(TeamViewRenderer renderer, UnitColor color, CharacterModel model)
    {        
        renderer.Unbind();
        if (Manager<UnitManager>.Instance.SaveTeamMember(color, model))
        {            
            renderer.PlaySelectedCharacter(() => {
                Manager<SceneManager>.Instance.Leave();
            });
            Manager<AudioManager>.Instance.Play(AudioSoundClip.Choosed);
        }
    }

    /// <summary>
    /// On success it clears the new-dot marker for the model's color and leaves immediately, with
    /// no selection animation.
    /// </summary>
    protected void BindCharacter(GachaViewRenderer renderer, UnitColor color, CharacterModel model)
    {
        renderer.Unbind();
        if (Manager<UnitManager>.Instance.SaveTeamMember(color, model))
        {
            Manager<UnitManager>.Instance.SetNewDot(model.Color, 0);
            Manager<SceneManager>.Instance.Leave();
        }
    }

    /// <summary>
    /// Recorder and capture area used for sharing from the team view, set up again each time the
    /// view is entered.
    /// </summary>
    [Serializable]
    protected struct TeamSceneParameters
    {
        [SerializeField]
        public Recorder recorder;
        [SerializeField]
        public Rect shareCapturedArea;
    }

    /// <summary>
    /// True from the buy tap until the purchase finishes or the confirmation is cancelled.
    /// </summary>
    protected struct TeamSceneProperties
    {
        public bool isCharacterPurchasing;
    }

    /// <summary>
    /// Read when the gacha screen opens to decide whether to draw at once.
    /// </summary>
    protected struct GachaSceneProperties
    {
        public bool isAutoDraw;
    }

    /// <summary>
    /// Returns the Animator time of the first unit the main unit renderer holds, or 0 when it holds
    /// none. Menus pass it to Synchronize so their animations line up with the team models.
    /// </summary>
    public double GetReferenceTime()
    {
        foreach (GameObject unit in mainSceneParameters.unitRenderer.Units)
        {
            return unit.GetComponent<Animator>().GetTime();
        }

        return 0;
    }
}
