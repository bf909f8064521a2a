/*
 * Provides an in-game debug drawer. Setup creates a clone of the prefab, stores it in the static
 * Instance, then opens and shows it, and Initialize wires the buttons. Those buttons change game
 * state directly: they set a character's collected count to reach a chosen level, add free bolts,
 * write PuzzleController's non-public startComboNumber through reflection, start a quest by id,
 * reset achievements or list their stored values in a description panel. Update runs every frame
 * to keep dropdown canvases on the configured sorting layer and to slide the panel toward
 * targetPanelPosition, which the drawer button toggles between the closed and opened positions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Debugger")]
public class GameDebuggerRenderer : GameInterfaceRenderer<GameDebuggerRenderer>
{
    /// <summary>
    /// Set by Setup to the created clone; the close button hides this shared instance rather than
    /// the component that registered the listener.
    /// </summary>
    protected static GameDebuggerRenderer Instance;

    [SerializeField]
    protected Button characterConfirmButton;

    [SerializeField]
    protected Dropdown characterLevelDropdown;

    [SerializeField]
    protected Dropdown characterSelectorDropdown;

    [SerializeField]
    protected Button comboConfirmButton;

    [SerializeField]
    protected InputField comboNumberInput;

    [SerializeField]
    protected Button drawerButton;

    [SerializeField]
    protected float drawerButtonWidth;

    [SerializeField]
    protected string dropdownSortingLayer;

    [SerializeField]
    protected Button closeButton;

    [SerializeField]
    protected Button descriptionCloseButton;

    [SerializeField]
    protected RectTransform descriptionPanelTransform;

    [SerializeField]
    protected Text descriptionText;

    [SerializeField]
    protected RectTransform panelTransform;

    [SerializeField]
    protected Button resetAchievementButton;

    [SerializeField]
    protected Button showAchievementButton;

    [SerializeField]
    protected Button questConfirmButton;

    [SerializeField]
    protected InputField questNumberInput;

    [SerializeField]
    protected GainBoltsButton[] gainBoltsButtons;

    /// <summary>
    /// SmoothDamp's current speed, carried between frames by Update and reset to zero on each
    /// drawer toggle.
    /// </summary>
    protected float velocity;
    /// <summary>
    /// X position the panel slides toward; 0 when closed.
    /// </summary>
    protected float targetPanelPosition;
    /// <summary>
    /// Maps each character dropdown option index to the character id, filled in by Initialize.
    /// </summary>
    protected Dictionary<int, uint> charactersByIndex;

    #region Public Methods

    /// <summary>
    /// Create hides the clone and runs Initialize on it; Open and Show then make it visible.
    /// </summary>
    public void Setup(GameObject parent = null, Camera camera = null)
    {
        Instance = Create(parent, camera);
        Instance.Open(Instance);
        Instance.Show();
    }

    #endregion

    #region Monobehaviour Callbacks

    public void Update()
    {
        // A Canvas can appear under a dropdown while its list is open, so the search runs every
        // frame and moves each one found onto dropdownSortingLayer.
        var canvases = new List<Canvas>();
        canvases.AddRange(characterLevelDropdown.GetComponentsInChildren<Canvas>());
        canvases.AddRange(characterSelectorDropdown.GetComponentsInChildren<Canvas>());
        foreach (var canvas in canvases)
        {
            canvas.sortingLayerName = dropdownSortingLayer;
        }

        // Once the x is within Mathf.Approximately of the target it is set exactly to the target;
        // otherwise SmoothDamp moves it with a smooth time of 0.1 seconds.
        if (Mathf.Approximately(panelTransform.anchoredPosition.x, targetPanelPosition))
        {
            panelTransform.anchoredPosition = new Vector2(targetPanelPosition, panelTransform.anchoredPosition.y);
        }
        else
        {
            panelTransform.anchoredPosition = new Vector2(
                Mathf.SmoothDamp(panelTransform.anchoredPosition.x, targetPanelPosition, ref velocity, 0.1f, Mathf.Infinity, Time.deltaTime),
                panelTransform.anchoredPosition.y
            );
        }
    }

    #endregion

    #region Base methods

    protected override GameDebuggerRenderer Initialize()
    {
        // A local captured by the drawer listener, so its value persists between clicks for as
        // long as that listener exists.
        var isPanelOpened = false;
        var puzzleController = FindObjectOfType<PuzzleController>();
        var closedXPosition = 0.0f;
        // Example: a CanvasScaler reference width of 1080 and a drawerButtonWidth of 80 give an
        // opened x of -1000.
        var openedXPosition = -(GetComponent<CanvasScaler>().referenceResolution.x - drawerButtonWidth);

        targetPanelPosition = closedXPosition;

        charactersByIndex = new Dictionary<int, uint>();
        Settings<CharacterSettings>.Instance.EachCharacterEntity((CharacterModel model) =>
        {
            var data = new Dropdown.OptionData(model.Name);
            // The key is the option count before the add, which is the index the new option gets,
            // so the map lines up with the dropdown's value.
            charactersByIndex.Add(characterSelectorDropdown.options.Count, model.Id);
            characterSelectorDropdown.options.Add(data);
        });
        characterSelectorDropdown.RefreshShownValue();

        characterConfirmButton.onClick.AddListener(() =>
        {
            // The level dropdown's selected index is taken as the level; the loop counts up from 0
            // to the first collected count at that level, e.g. if GetCharacterLevel first returns
            // 3 at 12, selecting index 3 sets Collected to 12.
            ulong collected = 0;
            var characterId = charactersByIndex[characterSelectorDropdown.value];
            var targetLevel = characterLevelDropdown.value;
            var character = Manager<UnitManager>.Instance.Get(characterId);
            while (targetLevel != character.GetCharacterLevel(collected)) ++collected;
            character.Collected = collected;
        });

        foreach(var gainBoltsButton in gainBoltsButtons)
        {
            // Copied into a local so each listener adds the amount of its own button.
            var bolts = gainBoltsButton.bolts;
            gainBoltsButton.button.onClick.AddListener(() =>
            {
                Manager<DataManager>.Instance.FreeLightenings += bolts;
            });
        }

        comboConfirmButton.onClick.AddListener(() =>
        {
            // startComboNumber is a non-public instance field reached by reflection;
            // Convert.ToInt32 throws on text that is not an integer, and ResetCombo is called only
            // after the write.
            typeof(PuzzleController).GetField("startComboNumber", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(puzzleController, Convert.ToInt32(comboNumberInput.text));
            puzzleController.ResetCombo();
        });
        // The input starts with the field's current value.
        comboNumberInput.text = typeof(PuzzleController).GetField("startComboNumber", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(puzzleController).ToString();

        drawerButton.onClick.AddListener(() =>
        {
            // Reset so the speed of the previous slide does not carry into the new one.
            velocity = 0.0f;
            if (isPanelOpened)
            {
                targetPanelPosition = closedXPosition;
                isPanelOpened = false;
            }
            else
            {
                targetPanelPosition = openedXPosition;
                isPanelOpened = true;
            }

            // The quest box is refreshed on every toggle with the running quest's id, or with a
            // message when no quest is started.
            if (Manager<QuestManager>.Instance.IsQuestStarted)
            {
                questNumberInput.text = Manager<QuestManager>.Instance.Quest.Id.ToString();
            }
            else
            {
                questNumberInput.text = "No quest now!";
            }
        });

        descriptionCloseButton.onClick.AddListener(() => {
            this.descriptionPanelTransform.gameObject.SetActive(false);
        });

        resetAchievementButton.onClick.AddListener(() => {
            Manager<GameCenterManager>.Instance.ResetAllAchievements();
        });

        showAchievementButton.onClick.AddListener(() => {
            // One line per record: the achievement method name and the value stored in DataManager
            // under that record's key.
            var report = new StringBuilder();
            report.Append("=== Current Achievement Status ===\n");
            foreach(var record in Settings<GameCenterSettings>.Instance.GetRecordData())
            {
                var key = record.achievementKey;
                report.Append(string.Format("{0}: {1}\n", record.achievementMethod.ToString(), Manager<DataManager>.Instance.GameServiceAchievements[key]));
            }
            ShowDescriptionPanel(report.ToString());
        });

        questConfirmButton.onClick.AddListener(() =>
        {
            // Parses the box as an unsigned id; Convert.ToUInt32 throws on any text that is not an
            // unsigned integer.
            Manager<QuestManager>.Instance.Start(Convert.ToUInt32(questNumberInput.text));
        });

        closeButton.onClick.AddListener(() => {
            Instance.Hide();
        });

        // Set default state.
        descriptionPanelTransform.gameObject.SetActive(false);

        return this;
    }

    /// <summary>
    /// Replaces the text and shows the panel; the description close button hides it again.
    /// </summary>
    public void ShowDescriptionPanel(string description)
    {
        descriptionText.text = description;
        this.descriptionPanelTransform.gameObject.SetActive(true);
    }

    #endregion

    #region Types

    /// <summary>
    /// Serializable so the array of bolt amount and button pairs can be filled in the inspector.
    /// </summary>
    [Serializable]
    protected struct GainBoltsButton
    {
        public uint bolts;
        public Button button;
    }

    #endregion
}
