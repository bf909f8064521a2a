/*
 * Drives the settings screen by mapping each Options value to one serialized widget and routing
 * binds, labels and enable state through that map. There are three widget kinds: an action button
 * that runs a handler, a single on/off switch that flips its own state and reports it, and a
 * two-button switchable whose handlers receive a callback to decide which button shows. Initialize
 * builds the map, and the BindOptionHandler overloads attach handlers to entries of the matching
 * kind. Open writes the localized labels and enables every entry before showing the panel. Unbind
 * disables the entries and drops all their listeners, so handlers need binding again after it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

[Resource("Prefabs", "UI", "UI_Setting")]
[DisallowMultipleComponent]
public class SettingSceneRenderer : GameInterfaceRenderer<SettingSceneRenderer> {
    public delegate void ActionOptionHandler();
    public delegate void CloseButtonHandler();
    public delegate void SwitchOptionHandler(bool state);
    public delegate void SwitchableChangeHandler(bool state);
    /// <summary>
    /// A switchable option's handler receives ChangeOptionState as this callback and calls it with
    /// the state to display once it has decided.
    /// </summary>
    public delegate void SwitchableOptionHandler(SwitchableChangeHandler handler);

    public enum Options {
        Unknown, Achievement, Facebook, GooglePlayGames, Language, Music, Notification, Restore, Sound
    }

    /// <summary>
    /// Base for the single-button options. Enable and Disable change interactivity, Show and Hide
    /// toggle both the button and its label, and Clear removes click listeners without touching
    /// interactivity.
    /// </summary>
    [Serializable]
    protected class Option : IOption {
        [SerializeField]
        protected Button button;
        [SerializeField]
        protected Text text;
        public void Enable() {
            button.interactable = true;
        }
        public void Disable() {
            button.interactable = false;
        }
        public void Show() {
            button.gameObject.SetActive(true);
            text.gameObject.SetActive(true);
        }
        public void Hide() {
            button.gameObject.SetActive(false);
            text.gameObject.SetActive(false);
        }
        public void Text(string text) {
            this.text.text = text;
        }
        public void Clear() {
            button.onClick.RemoveAllListeners();
        }
    }

    [Serializable]
    protected class ActionOption : Option {
        [SerializeField]
        protected Text actionText;
        /// <summary>
        /// Each Bind adds a listener, so handlers stack until Clear runs.
        /// </summary>
        public void Bind(SettingSceneRenderer renderer, ActionOptionHandler handler) {
            button.onClick.AddListener(() => {
                handler();
            });
        }
        /// <summary>
        /// Sets the secondary label next to the option name, separate from the name written by
        /// Text.
        /// </summary>
        public void Action(string action) {
            actionText.text = action;
        }
    }

    [Serializable]
    protected class SwitchableOption : IOption {
        [SerializeField]
        protected Image trueButtonImage;
        [SerializeField]
        protected Text trueMessageText;
        [SerializeField]
        protected Button trueStateButton;
        [SerializeField]
        protected Image falseButtonImage;
        [SerializeField]
        protected Text falseMessageText;
        [SerializeField]
        protected Button falseStateButton;
        /// <summary>
        /// The visible button is set before the listeners are added. With defaultState false only
        /// the false-state button shows, and clicking it calls
        /// falseOptionHandler(ChangeOptionState). The state changes only if that handler calls the
        /// callback, for example with true, which shows the true-state button.
        /// </summary>
        public void Bind(SwitchableOptionHandler falseOptionHandler, SwitchableOptionHandler trueOptionHandler, bool defaultState) {
            ChangeOptionState(defaultState);

            falseStateButton.onClick.AddListener(() => {
                falseOptionHandler(ChangeOptionState);
            });
            trueStateButton.onClick.AddListener(() => {
                trueOptionHandler(ChangeOptionState);
            });
        }
        /// <summary>
        /// Exactly one of the two buttons is active after each call.
        /// </summary>
        public void ChangeOptionState(bool state) {
            falseStateButton.gameObject.SetActive(!state);
            trueStateButton.gameObject.SetActive(state);
        }
        /// <summary>
        /// Either image field may be left unassigned; a null field is skipped, and Message below
        /// treats its text fields the same way.
        /// </summary>
        public void Image(Sprite trueImage, Sprite falseImage) {
            if (trueButtonImage != null) {
                trueButtonImage.sprite = trueImage;
            }
            if (falseButtonImage != null) {
                falseButtonImage.sprite = falseImage;
            }
        }
        public void Message(string trueMessage, string falseMessage) {
            if (trueMessageText != null) {
                trueMessageText.text = trueMessage;
            }
            if (falseMessageText != null) {
                falseMessageText.text = falseMessage;
            }
        }
        public void Enable() {
            falseStateButton.interactable = true;
            trueStateButton.interactable = true;
        }
        public void Disable() {
            falseStateButton.interactable = false;
            trueStateButton.interactable = false;
        }
        public void Clear() {
            falseStateButton.onClick.RemoveAllListeners();
            trueStateButton.onClick.RemoveAllListeners();
        }
    }

    [Serializable]
    protected class SwitchOption : Option {
        /// <summary>
        /// Not serialized, so it starts false and is set by Bind before any click.
        /// </summary>
        protected bool currentOptionState;
        [SerializeField]
        protected Image switchBackground;
        [SerializeField]
        protected Text switchText;
        /// <summary>
        /// Bind applies defaultState first. Each click then flips currentOptionState and passes the
        /// new value to the handler, so with a default of true the first click calls
        /// handler(false).
        /// </summary>
        public void Bind(SettingSceneRenderer renderer, SwitchOptionHandler handler, bool defaultState) {
            ChangeOptionState(renderer, defaultState);
            button.onClick.AddListener(() => {
                handler(ChangeOptionState(renderer, !currentOptionState));
            });
        }
        /// <summary>
        /// Colors come from the renderer's serialized optionOnColor and optionOffColor, and the
        /// label from the locale's on and off strings. The stored state is returned so Bind can
        /// pass it straight to the handler.
        /// </summary>
        public bool ChangeOptionState(SettingSceneRenderer renderer, bool state) {
            currentOptionState = state;
            if (state) {
                switchBackground.color = renderer.optionOnColor;
                switchText.text = Settings<LocaleSettings>.Instance.ElementOptionOn;
            }
            else {
                switchBackground.color = renderer.optionOffColor;
                switchText.text = Settings<LocaleSettings>.Instance.ElementOptionOff;
            }
            return currentOptionState;
        }
    }

    /// <summary>
    /// Common surface that lets Open and Unbind treat all three option kinds alike.
    /// SwitchableOption implements it directly rather than deriving from Option.
    /// </summary>
    protected interface IOption {
        void Enable();
        void Disable();
        void Clear();
    }

    [SerializeField]
    protected ActionOption achievementActionOption;
    [SerializeField]
    protected Button closeButton;
    [SerializeField]
    protected SwitchableOption facebookSwitchableOption;
    [SerializeField]
    protected SwitchableOption googlePlayGamesSwitchableOption;
    [SerializeField]
    protected ActionOption languageActionOption;
    [SerializeField]
    protected SwitchOption musicSwitchOption;
    [SerializeField]
    protected SwitchOption soundSwitchOption;
    [SerializeField]
    protected SwitchOption notificationSwitchOption;
    [SerializeField]
    protected Color optionOffColor;
    [SerializeField]
    protected Color optionOnColor;
    [SerializeField]
    protected ActionOption restoreActionOption;

    /// <summary>
    /// Filled once by Initialize with eight entries. Options.Unknown has no entry, so every lookup
    /// with it does nothing.
    /// </summary>
    protected Dictionary<Options, IOption> options;

    #region public

    /// <summary>
    /// Rebuilds the labels on each call and enables every entry, undoing the Disable done by
    /// Unbind. It does not restore the listeners that Unbind removed.
    /// </summary>
    public void Open(bool isShowFacebookBonus, bool isShowGamesBonus, bool unityTrap) {
        closeButton.interactable = true;
        foreach (var entry in options) {
            // Each entry is tested against both kinds. SwitchOption and ActionOption derive from
            // Option and take the first branch, while SwitchableOption takes the second.
            var option = entry.Value as Option;
            var switchableOption = entry.Value as SwitchableOption;
            if (option != null) {
                // Each single-button entry gets its localized name by key; any key not listed
                // would get an empty string.
                option.Text(entry.Key.On().Case(Options.Music).Then(Settings<LocaleSettings>.Instance.SettingMenuMusic)
                            .Case(Options.Sound).Then(Settings<LocaleSettings>.Instance.SettingMenuSound)
                            .Case(Options.Notification).Then(Settings<LocaleSettings>.Instance.SettingMenuReminder)
                            .Case(Options.Restore).Then(Settings<LocaleSettings>.Instance.SettingMenuRestore)
                            .Case(Options.Achievement).Then(Settings<LocaleSettings>.Instance.SettingMenuAchievement)
                            .Case(Options.Language).Then(Settings<LocaleSettings>.Instance.SettingMenuLanguage)
                            .Default(string.Empty));
            }
            if (switchableOption != null) {
                // The first argument goes to the true-state button and the second to the
                // false-state one. The true state therefore shows the logout image and the false
                // state the login image.
                switchableOption.Image(entry.Key.On().Case(Options.Facebook).Then(Settings<LocaleSettings>.Instance.SettingFacebookLogout)
                                                     .Case(Options.GooglePlayGames).Then(Settings<LocaleSettings>.Instance.SettingGooglePlayGamesLogout)
                                                     .Default(null),
                                                     entry.Key.On().Case(Options.Facebook).Then(Settings<LocaleSettings>.Instance.SettingFacebookLogin)
                                                     .Case(Options.GooglePlayGames).Then(Settings<LocaleSettings>.Instance.SettingGooglePlayGamesLogin)
                                                     .Default(null));
                // The true-state message is always empty. For Facebook, the false-state message is
                // the bonus text when isShowFacebookBonus is set and the Facebook text otherwise.
                // For Google Play Games, it is that service's text when isShowGamesBonus is set
                // and empty otherwise.
                switchableOption.Message(entry.Key.On().Case(Options.Facebook).Then(string.Empty)
                                                       .Case(Options.GooglePlayGames).Then(string.Empty)
                                                       .Default(string.Empty),
                                         entry.Key.On().Case(Options.Facebook).Then(isShowFacebookBonus ? Settings<LocaleSettings>.Instance.SettingMenuBonus : Settings<LocaleSettings>.Instance.SettingMenuFacebook)
                                                       .Case(Options.GooglePlayGames).Then(isShowGamesBonus ? Settings<LocaleSettings>.Instance.SettingMenuGooglePlayGames : string.Empty)
                                                       .Default(string.Empty));
            }
            entry.Value.Enable();
        }
        Open(this);
    }

    public void Close() {
        Close(this);
    }

    /// <summary>
    /// Removes every close and option listener and leaves all controls non-interactable until the
    /// next Open.
    /// </summary>
    public void Unbind() {
        closeButton.interactable = false;
        closeButton.onClick.RemoveAllListeners();
        foreach (var option in options.Values) {
            option.Disable();
            option.Clear();
        }
    }

    /// <summary>
    /// Each key gets the serialized widget of the matching kind, which is what the casts in Open
    /// and the BindOptionHandler overloads rely on.
    /// </summary>
    protected override SettingSceneRenderer Initialize() {
        options = new Dictionary<Options, IOption>();
        options.Add(Options.Facebook, facebookSwitchableOption);
        options.Add(Options.GooglePlayGames, googlePlayGamesSwitchableOption);
        options.Add(Options.Music, musicSwitchOption);
        options.Add(Options.Sound, soundSwitchOption);
        options.Add(Options.Notification, notificationSwitchOption);
        options.Add(Options.Restore, restoreActionOption);
        options.Add(Options.Achievement, achievementActionOption);
        options.Add(Options.Language, languageActionOption);
        return this;
    }

    /// <summary>
    /// Each overload casts the entry to its own kind and ignores keys of another kind. SwitchOption
    /// does not derive from ActionOption, so passing Music here binds nothing.
    /// </summary>
    public void BindOptionHandler(Options option, ActionOptionHandler handler) {
        if (options.ContainsKey(option)) {
            var actionOption = options[option] as ActionOption;
            if (actionOption != null) {
                actionOption.Bind(this, handler);
            }
        }
    }

    /// <summary>
    /// Applies defaultValue as the visible state and binds the false and true handlers. Only
    /// Facebook and GooglePlayGames match.
    /// </summary>
    public void BindOptionHandler(Options option, SwitchableOptionHandler falseSwitchableHandler, SwitchableOptionHandler trueSwitchableHandler, bool defaultValue) {
        if (options.ContainsKey(option)) {
            var switchableOption = options[option] as SwitchableOption;
            if (switchableOption != null) {
                switchableOption.Bind(falseSwitchableHandler, trueSwitchableHandler, defaultValue);
            }
        }
    }

    /// <summary>
    /// Only the Music, Sound and Notification entries match, and their handler receives the
    /// switch's new state on each click.
    /// </summary>
    public void BindOptionHandler(Options option, SwitchOptionHandler handler, bool defaultValue) {
        if (options.ContainsKey(option)) {
            var switchOption = options[option] as SwitchOption;
            if (switchOption != null) {
                switchOption.Bind(this, handler, defaultValue);
            }
        }
    }
    /// <summary>
    /// Only SwitchOption entries are shown here, while Hide below works on any Option entry, action
    /// ones included. SwitchableOption entries are touched by neither.
    /// </summary>
    public void Show(Options option) {
        if (options.ContainsKey(option)) {
            var switchOption = options[option] as SwitchOption;
            if (switchOption != null) {
                switchOption.Show();
            }
        }
    }
    public void Hide(Options option) {
        if (options.ContainsKey(option)) {
            var switchOption = options[option] as Option;
            if (switchOption != null) {
                switchOption.Hide();
            }
        }
    }

    /// <summary>
    /// Listeners stack until Unbind removes them.
    /// </summary>
    public void BindCloseHandler(CloseButtonHandler handler) {
        closeButton.onClick.AddListener(() => {
            handler();
        });
    }

    /// <summary>
    /// Calls handler at once with the option's ChangeOptionState, letting a caller set the shown
    /// button outside a click.
    /// </summary>
    public void UpdateSwitchableOption(Options option, SwitchableOptionHandler handler) {
        if (options.ContainsKey(option)) {
            var switchableOption = options[option] as SwitchableOption;
            if (switchableOption != null) {
                handler(switchableOption.ChangeOptionState);
            }
        }
    }

    /// <summary>
    /// Writes the secondary action label of Restore, Achievement or Language. Other keys are
    /// ignored.
    /// </summary>
    public void UpdateActionText(Options option, string action) {
        if (options.ContainsKey(option)) {
            var actionOption = options[option] as ActionOption;
            if (actionOption != null) {
                actionOption.Action(action);
            }
        }
    }

    #endregion

}
