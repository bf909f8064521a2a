/*
 * Drives the home screen's interface. Open fills the localized labels, shows or hides buttons and
 * new-dot markers, registers the screen through the base Open(this) and starts the entry
 * animation, while Close waits for the exit animation before calling the base Close. Callers
 * attach behaviour with the Bind*Handler methods and remove it with Unbind. A team character must
 * go through RenderTeamCharacter first, because BindTeamHandler and the enable and disable methods
 * use the ClickEvent it stores for each color. ShowLighteningEffect swaps a button for an animated
 * effect for a while and then puts the button back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Animator))]
[Resource("Prefabs", "UI", "UI_Home")]
[DisallowMultipleComponent]
public class MainSceneRenderer : GameInterfaceRenderer<MainSceneRenderer> {
	/// <summary>
	/// Pairs a unit color with the marker object that Open shows or hides by looking the color up
	/// in its states dictionary.
	/// </summary>
	[System.Serializable]
	protected struct NewDotMapping {
		public UnitColor color;
		public GameObject obj;
	}

	public enum LighteningEffectButton {
		Gift,
		Ranking,
		Setting,
	}

	public delegate void GachaButtonHandler();

	public delegate void GiftButtonHandler();

	public delegate void PlayButtonHandler();

	public delegate void RankingButtonHandler();

	public delegate void SettingButtonHandler();

	public delegate void SkillButtonHandler();

	public delegate void TeamButtonHandler(GameObject obj);

	[SerializeField]
	protected Button gachaButton;

	[SerializeField]
	protected Text gachaText;

	[SerializeField]
	protected GameObject gachaTimesObject;

	[SerializeField]
	protected Text gachaTimesText;

	[SerializeField]
	protected Button giftButton;

	[SerializeField]
	protected Text giftText;

	[SerializeField]
	protected Text giftEffectText;

	[SerializeField]
	protected Animator giftEffectAnimator;

	[SerializeField]
	protected string onInAnimation;

	[SerializeField]
	protected string onOutAnimation;

	[SerializeField]
	protected Button playButton;

	[SerializeField]
	protected Button rankingButton;

	[SerializeField]
	protected Text rankingEffectText;

	[SerializeField]
	protected Animator rankingEffectAnimator;

	[SerializeField]
	protected Text rankingText;

	[SerializeField]
	protected Button settingButton;

	[SerializeField]
	protected Text settingText;

	[SerializeField]
	protected Text settingEffectText;

	[SerializeField]
	protected Animator settingEffectAnimator;

	[SerializeField]
	protected Button skillButton;

	[SerializeField]
	protected Image skillImage;

	[SerializeField]
	protected GameObject tutorialFingerPrefab;

	[SerializeField]
	protected NewDotMapping[] newDotMappings;

	[SerializeField]
	protected GameObject[] hiddenGameObjects;

	/// <summary>
	/// Holds one ClickEvent per color, added by RenderTeamCharacter. Dictionary.Add throws on a
	/// color that is already present, so a color can only be rendered again after Unbind clears the
	/// dictionary.
	/// </summary>
	protected Dictionary<UnitColor, ClickEvent> teamClickEvents;

	/// <summary>
	/// Whether each button hidden by a running lightening effect was shown before it.
	/// </summary>
	protected Dictionary<Button, bool> lighteningEffectButtonStates;

	/// <summary>
	/// Every color in newDotMappings must be a key of states, or the indexer throws
	/// KeyNotFoundException. showLowerButtons controls ranking and setting together. Each call with
	/// showTutorialFinger set instantiates one more finger under the play button.
	/// </summary>
	public void Open(bool animation, bool showTutorialFinger, bool showGachaButton, bool showGiftButton, bool showLowerButtons, IDictionary<UnitColor, bool> states) {
		gachaText.text = Settings<LocaleSettings>.Instance.MenuGachaText;
		giftText.text = Settings<LocaleSettings>.Instance.MenuGiftText;
		rankingText.text = Settings<LocaleSettings>.Instance.MenuRankingText;
		settingText.text = Settings<LocaleSettings>.Instance.MenuSettingText;

		gachaButton.gameObject.SetActive(showGachaButton);
		giftButton.gameObject.SetActive(showGiftButton);
		rankingButton.gameObject.SetActive(showLowerButtons);
		settingButton.gameObject.SetActive(showLowerButtons);
		if (showTutorialFinger) {
			var finger = Instantiate(tutorialFingerPrefab);
			finger.transform.SetParent(playButton.transform, false);
		}
		foreach (var mapping in newDotMappings)
			mapping.obj.SetActive(states[mapping.color]);
		foreach (var hiddenGameObject in hiddenGameObjects)
			hiddenGameObject.SetActive(false);

		Open(this);

		// Normalized time 0 plays the entry animation from its start, and time 1 jumps to its last
		// frame, so the screen appears already in place.
		if (animation) {
			GetComponent<Animator>().Play(onInAnimation, 0, 0f);
		}
		else {
			GetComponent<Animator>().Play(onInAnimation, 0, 1f);
		}
	}

	/// <summary>
	/// Close(this) is chained after WaitForAnimator, so the screen stays registered while the exit
	/// animation plays.
	/// </summary>
	public void Close() {
		var animator = GetComponent<Animator>();
		StartCoroutine(Coroutine.Chain(
			this,
			Coroutine.Do(() => animator.Play(onOutAnimation)),
			Coroutine.WaitForAnimator(animator),
			Coroutine.Do(() => Close(this))
		));
	}

	public void Unbind() {
		// Destroys the ClickEvent components and forgets them, so the same colors can be added
		// again.
		foreach (var pair in teamClickEvents) {
			Destroy(pair.Value);
		}
		teamClickEvents.Clear();

		gachaButton.onClick.RemoveAllListeners();
		giftButton.onClick.RemoveAllListeners();
		playButton.onClick.RemoveAllListeners();
		rankingButton.onClick.RemoveAllListeners();
		settingButton.onClick.RemoveAllListeners();
		skillButton.onClick.RemoveAllListeners();
	}

	protected override MainSceneRenderer Initialize() {
	    teamClickEvents = new Dictionary<UnitColor, ClickEvent>();
		lighteningEffectButtonStates = new Dictionary<Button, bool>();

		return this;
	}

	/// <summary>
	/// Each Bind call adds one more listener rather than replacing the earlier one, so binding
	/// twice runs the handler twice per click until Unbind.
	/// </summary>
	public void BindGachaHandler(GachaButtonHandler handler) {
		gachaButton.onClick.AddListener(() => handler());
	}

	public void BindGiftHandler(GiftButtonHandler handler) {
		giftButton.onClick.AddListener(() => handler());
	}

	public void BindPlayHandler(PlayButtonHandler handler) {
		playButton.onClick.AddListener(() => handler());
	}

	public void BindRankingHandler(RankingButtonHandler handler) {
		rankingButton.onClick.AddListener(() => handler());
	}

	public void BindSettingHandler(SettingButtonHandler handler) {
		settingButton.onClick.AddListener(() => handler());
	}

	public void BindSkillHandler(SkillButtonHandler handler) {
		skillButton.onClick.AddListener(() => handler());
	}

	public void BindTeamHandler(UnitColor color, TeamButtonHandler handler) {
		// Throws KeyNotFoundException unless RenderTeamCharacter was called for this color since
		// the last Unbind. Each call adds another subscriber.
		teamClickEvents[color].MouseUpEvent += (GameObject obj) => handler(obj);
	}

	/// <summary>
	/// A null sprite hides the whole skill button and leaves the old image unchanged.
	/// </summary>
	public void SetSkillSprite(Sprite sprite) {
		if (sprite != null) {
			skillImage.sprite = sprite;
			skillButton.gameObject.SetActive(true);
		}
		else {
			skillButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Zero hides the counter. For example, 3 shows "3" and makes the counter visible.
	/// </summary>
	public void SetGachaTimes(ulong times) {
		gachaTimesText.text = times.ToString();
		gachaTimesObject.SetActive(times != 0);
	}

	public void SetGiftText(string text) {
		giftText.text = text;
	}

	/// <summary>
	/// The box is 2.5 high with a vertical offset of 1, so it spans from -0.25 to 2.25 in the
	/// character's local units, covering mostly the space above its origin.
	/// </summary>
	public void RenderTeamCharacter(UnitColor color, GameObject character) {
		var clickEvent = character.AddComponent<ClickEvent>();
		var collider = character.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(1.75f, 2.5f);
		collider.offset = new Vector2(0, 1f);
		teamClickEvents.Add(color, clickEvent);
	}

	/// <summary>
	/// Layer 1 of each button's Animator goes to full weight here and to zero in DisableAllButtons.
	/// The skill button only has its interactable flag changed. The team ClickEvents follow the
	/// same state.
	/// </summary>
	public void EnableAllButtons() {
		gachaButton.interactable = true;
		giftButton.interactable = true;
		playButton.interactable = true;
		rankingButton.interactable = true;
		settingButton.interactable = true;
		skillButton.interactable = true;
		gachaButton.GetComponent<Animator>().SetLayerWeight(1, 1f);
		giftButton.GetComponent<Animator>().SetLayerWeight(1, 1f);
		playButton.GetComponent<Animator>().SetLayerWeight(1, 1f);
		rankingButton.GetComponent<Animator>().SetLayerWeight(1, 1f);
		settingButton.GetComponent<Animator>().SetLayerWeight(1, 1f);

		foreach (var pair in teamClickEvents) {
			pair.Value.interactable = true;
		}
	}
	public void DisableAllButtons() {
		gachaButton.interactable = false;
		giftButton.interactable = false;
		playButton.interactable = false;
		rankingButton.interactable = false;
		settingButton.interactable = false;
		skillButton.interactable = false;
		gachaButton.GetComponent<Animator>().SetLayerWeight(1, 0f);
		giftButton.GetComponent<Animator>().SetLayerWeight(1, 0f);
		playButton.GetComponent<Animator>().SetLayerWeight(1, 0f);
		rankingButton.GetComponent<Animator>().SetLayerWeight(1, 0f);
		settingButton.GetComponent<Animator>().SetLayerWeight(1, 0f);

		foreach (var pair in teamClickEvents) {
			pair.Value.interactable = false;
		}
	}
	public void EnableGachaButton() {
		gachaButton.interactable = true;
		gachaButton.GetComponent<Animator>().SetLayerWeight(1, 1f);
	}
	public void DisableGachaButton() {
		gachaButton.interactable = false;
		gachaButton.GetComponent<Animator>().SetLayerWeight(1, 0f);
	}
	public void EnableGiftButton() {
		giftButton.interactable = true;
		giftButton.GetComponent<Animator>().SetLayerWeight(1, 1f);
	}
	public void DisableGiftButton() {
		giftButton.interactable = false;
		giftButton.GetComponent<Animator>().SetLayerWeight(1, 0f);
	}

	/// <summary>
	/// Sets five button animators to the same time so their animations stay in step. The skill
	/// button is not included.
	/// </summary>
	public void Synchronize(double time) {
		gachaButton.GetComponent<Animator>().SetTime(time);
		giftButton.GetComponent<Animator>().SetTime(time);
		playButton.GetComponent<Animator>().SetTime(time);
		rankingButton.GetComponent<Animator>().SetTime(time);
		settingButton.GetComponent<Animator>().SetTime(time);
	}

	/// <summary>
	/// A target that matches no case falls back to the gift text, button and animator through
	/// Default. The button is hidden while the effect shows amount, and it gets its recorded state
	/// back once the effect's animator finishes.
	/// </summary>
	public void ShowLighteningEffect(LighteningEffectButton target, string amount) {
		var text = Switch.On(target)
			.Case(LighteningEffectButton.Gift).Then<Text>(giftEffectText)
			.Case(LighteningEffectButton.Ranking).Then(rankingEffectText)
			.Case(LighteningEffectButton.Setting).Then(settingEffectText)
			.Default(giftEffectText);

		var button = Switch.On(target)
			.Case(LighteningEffectButton.Gift).Then<Button>(giftButton)
			.Case(LighteningEffectButton.Ranking).Then(rankingButton)
			.Case(LighteningEffectButton.Setting).Then(settingButton)
			.Default(giftButton);

		var animator = Switch.On(target)
			.Case(LighteningEffectButton.Gift).Then<Animator>(giftEffectAnimator)
			.Case(LighteningEffectButton.Ranking).Then(rankingEffectAnimator)
			.Case(LighteningEffectButton.Setting).Then(settingEffectAnimator)
			.Default(giftEffectAnimator);

		// Read before hiding, so the button returns to its earlier state rather than always
		// reappearing. While an earlier effect still hides it, that effect's reading is kept.
		if (!lighteningEffectButtonStates.ContainsKey(button)) {
			lighteningEffectButtonStates[button] = button.gameObject.activeInHierarchy;
		}
		var isActive = lighteningEffectButtonStates[button];

		StartCoroutine(Coroutine.Chain(
			this,
			Coroutine.Do(() => {
				button.gameObject.SetActive(false);
				text.text = amount;
				animator.gameObject.SetActive(true);
			}),
			Coroutine.WaitForAnimator(animator),
			Coroutine.Do(() => {
				// Removing the entry lets the next effect read the button's visibility fresh.
				lighteningEffectButtonStates.Remove(button);
				button.gameObject.SetActive(isActive);
				animator.gameObject.SetActive(false);
			})
		));
	}
}
