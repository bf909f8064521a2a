/*
 * Fills in the end-of-round score screen. Open sets the rolling score, combo and bolt counters and
 * picks the new-best or normal-best layout. It also sets up the avatar toggle from a PNG kept
 * under the persistent data path, then shows the panel. BindResultData chooses the score level
 * whose range holds the score and hands a caller-supplied loader the callback
 * RefreshPortraitImage, which turns the texture into a sprite on every level and writes it back to
 * that same file. Menu buttons are created from a prefab on demand and kept in a map keyed by
 * MenuButton. Unbind empties that map along with the click listeners added by Open and the Bind
 * methods, so each round should end with Unbind before the next Open.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

[Resource("Prefabs", "UI", "UI_Score")]
[DisallowMultipleComponent]
public class ScoreMenuRenderer : GameInterfaceRenderer<ScoreMenuRenderer> {
    public delegate void CameraButtonHandler();
    public delegate void ConfirmButtonHandler();
    public delegate void MenuButtonHandler();
    public delegate void PortraitImageHandler(Texture texture);
    /// <summary>
    /// Receives the callback to call with the portrait texture. BindResultData passes
    /// RefreshPortraitImage here, so the loader can deliver the texture at once or later.
    /// </summary>
    public delegate void PortraitImageLoader(PortraitImageHandler handler);
    public delegate void RefreshAvatarHandler(bool isAvatarShown);
    public delegate void ShareButtonHandler();

    public enum MenuButton {
        Double, Gacha, Quest, Rating, Retry, Reward, Video
    }

    /// <summary>
    /// File name, under Game.persistentDataPath, of the PNG that holds the player portrait. Whether
    /// that file exists decides whether the avatar toggle buttons are interactable.
    /// </summary>
    [SerializeField]
    protected string avatarImageFilename;
    [SerializeField]
    protected Button avatarOffButton;
    [SerializeField]
    protected Button avatarOnButton;
    [SerializeField]
    protected Button cameraButton;
    [SerializeField]
    protected Button confirmButton;
    [SerializeField]
    protected Button shareButton;
    [SerializeField]
    protected RollingText scoreText;
    [SerializeField]
    protected RollingText comboNumberText;
    [SerializeField]
    protected Text comboText;
    [SerializeField]
    protected RollingText lighteningNumberText;
    [SerializeField]
    protected Text lighteningText;
    [SerializeField]
    protected Text scoreTitleText;
    [SerializeField]
    protected Text normalBestTitle;
    [SerializeField]
    protected RollingText normalBestScore;
    [SerializeField]
    protected Text newBestTitle;
    [SerializeField]
    protected RollingText newBestScore;
    [SerializeField]
    protected ScoreLevelEntity[] scoreLevelEntities;
    [SerializeField]
    protected GameObject menuButtonContainer;
    [SerializeField]
    protected ScoreMenuButton menuButtonPrefab;

    /// <summary>
    /// Whether player portraits replace the default ones. ShowAvatar keeps it false whenever
    /// isCameraAvailable is false.
    /// </summary>
    protected bool isAvatarShown;
    protected bool isCameraAvailable;
    protected RefreshAvatarHandler refreshAvatarHandler;

    /// <summary>
    /// Holds one created button per MenuButton type, filled by ShowMenuButton and emptied by
    /// Unbind. The update methods ignore any type that has no entry here.
    /// </summary>
    protected Dictionary<MenuButton, ScoreMenuButton> buttons;

    protected string AvatarImageFilepath {
        get {
            return string.Format("{0}/{1}", Game.persistentDataPath, avatarImageFilename);
        }
    }

    #region public

    public void Open(ulong currentScore, ulong highestScore, ulong roundCombos, ulong roundLightenings, bool isAvatarShown, bool isCameraAvailable) {
        // A tie counts as a new best: a currentScore of 500 with a highestScore of 500 shows the
        // new-best title and counter and hides the normal ones.
        var haveNewBestScore = currentScore >= highestScore;
        this.isAvatarShown = isAvatarShown;
        this.isCameraAvailable = isCameraAvailable;
        newBestTitle.gameObject.SetActive(haveNewBestScore);
        newBestScore.gameObject.SetActive(haveNewBestScore);
        normalBestTitle.gameObject.SetActive(!haveNewBestScore);
        normalBestScore.gameObject.SetActive(!haveNewBestScore);
        scoreText.ResetAndPlay(currentScore);
        comboNumberText.ResetAndPlay(roundCombos);
        lighteningNumberText.ResetAndPlay(roundLightenings);
        comboText.text = Settings<LocaleSettings>.Instance.ScoreMenuCombo;
        lighteningText.text = Settings<LocaleSettings>.Instance.ScoreMenuBolts;
        normalBestTitle.text = Settings<LocaleSettings>.Instance.ScoreMenuScore;
        newBestTitle.text = Settings<LocaleSettings>.Instance.ScoreMenuHighest;
        if (haveNewBestScore) {
            newBestScore.ResetAndPlay(highestScore);
        }
        else {
            normalBestScore.ResetAndPlay(highestScore);
        }
        // Listeners are added on every Open and removed only by Unbind. Calling Open twice without
        // Unbind makes each avatar button call ShowAvatar twice per click.
        if (this.isCameraAvailable) {
            var avatarImageAvailable = File.Exists(AvatarImageFilepath);
            avatarOnButton.onClick.AddListener(() => {
                ShowAvatar(true);
            });
            avatarOffButton.onClick.AddListener(() => {
                ShowAvatar(false);
            });
            avatarOnButton.interactable = avatarImageAvailable;
            avatarOffButton.interactable = avatarImageAvailable;
            if (avatarImageAvailable) {
                // LoadImage replaces the zero-sized texture's size and contents with those of the
                // stored file. RefreshPortraitImage then writes the same image back to that path
                // and sets it on every level, and RefreshAvatarImage applies the isAvatarShown
                // value passed to Open.
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(File.ReadAllBytes(AvatarImageFilepath));
                RefreshPortraitImage(texture);
                RefreshAvatarImage();
            }
            else {
                // With no stored portrait, the default portraits stay visible whatever
                // isAvatarShown was passed.
                ShowAvatar(false);
            }
        }
        else {
            cameraButton.gameObject.SetActive(false);
            avatarOnButton.gameObject.SetActive(false);
            avatarOffButton.gameObject.SetActive(false);
            // isCameraAvailable is false here, so ShowAvatar forces isAvatarShown to false.
            // RefreshAvatarImage then skips the avatar buttons, which were just hidden.
            ShowAvatar(false);
        }
        // SetLocalRotationZ is called with 90 on each level's portrait every time the menu opens,
        // before the panel is shown.
        foreach (var scoreLevel in scoreLevelEntities) {
            scoreLevel.portrait.transform.SetLocalRotationZ(90.0f);
        }
        Open(this);
    }

    public void Close() {
        Close(this);
    }

    /// <summary>
    /// Destroys the menu buttons and clears their map so ShowMenuButton can add the same types
    /// again on the next round. The camera button's listeners are not removed here.
    /// </summary>
    public void Unbind() {
        foreach (var button in buttons.Values) {
            Destroy(button.gameObject);
        }
        buttons.Clear();
        avatarOffButton.onClick.RemoveAllListeners();
        avatarOnButton.onClick.RemoveAllListeners();
        confirmButton.onClick.RemoveAllListeners();
        shareButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Replaces, rather than adds to, the callback told of each avatar visibility change. Until
    /// this is called, the Delegate.Empty&lt;bool&gt; set by Initialize is used.
    /// </summary>
    public void OnRefreshAvatar(RefreshAvatarHandler handler) {
        refreshAvatarHandler = handler;
    }

    /// <summary>
    /// Each call adds another listener, so binding twice before Unbind runs the handler twice per
    /// click; the camera and share binds behave the same way.
    /// </summary>
    public void BindConfirmHandler(ConfirmButtonHandler handler) {
        confirmButton.onClick.AddListener(() => {
            handler();
        });
    }

    public void BindCameraHandler(CameraButtonHandler handler) {
        cameraButton.onClick.AddListener(() => {
            handler();
        });
    }

    public void BindShareHandler(ShareButtonHandler handler) {
        shareButton.onClick.AddListener(() => {
            handler();
        });
    }

    public void BindResultData(ulong score, PortraitImageLoader portraitImageLoader) {
        // The last level is the fallback when no range holds the score. Indexing it throws when
        // scoreLevelEntities is empty.
        var scoreLevelCount = scoreLevelEntities.Length;
        var scoreLevel = scoreLevelEntities[scoreLevelCount - 1];
        // The loader may call RefreshPortraitImage at once or later. Either way, every level's
        // portrait sprite and the stored PNG are replaced.
        portraitImageLoader(RefreshPortraitImage);
        foreach (var level in scoreLevelEntities) {
            // Ranges include the minimum and exclude the maximum, and a later matching level wins
            // over an earlier one. With levels [0,1000) and [1000,5000), a score of 1000 picks the
            // second, while 7000 matches neither and keeps the last level.
            if (score >= level.minimum && score < level.maximum) {
                scoreLevel = level;
            }
            // Every ranking group is hidden inside the loop so that only the chosen level's group
            // is active afterwards.
            level.ranking.gameObject.SetActive(false);
        }
        scoreTitleText.text = Settings<LocaleSettings>.Instance.GetDialogText(scoreLevel.title);
        scoreLevel.ranking.gameObject.SetActive(true);
    }

    public void ShowAvatar(bool shown) {
        // Without a camera the avatar can never be shown, whatever is asked.
        isAvatarShown = isCameraAvailable && shown;
        RefreshAvatarImage();
    }

    public void ShowMenuButton(int order, string text, MenuButton type, MenuButtonHandler handler) {
        var button = Instantiate<ScoreMenuButton>(menuButtonPrefab);
        button.transform.SetParent(menuButtonContainer.transform, false);
        // order is 1-based: order 1 becomes sibling index 0, the first child of the container.
        button.transform.SetSiblingIndex(order - 1);
        button.Show(text, type, handler);
        // Dictionary.Add throws if a button of this type already exists. Each type can therefore
        // be shown once per round, until Unbind clears the map.
        buttons.Add(type, button);
    }

    public void UpdateButtonText(MenuButton type, string text) {
        if (buttons.ContainsKey(type)) {
            buttons[type].UpdateButtonText(text);
        }
    }

    /// <summary>
    /// Only the button's own type changes. The map key stays as type, so later calls must still
    /// pass the original type.
    /// </summary>
    public void UpdateButtonType(MenuButton type, MenuButton changed) {
        if (buttons.ContainsKey(type)) {
            buttons[type].UpdateButtonType(changed);
        }
    }

    public void EnableMenuButton(MenuButton type) {
        if (buttons.ContainsKey(type)) {
            buttons[type].Enable();
        }
    }

    public void DisableMenuButton(MenuButton type) {
        if (buttons.ContainsKey(type)) {
            buttons[type].Disable();
        }
    }

    public void ShowButtonIcon(MenuButton type) {
        if (buttons.ContainsKey(type)) {
            buttons[type].ShowButtonIcon();
        }
    }

    public void HideButtonIcon(MenuButton type) {
        if (buttons.ContainsKey(type)) {
            buttons[type].HideButtonIcon();
        }
    }

    public void EnableShareButton() {
        shareButton.interactable = true;
    }

    public void DisableShareButton() {
        shareButton.interactable = false;
    }

    /// <summary>
    /// The avatar toggles become interactable only when the stored portrait file exists. The
    /// per-type menu buttons in buttons are not touched by this method or by DisableMenuButtons.
    /// </summary>
    public void EnableMenuButtons() {
        var avatarImageAvailable = File.Exists(AvatarImageFilepath);
        cameraButton.interactable = true;
        avatarOnButton.interactable = avatarImageAvailable;
        avatarOffButton.interactable = avatarImageAvailable;
        shareButton.interactable = true;
    }

    public void DisableMenuButtons() {
        cameraButton.interactable = false;
        avatarOnButton.interactable = false;
        avatarOffButton.interactable = false;
        shareButton.interactable = false;
    }

    public void ShowLighteningEffect(MenuButton type, string amount) {
        if (buttons.ContainsKey(type)) {
            buttons[type].ShowLighteningEffect(amount);
        }
    }

    #endregion

    /// <summary>
    /// Sets the starting state: avatar hidden, no camera, an empty button map, and
    /// refreshAvatarHandler set to Delegate.Empty&lt;bool&gt; so RefreshAvatarImage can call it
    /// before OnRefreshAvatar.
    /// </summary>
    protected override ScoreMenuRenderer Initialize() {
        isAvatarShown = false;
        isCameraAvailable = false;
        buttons = new Dictionary<MenuButton, ScoreMenuButton>();
        refreshAvatarHandler = Delegate.Empty<bool>;
        return this;
    }

    /// <summary>
    /// When the avatar is shown, the off button is visible and the on button hidden, and the
    /// reverse otherwise. Each level shows either the player portrait or the default one, never
    /// both, before refreshAvatarHandler receives the new state.
    /// </summary>
    protected void RefreshAvatarImage() {
        if (isCameraAvailable) {
            var avatarImageAvailable = File.Exists(AvatarImageFilepath);
            avatarOnButton.interactable = avatarImageAvailable;
            avatarOffButton.interactable = avatarImageAvailable;
            avatarOnButton.gameObject.SetActive(!isAvatarShown);
            avatarOffButton.gameObject.SetActive(isAvatarShown);
        }
        foreach (var level in scoreLevelEntities) {
            level.defaultPortrait.enabled = !isAvatarShown;
            level.portrait.enabled = isAvatarShown;
        }
        refreshAvatarHandler(isAvatarShown);
    }

    protected void RefreshPortraitImage(Texture texture) {
        // The sprite spans the whole texture with a centred pivot and is shared by every level's
        // portrait image.
        var sprite = Sprite.Create(texture as Texture2D, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f,0.5f));
        // Writing the PNG makes a texture delivered by the loader the stored avatar that later
        // Open, RefreshAvatarImage and EnableMenuButtons calls test for.
        File.WriteAllBytes(AvatarImageFilepath, (texture as Texture2D).EncodeToPNG());
        foreach (var level in scoreLevelEntities) {
            level.portrait.sprite = sprite;
            ResizeLevelEntity(level.portrait.GetComponent<RectTransform>(), texture);
        }
    }

    /// <summary>
    /// Keeps the rect's height and sets its width to match the texture's aspect ratio. For example,
    /// a height of 200 with a 300x400 texture gives a width of 200 * 300 / 400 = 150.
    /// </summary>
    protected void ResizeLevelEntity(RectTransform rect, Texture texture) {
        var size = rect.sizeDelta;
        size.x = size.y * texture.width / texture.height;
        rect.sizeDelta = size;
    }

    /// <summary>
    /// One score band on the result screen, together with the portrait images and ranking group
    /// that belong to it; BindResultData checks its range.
    /// </summary>
    [Serializable]
    protected struct ScoreLevelEntity {
        [HideInInspector]
        public int id;
        [Tooltip("The title key of this level to look up translation.")]
        public string title;
        [Tooltip("The minimum score (inclusive) of this level.")]
        public ulong minimum;
        [Tooltip("The maximum score (exclusive) of this level.")]
        public ulong maximum;
        [Tooltip("The placeholder of player's portrait.")]
        public Image portrait;
        [Tooltip("The placeholder of default portrait.")]
        public Image defaultPortrait;
        [Tooltip("The ranking group when player fit into this level.")]
        public GameObject ranking;
    }
}
