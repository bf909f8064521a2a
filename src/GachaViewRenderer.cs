/*
 * Shows the result screen for one character drawn from the gacha. Open sets the button labels,
 * shows the panel and, in a coroutine, plays an upgrade or a new-character animation on the
 * CharacterGridRenderer children of this object. At the same time CharacterStatsView animates from
 * the previous level and progress to the model's current ones. Callers attach button behaviour
 * through the Bind methods. Unbind detaches all of it and disables the buttons until the next Open
 * enables them again. RenderCharacterModel creates a grid in characterGridContainer; Close unlocks
 * the scroll view, destroys the child grids and then destroys the whole view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(CharacterStatsView))]
[Resource("Prefabs", "UI", "UI_Character")]
[RequireComponent(typeof(CharacterSceneView))]
public class GachaViewRenderer : GameInterfaceRenderer<GachaViewRenderer>
{
    [SerializeField]
    protected Color characterColor;

    [SerializeField]
    protected GameObject characterGridContainer;

    [SerializeField]
    protected Vector3 characterScale;

    [SerializeField]
    protected Button closeButton;

    [SerializeField]
    protected Button closeMask;

    [SerializeField]
    protected Button confirmButton;

    [SerializeField]
    protected Text confirmText;

    [SerializeField]
    protected FixableSnapScrollview fixableSnapScrollview;

    [SerializeField]
    protected GameObject[] hiddenGameObjects;

    [SerializeField]
    protected Button useButton;

    [SerializeField]
    protected Text useText;

    [SerializeField]
    protected CharacterSceneView characterSceneView;

    [SerializeField]
    protected CharacterStatsView characterStatsView;

    #region Events

    public delegate void NewCharacterHandler();
    /// <summary>
    /// Raised inside the animation coroutine only when previousLevel is 0 or less; Initialize binds
    /// it to Delegate.Empty, so the call has a target when nobody has subscribed.
    /// </summary>
    public event NewCharacterHandler OnNewCharacter;

    #endregion

    #region Public APIs

    /// <summary>
    /// previousLevel, previousProgress and previousRequirement describe the character before this
    /// draw; a previousLevel of 0 or below marks a first-time character and selects the
    /// new-character animation, and any positive value selects the upgrade animation.
    /// </summary>
    public void Open(CharacterModel model, int previousLevel, float previousProgress, float previousRequirement)
    {
        confirmText.text = Settings<LocaleSettings>.Instance.ElementGachaAgain;
        useText.text = Settings<LocaleSettings>.Instance.ElementCharacterUse;

        closeButton.gameObject.SetActive(true);
        closeMask.gameObject.SetActive(true);
        confirmButton.gameObject.SetActive(true);
        useButton.gameObject.SetActive(true);

        // The scroll view stays locked while the result is shown; Close releases it with
        // Lock(false).
        fixableSnapScrollview.Lock(true);
        fixableSnapScrollview.Resize(); // fixable scroll view size dirty hack

        // Shows the view and raises OnOpenRenderer before the animation coroutine is started.
        Open(this);

        // The stats labels are built with LocaleSettings.Format from token maps, e.g. level 4 with
        // progress 2 of 5 passes {"$level","4"} for the level label and
        // {"$progress","2"},{"$requirement","5"} for the progress label; the previous values use
        // the same two formats.
        StartCoroutine(Coroutine.Do(() => {
            // The true argument includes inactive grids, so grids hidden at this moment still get
            // their animation.
            var grids = GetComponentsInChildren<CharacterGridRenderer>(true);

            // Hide specific GameObject for animation
            foreach (var hidden in hiddenGameObjects)
            {
                hidden.SetActive(false);
            }

            // Play character grid animation.
            if (previousLevel > 0)
            {
                foreach (var character in grids)
                {
                    character.PlayUpgradeAnimation();
                }
            }
            else
            {
                // Fires before any grid animation starts, so subscribers learn of a first-time
                // character first.
                OnNewCharacter();
                foreach (var character in grids)
                {
                    character.PlayNewAnimation();
                }
            }
            // Show character stats view animation.
            characterStatsView.Show(
                model.Name, model.Level, model.LevelUpgradeProgress, model.LevelUpgradeRequirement,
                previousLevel, previousProgress, previousRequirement,
                LocaleSettings.Format(Settings<LocaleSettings>.Instance.LocaleLevelFormat, new Dictionary<string, string> { { "$level", model.Level.ToString() } }),
                LocaleSettings.Format(Settings<LocaleSettings>.Instance.LocaleProgressFormat, new Dictionary<string, string> { { "$progress", model.LevelUpgradeProgress.ToString() }, { "$requirement", model.LevelUpgradeRequirement.ToString() } }),
                LocaleSettings.Format(Settings<LocaleSettings>.Instance.LocaleLevelFormat, new Dictionary<string, string> { { "$level", previousLevel.ToString() } }),
                LocaleSettings.Format(Settings<LocaleSettings>.Instance.LocaleProgressFormat, new Dictionary<string, string> { { "$progress", previousProgress.ToString() }, { "$requirement", previousRequirement.ToString() } })
            );
        }));

        // Re-enabled here because Unbind disables them; the listeners still have to be re-attached
        // through the Bind methods, since Unbind also removed them.
        closeButton.interactable = true;
        closeMask.interactable = true;
        confirmButton.interactable = true;
        useButton.interactable = true;
    }

    /// <summary>
    /// Unlocks the scroll view that Open locked and destroys the grids, then raises
    /// OnCloseRenderer, hides this view and destroys its GameObject; the instance cannot be
    /// reopened afterwards.
    /// </summary>
    public void Close()
    {
        fixableSnapScrollview.Lock(false);

        Clear();
        Close(this);
    }

    /// <summary>
    /// Call before binding new handlers: each Bind call adds a listener rather than replacing one,
    /// so without this old and new handlers would both run on a click.
    /// </summary>
    public void Unbind()
    {
        closeButton.interactable = false;
        closeMask.interactable = false;
        confirmButton.interactable = false;
        useButton.interactable = false;

        closeButton.onClick.RemoveAllListeners();
        closeMask.onClick.RemoveAllListeners();
        confirmButton.onClick.RemoveAllListeners();
        useButton.onClick.RemoveAllListeners();
    }

    public void Clear()
    {
        // Includes inactive grids; Unity's Destroy takes effect at the end of the frame, so the
        // grids are still found by GetComponentsInChildren until then.
        var characters = GetComponentsInChildren<CharacterGridRenderer>(true);
        foreach (var character in characters)
        {
            // Destroy characters
            Destroy(character.gameObject);
        }
    }

    public delegate void CloseButtonHandler();
    /// <summary>
    /// The same handler goes on both the close button and the close mask, so clicking either one
    /// invokes it.
    /// </summary>
    public void BindCloseHandler(CloseButtonHandler handler)
    {
        closeButton.onClick.AddListener(() => {
            handler();
        });

        closeMask.onClick.AddListener(() => {
            handler();
        });
    }

    public delegate void ConfirmButtonHandler();
    public void BindConfirmHandler(ConfirmButtonHandler handler)
    {
        confirmButton.onClick.AddListener(() => {
            handler();
        });
    }

    public delegate void UseButtonHandler();
    public void BindUseHandler(UseButtonHandler handler)
    {
        useButton.onClick.AddListener(() => {
            handler();
        });
    }

    public void SetViewColor(UnitColor color)
    {
        // The wormhole object is hidden each time the colour is set.
        characterSceneView.SetViewColor(color);
        characterSceneView.HideWormholeObject();
    }

    public void RenderCharacterModel(CharacterModel model)
    {
        // Each call adds another grid, passing characterGridContainer and this object's Camera
        // component to Create.
        var character = Manager<ResourceManager>.Instance.Load<CharacterGridRenderer>()
        .Create(characterGridContainer, GetComponent<Camera>());
        character.Render(model, true);

        // Uses the scroll view's offset ratio at index 0, with the same scale and the same colour
        // for both pairs of arguments.
        character.UpdateCharacterEffect(
            fixableSnapScrollview.GetOffsetRatio(0), characterScale, characterScale
            , characterColor, characterColor, false);

        character.Show();
    }

    #endregion

    #region Base Members

    /// <summary>
    /// Runs once on the clone made by Create, before any caller can reach Open.
    /// </summary>
    protected override GachaViewRenderer Initialize()
    {
        OnNewCharacter = new NewCharacterHandler(Delegate.Empty);
        return this;
    }

    #endregion
}
