/*
 * Drives a single shop panel through a static Instance that Setup creates; every other method acts
 * on that Instance, not on the object it is called on, so Setup must run first. Setup wires the
 * close and mask buttons to Close. Open stores the caller's close callback and plays the
 * in-animation. Close plays the out-animation, waits for it to finish, restores the lightening
 * effect, runs that callback and hides the panel. Between opening and closing, callers bind
 * per-type purchase handlers, update labels, prices and interactability of the buy buttons, and
 * lock or unlock all of them around a purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

[ResourceAttribute("Prefabs", "UI", "UI_Shop")]
[DisallowMultipleComponent]
public class ShopViewRenderer : GameInterfaceRenderer<ShopViewRenderer> {

    // Delegates

    public delegate void CloseButtonHandler ();

    /// <summary>
    /// Receives the ShopButtonType that was given to BindButtonHandler, so one handler can serve
    /// several buttons.
    /// </summary>
    public delegate void ShopButtonHandler(ShopButtonType type);

    // Data structures

    [Serializable]
    protected struct ShopButtonProperties
    {
        // Types

        public ShopButtonType type;

        // Property collection

        public Button buyButton;
        /// <summary>
        /// Entries are matched by type, so several entries that share a type are all updated
        /// together. amountText and bonusText may be left empty, because their setters skip them.
        /// </summary>
        public Text amountText;
        public Text buttonText;
        public Text bonusText;
    }
    public enum ShopButtonType {
        Watch, Pack01, Pack02, Pack03, Pack04, Pack05
    }


    // Instance fetching is only exusable in the derived class

    protected static ShopViewRenderer Instance;

    // Property collection

    [SerializeField]
    protected Animator animator;

    /// <summary>
    /// These state names are passed to animator.Play by Open and Close.
    /// </summary>
    [SerializeField]
    protected string onInAnimation;

    [SerializeField]
    protected string onOutAnimation;


    [SerializeField]
    protected ShopButtonProperties[] buttons;

    /**
     * Activator control
     */
    [SerializeField]
    protected Button closeButton;

    [SerializeField]
    protected Text closeText;

    [SerializeField]
    protected Animator lighteningEffectAnimator;

    [SerializeField]
    protected Text lighteningEffectText;

    [SerializeField]
    protected Image lighteningEffectIcon;


    /**
     * Mask control, unnecessary in instance
     */
    [SerializeField]
    protected Button maskButton;

    // Behaviour handler

    protected CloseButtonHandler onCloseHandler;

    // Implements

    public ShopViewRenderer()
    {
    }

    public void Setup(ShowRendererHandler handler, GameObject parent = null, Camera camera = null)
    {
        Instance = base.Create(parent, camera);

        // Runs on each show, after the close label has been localized, so the caller's handler
        // sees that label already set.
        Instance.OnShowRenderer += delegate(ShopViewRenderer renderer)
        {
            Instance.closeText.text = Settings<LocaleSettings>.Instance.ElementWindowClose;

            handler(Instance);
        };

        Instance.closeButton.onClick.AddListener(delegate
        {
            Instance.Close();
        });

        Instance.maskButton.onClick.AddListener(delegate
        {
            Instance.Close();
        });


        // The panel starts hidden until Open shows it.
        Instance.Hide();
    }

    public void Open(CloseButtonHandler handler)
    {
        // Kept until Close calls it after the out-animation, so Close relies on Open having run
        // first.
        Instance.onCloseHandler = handler;

        Instance.Show();

        Instance.StartCoroutine(Coroutine.Chain(Instance, new IEnumerator[]
        {
            // Plays animation
            Coroutine.Do(delegate
            {
                Instance.animator.Play(Instance.onInAnimation);
            })
        }));
    }

    public void Close()
    {
        Instance.StartCoroutine(Coroutine.Chain(Instance, new IEnumerator[]
        {
			Coroutine.Do(delegate
			{
				Instance.animator.Play(Instance.onOutAnimation);
			}),

			Coroutine.WaitForAnimator (Instance.animator),
            // Reset Lightening components to initial states
            Coroutine.Do(delegate
			{
                // Restores the state that ShowLighteningEffect leaves while it runs, so closing
                // during the effect still leaves the icon visible and the effect hidden.
                Instance.lighteningEffectIcon.gameObject.SetActive(true);
                Instance.lighteningEffectAnimator.gameObject.SetActive(false);
                Instance.onCloseHandler();
                Instance.Hide();
            })
        }));
    }

    // lock buttons preventing double-click
    public void StartShopPurchasing()
    {
        Instance.closeButton.interactable = false;

        foreach(ShopButtonProperties button in Instance.buttons)
        {
            button.buyButton.interactable = false;
        }
    }

    /// <summary>
    /// Re-enables the close button and every buy button, including any that SetItemText or
    /// DisableItemButton turned off.
    /// </summary>
    public void StopShopPurchasing()
    {
        Instance.closeButton.interactable = true;

        foreach (ShopButtonProperties button in Instance.buttons)
        {
            button.buyButton.interactable = true;
        }
    }

    public void BindButtonHandler(ShopButtonType type, ShopButtonHandler handler)
    {
        foreach(ShopButtonProperties button in Instance.buttons) {

            if (button.type == type) {

                // Each call adds another listener, so binding the same type twice runs the handler
                // twice per click.
                button.buyButton.onClick.AddListener(delegate
                {

                    handler(type);
                });
            }
        }
    }

    public void EnableItemButton(ShopButtonType type)
    {
        foreach (ShopButtonProperties button in Instance.buttons)
        {

            if (button.type == type)
            {
                button.buyButton.interactable = true;
            }
        }
    }

    public void DisableItemButton(ShopButtonType type)
    {
        foreach (ShopButtonProperties button in Instance.buttons)
        {

            if (button.type == type)
            {
                button.buyButton.interactable = false;
            }
        }
    }

    public void SetItemAmount(ShopButtonType type, string amount)
    {
        foreach (ShopButtonProperties button in Instance.buttons)
        {
            // Entries without an amount label are skipped.
            if (button.type == type && button.amountText != null)
            {
                button.amountText.text = amount;
            }
        }
    }

    public void SetItemText(ShopButtonType type, string price, bool available)
    {
        foreach (ShopButtonProperties button in Instance.buttons)
        {
            if (button.type == type)
            {

                // A null price counts as unavailable. For example, SetItemText(Pack01, null, true)
                // disables the button and shows the locked label instead of a price.
                if (!available || price == null)
                {
                    available = false;
                    price = Settings<LocaleSettings>.Instance.ElementCharacterLocked;
                }

                button.buyButton.interactable = available;
                button.buttonText.text = price;
            }
        }
    }

    public void SetItemBonus(ShopButtonType type, string text)
    {
        foreach (ShopButtonProperties button in Instance.buttons)
        {
            // Unity's Object-to-bool test skips entries whose bonus label is missing or destroyed.
            if (button.type == type && button.bonusText)
            {
                button.bonusText.text = text;
            }
        }
    }

    public void ShowLighteningEffect(string amount)
    {
        Instance.StartCoroutine(Coroutine.Chain(Instance, new IEnumerator[]
        {
            Coroutine.Do(delegate
            {
                // Hides the static icon while the animated effect shows the amount, then swaps
                // them back once that animator finishes.
                Instance.lighteningEffectIcon.gameObject.SetActive(false);
                Instance.lighteningEffectText.text = amount;
                Instance.lighteningEffectAnimator.gameObject.SetActive(true);
            }),

            Coroutine.WaitForAnimator(Instance.lighteningEffectAnimator),

            Coroutine.Do(delegate
            {
                Instance.lighteningEffectIcon.gameObject.SetActive(true);
                Instance.lighteningEffectAnimator.gameObject.SetActive(false);
            })
        }));
    }
}
