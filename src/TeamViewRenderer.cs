/*
 * Runs the character selection screen, made up of a snap scroll view of character grids, the scene
 * and stats views, and the buy, confirm, close, help, share and skill buttons. Open subscribes to
 * the scroll view's drag and update events and resets the buttons. Unbind disables the buttons,
 * unsubscribes and drops every click listener, so Open and Unbind are paired and handlers must be
 * bound again after each Unbind. Every button handler and view update looks up the centred
 * character from the scroll view's index. OnScrollviewUpdate recomputes the grid effects, skill
 * glow, buy-or-confirm choice and stats each time the view moves.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Experimental.Director;

[DisallowMultipleComponent]
[RequireComponent(typeof(CharacterSceneView))]
[RequireComponent(typeof(CharacterStatsView))]
[ResourceAttribute("Prefabs", "UI", "UI_Character")]
public class TeamViewRenderer : GameInterfaceRenderer<TeamViewRenderer>
{
    // Delegates
    public delegate void CloseButtonHandler (CharacterModel model);
    public delegate void BuyButtonHandler (CharacterModel model);
    public delegate void ConfirmButtonHandler(CharacterModel model);
    public delegate void HelpButtonHandler(CharacterModel model);
    public delegate void ShareButtonHandler(CharacterModel model);
    public delegate void SkillButtonHandler(CharacterModel model);
    /// <summary>
    /// Decides whether the buy button may be used for a purchasable character. Initialize gives it
    /// a default until BindBuyChecker replaces it.
    /// </summary>
    public delegate bool BuyCheckHandler();

    public delegate void SelectedCharacterHandler();

    // Property collection
    [SerializeField]
    protected Button buyButton;

    [SerializeField]
    protected GameObject characterGridContainer;

    [SerializeField]
    protected Button closeButton;

    [SerializeField]
    protected Button confirmButton;

    [SerializeField]
    protected Text confirmText;

    [SerializeField]
    protected FixableSnapScrollview fixableSnapScrollview;

    [SerializeField]
    protected Button helpButton;

    /// <summary>
    /// OnScrollviewUpdate passes the hotspot and initial values, together with each grid's offset
    /// ratio from the scroll view, to that grid's effect update.
    /// </summary>
    [SerializeField]
    protected Color hotspotColor;

    [SerializeField]
    protected Vector3 hotspotScale;

    [SerializeField]
    protected Color initialColor;

    [SerializeField]
    protected Vector3 initialScale;

    [SerializeField]
    protected string onSelectedAnimation;

    [SerializeField]
    protected string onWormholeAnimation;

    [SerializeField]
    protected Text priceText;

    [SerializeField]
    protected Button shareButton;

    [SerializeField]
    protected Button skillButton;

    /// <summary>
    /// These panels are turned off on every Open.
    /// </summary>
    [SerializeField]
    protected GameObject[] hiddenGameObjects;

    [SerializeField]
    protected CharacterSceneView characterSceneView;

    [SerializeField]
    protected CharacterStatsView characterStatsView;

	[SerializeField]
	protected GameObject skillButtonGlow;
	// Behaviour handler

	protected BuyCheckHandler onBuyCheck;

    // Implements
    public void Open()
    {
        // Reset the button visibility
        buyButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(true);
        confirmButton.gameObject.SetActive(true);
        helpButton.gameObject.SetActive(true);
        shareButton.gameObject.SetActive(true);
        skillButton.gameObject.SetActive(true);

        // Each Open adds these subscriptions again, so without an Unbind in between, the handlers
        // would run more than once per event.
        this.fixableSnapScrollview.OnDragBegin += this.OnDragBegin;
        this.fixableSnapScrollview.OnDragEnd += this.OnDragEnd;
        this.fixableSnapScrollview.OnViewUpdate += this.OnScrollviewUpdate;

        // Hides specific panels
        foreach (GameObject hiddenObject in this.hiddenGameObjects)
        {
            hiddenObject.SetActive(false);
        }


        // Buttons are enabled only after the base open. The share button follows its own rule in
        // EnableShareButton.
        base.Open(this);

        // Enables all buttons for default states
        this.EnableAllButtons();
        this.EnableShareButton();
    }

    public void Close()
    {
        base.Close(this);
    }

    public void Clear()
    {
        // Passing true includes inactive grids, so hidden ones are destroyed as well.
        CharacterGridRenderer[] grids = this.GetComponentsInChildren<CharacterGridRenderer>(true);

        foreach (CharacterGridRenderer grid in grids)
        {
            Destroy(grid.gameObject);
        }
    }

    public void Unbind()
    {
        this.DisableShareButton();
        this.DisableAllButtons();

        this.fixableSnapScrollview.OnViewUpdate -= this.OnScrollviewUpdate;
        this.fixableSnapScrollview.OnDragEnd -= this.OnDragEnd;
        this.fixableSnapScrollview.OnDragBegin -= this.OnDragBegin;

        // RemoveAllListeners drops the listeners added from script, which is how every Bind method
        // attaches its handler.
        this.buyButton.onClick.RemoveAllListeners();
        this.closeButton.onClick.RemoveAllListeners();
        this.confirmButton.onClick.RemoveAllListeners();
        this.helpButton.onClick.RemoveAllListeners();
        this.shareButton.onClick.RemoveAllListeners();
        this.skillButton.onClick.RemoveAllListeners();
    }

	public void BindBuyChecker(BuyCheckHandler handler) {
		this.onBuyCheck = handler;
    }

    public void BindBuyHandler(BuyButtonHandler handler)
    {
        // The model is read at click time, so the handler gets whichever character is centred when
        // the button is clicked, not when it was bound.
        this.buyButton.onClick.AddListener(delegate()
        {
            handler(this.GetCurrentModel());
        });
    }

    public void BindConfirmHandler(ConfirmButtonHandler handler)
    {
        this.confirmButton.onClick.AddListener(delegate()
        {
            handler(this.GetCurrentModel());
        });
    }

    public void BindCloseHandler(CloseButtonHandler handler)
    {
        this.closeButton.onClick.AddListener(delegate()
        {
            handler(this.GetCurrentModel());
        });
    }

    public void BindHelpHandler(HelpButtonHandler handler)
    {
        this.helpButton.onClick.AddListener(delegate()
        {
            handler(this.GetCurrentModel());
        });
    }

    public void BindShareHandler(ShareButtonHandler handler)
    {
        this.shareButton.onClick.AddListener(delegate()
        {
            handler(this.GetCurrentModel());
        });
    }

    public void BindSkillHandler(SkillButtonHandler handler)
    {
        this.skillButton.onClick.AddListener(delegate()
        {
            handler(this.GetCurrentModel());
        });
    }

    /// <summary>
    /// The share button is left out here; EnableShareButton and DisableShareButton handle it.
    /// </summary>
    public void EnableAllButtons()
    {
        this.buyButton.interactable = true;
        this.closeButton.interactable = true;
        this.confirmButton.interactable = true;
        this.helpButton.interactable = true;
        this.skillButton.interactable = true;
    }

    public void DisableAllButtons()
    {
        this.buyButton.interactable = false;
        this.closeButton.interactable = false;
        this.confirmButton.interactable = false;
        this.helpButton.interactable = false;
        this.skillButton.interactable = false;
    }

    public void EnableShareButton()
    {
        // Captured before the wait so that the later check can tell whether the selection changed
        // in the meantime.
        CharacterModel model = this.GetCurrentModel();

        // Wait until scene transition finish
        this.StartCoroutine(Coroutine.Chain(this, new IEnumerator[]
        {
            Coroutine.Until(delegate
            {
                return Manager<SceneManager>.Instance.IsTransiting;
            }, false),
            Coroutine.Do(delegate
            {
                CharacterModel current = this.GetCurrentModel();
                // If the user scrolled to another character during the wait, or the character is
                // not usable, the button is left as it was. A drag disables the button, and the
                // end of the drag starts this check again.
                if (model == current)
                {
                    if (current.Useable)
                    {
                        this.shareButton.interactable = true;
                    }
                }
            })
        }));
    }

    public void DisableShareButton()
    {
        this.shareButton.interactable = false;
    }

    public void SetViewColor(UnitColor color)
    {
        this.characterSceneView.SetViewColor(color);
        this.characterSceneView.ShowWormholeObject();
    }

    public void RenderCharacterModel(CharacterModel model)
    {
        // The grid prefab is loaded through the resource manager and created under the grid
        // container, using this object's Camera component.
        CharacterGridRenderer grid = Manager<ResourceManager>.Instance.Load<CharacterGridRenderer>().Create(this.characterGridContainer, this.GetComponent<Camera>());
        grid.Render(model, false);
        grid.Show();
    }

    public void FocusOnCharacter(int index)
    {
        FixableSnapScrollview scrollview = this.fixableSnapScrollview;

        scrollview.Index = index;
        scrollview.Resize();
    }

    public void PlaySelectedCharacter(SelectedCharacterHandler handler)
    {
        FixableSnapScrollview scrollview = this.fixableSnapScrollview;
        // Only active grids are collected, and the scroll index is used as a position in that
        // array, so grid order must match scroll order.
        CharacterGridRenderer[] grids = this.GetComponentsInChildren<CharacterGridRenderer>();
        CharacterGridRenderer grid = grids[scrollview.Index];

        Animator animator = grid.PlaySelectAnimation();

        // play wormhole animation
        this.characterSceneView.Play(this.onWormholeAnimation);

        // The handler runs only after the grid's select animation has been waited on and stopped.
        // The wormhole animation is not waited for.
        this.StartCoroutine(Coroutine.Chain(this, new IEnumerator[] {
            Coroutine.WaitForAnimator (animator, 0),
            Coroutine.Do(delegate
            {
                animator.Stop();
            }),
            Coroutine.Do(delegate
            {
                handler();
            })
        }));
    }

    // Overrides
    protected override TeamViewRenderer Initialize()
    {
		// Gives OnScrollviewUpdate a checker it can call before BindBuyChecker has been used.
		this.onBuyCheck = Delegate.Default<bool>;

        return this;
    }

    /// <summary>
    /// Share stays disabled while dragging, because the centred character may change.
    /// </summary>
    protected void OnDragBegin(FixableSnapScrollview _)
    {
        this.DisableShareButton();
    }

    protected void OnDragEnd(FixableSnapScrollview _)
    {
        this.EnableShareButton();
    }

    protected void OnScrollviewUpdate(FixableSnapScrollview _)
    {
        CharacterModel model = this.GetCurrentModel();
        int index = this.fixableSnapScrollview.Index;
        // Each grid receives its offset ratio, both scale and colour pairs, and whether it sits at
        // the current index.
        CharacterGridRenderer[] grids = this.GetComponentsInChildren<CharacterGridRenderer>();

        string characterName = model.Name;

        for (int i = 0; i < grids.Length; i ++)
        {
            grids[i].UpdateCharacterEffect(this.fixableSnapScrollview.GetOffsetRatio(i), this.initialScale, this.hotspotScale, this.initialColor, this.hotspotColor, i == index);
        }

		// The skill button glow follows whether CollectTotalTeam holds for the current model.
		if (Manager<UnitManager>.Instance.CollectTotalTeam(model))
		{
			this.skillButtonGlow.SetActive (true);
		}
		else
		{
			this.skillButtonGlow.SetActive(false);
		}

        // Exactly one of buy and confirm is shown. Usable characters get confirm; the others get
        // buy and the unknown-character name.
        if (model.Useable)
        {
            // Show confirm button only
            this.buyButton.gameObject.SetActive(false);
            this.confirmButton.gameObject.SetActive(true);
            this.confirmText.text = Settings<LocaleSettings>.Instance.ElementCharacterConfirm;
        }
        else
        {
            string priceTag = model.ProductPrice;
            characterName = Settings<LocaleSettings>.Instance.GetDialogText("unknownCharacterName");

            // Show buy button only
            this.buyButton.gameObject.SetActive(true);
            this.confirmButton.gameObject.SetActive(false);

            // Buy is offered only when the character is purchasable and has a price, and even then
            // onBuyCheck decides whether it is interactable. Otherwise the price label shows the
            // locked text.
            if (model.Purchasable && priceTag != null)
            {
				this.buyButton.interactable = this.onBuyCheck();
                this.priceText.text = priceTag;
            }
            else
            {
                buyButton.interactable = false;
                priceText.text = Settings<LocaleSettings>.Instance.ElementCharacterLocked;
            }
        }

        Dictionary<string, string> levelParameters = new Dictionary<string, string>();
        levelParameters.Add("$level", model.Level.ToString());

        // For example, progress 2 with a requirement of 5 fills $progress with "2" and
        // $requirement with "5". A requirement of zero makes the later flag false.
        Dictionary<string, string> progressParameters = new Dictionary<string, string>();
        progressParameters.Add("$progress", model.LevelUpgradeProgress.ToString());
        progressParameters.Add("$requirement", model.LevelUpgradeRequirement.ToString());

        this.characterStatsView.Show(
            characterName,
            LocaleSettings.Format(Settings<LocaleSettings>.Instance.LocaleLevelFormat, levelParameters),
            LocaleSettings.Format(Settings<LocaleSettings>.Instance.LocaleProgressFormat, progressParameters),
            model.AcquisitionMethodDescription,
            model.Level,
            model.LevelUpgradeProgress,
            model.LevelUpgradeRequirement,
            model.LevelUpgradeRequirement != 0,
            model.UnlockedByAchievement
        );
    }

    protected CharacterModel GetCurrentModel()
    {
        FixableSnapScrollview scrollview = this.fixableSnapScrollview;
        // The current model comes from the CharacterModelObject at the scroll index among the
        // scroll view's children, so their order must match the scroll positions.
        CharacterModelObject[] children = scrollview.GetComponentsInChildren<CharacterModelObject>();

        return children[scrollview.Index].Model;
    }
}
