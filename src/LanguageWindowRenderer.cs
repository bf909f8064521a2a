/*
 * Language picker window built through Setup. Each option button is coloured on or off by
 * comparing it with the current locale. Clicking a button reports its locale to the handler and
 * then closes the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Window")]
public class LanguageWindowRenderer : ModalWindowRenderer
{
    #region Types

    [Serializable]
    protected struct LanguageOptionButton
    {
        public Locale language;
        public Text text;
        public Button button;
        public Image background;
    }

    public delegate void LanguageChangedHandler(Locale locale);

    #endregion

    [SerializeField]
    protected Color optionOffColor;

    [SerializeField]
    protected Color optionOnColor;

    [SerializeField]
    protected LanguageOptionButton[] languageOptionButtons;

    /// <summary>
    /// Setup LanguageWindowRenderer object.
    /// </summary>
    public LanguageWindowRenderer Setup(Locale currentDefaultLocale, LanguageChangedHandler handler, GameObject parent = null, Camera camera = null)
    {
        // Buttons are taken from the clone returned by Create, so the colours and listeners are
        // applied to the window that is shown.
        var instance = Create(parent, camera) as LanguageWindowRenderer;
        foreach (var option in instance.languageOptionButtons)
        {
            // Copied into a local so each listener reports the locale of its own button.
            var locale = option.language;
            if (locale == currentDefaultLocale)
            {
                option.background.color = optionOnColor;
            }
            else
            {
                option.background.color = optionOffColor;
            }
            option.button.onClick.AddListener(() =>
            {
                // The handler runs before the window closes.
                handler(locale);
                instance.CloseModalWindow();
            });
        }
        // The title comes from the dialog text stored under the key modalLanguageTitle.
        instance.titleText.text = Settings<LocaleSettings>.Instance.GetDialogText("modalLanguageTitle");
        return instance;
    }
}
