/*
 * Drives the pause overlay. Open fills the abandon, restart and setting labels, hides
 * hiddenGameObjects, registers through the base Open(this) and plays the entry animation. Close
 * waits for the exit animation before the base Close. Button behaviour is added with the
 * Bind*Handler methods and removed all at once by Unbind.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Animator))]
[Resource("Prefabs", "UI", "UI_Home")]
[DisallowMultipleComponent]
public class PauseSceneRenderer : GameInterfaceRenderer<PauseSceneRenderer> {
	public delegate void AbandonButtonHandler();

	public delegate void CloseButtonHandler();

	public delegate void MaskButtonHandler();

	public delegate void RestartButtonHandler();

	public delegate void SettingButtonHandler();

	public delegate void SkillButtonHandler();

	[SerializeField]
	protected Button abandonButton;

	[SerializeField]
	protected Text abandonText;

	[SerializeField]
	protected Button closeButton;

	[SerializeField]
	protected Button maskButton;

	[SerializeField]
	protected string onInAnimation;

	[SerializeField]
	protected string onOutAnimation;

	[SerializeField]
	protected Button restartButton;

	[SerializeField]
	protected Text restartText;

	[SerializeField]
	protected Button settingButton;

	[SerializeField]
	protected Text settingText;

	[SerializeField]
	protected Button skillButton;

	[SerializeField]
	protected Image skillImage;

	[SerializeField]
	protected GameObject[] hiddenGameObjects;

	public void Open() {
		abandonText.text = Settings<LocaleSettings>.Instance.MenuAbandonText;
		restartText.text = Settings<LocaleSettings>.Instance.MenuRestartText;
		settingText.text = Settings<LocaleSettings>.Instance.MenuSettingText;

		foreach (var hiddenGameObject in hiddenGameObjects)
			hiddenGameObject.SetActive(false);

		Open(this);

		// No normalized time is passed here, unlike the home screen's instant-open option, so the
		// entry animation is always requested.
		GetComponent<Animator>().Play(onInAnimation);
	}

	public void Close() {
		var animator = GetComponent<Animator>();
		StartCoroutine(Coroutine.Chain(
			this,
			Coroutine.Do(() => animator.Play(onOutAnimation)),
			Coroutine.WaitForAnimator(animator),
			Coroutine.Do(() => Close(this))
		));
	}

	/// <summary>
	/// RemoveAllListeners also drops any listener added to these buttons outside the Bind methods.
	/// </summary>
	public void Unbind() {
		abandonButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
		maskButton.onClick.RemoveAllListeners();
		restartButton.onClick.RemoveAllListeners();
		settingButton.onClick.RemoveAllListeners();
		skillButton.onClick.RemoveAllListeners();
	}

	/// <summary>
	/// Each call adds another listener, so binding twice runs the handler twice per click.
	/// </summary>
	public void BindAbandonHandler(AbandonButtonHandler handler) {
		abandonButton.onClick.AddListener(() => handler());
	}

	public void BindCloseHandler(CloseButtonHandler handler) {
		closeButton.onClick.AddListener(() => handler());
	}

	public void BindMaskHandler(MaskButtonHandler handler) {
		maskButton.onClick.AddListener(() => handler());
	}

	public void BindRestartHandler(RestartButtonHandler handler) {
		restartButton.onClick.AddListener(() => handler());
	}

	public void BindSettingHandler(SettingButtonHandler handler) {
		settingButton.onClick.AddListener(() => handler());
	}

	public void BindSkillHandler(SkillButtonHandler handler) {
		skillButton.onClick.AddListener(() => handler());
	}

	/// <summary>
	/// A null sprite hides the skill button and leaves the previous image in place.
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
	/// The mask is included, so while buttons are disabled a tap outside the panel does nothing
	/// either.
	/// </summary>
	public void EnableAllButtons() {
		abandonButton.interactable = true;
		closeButton.interactable = true;
		maskButton.interactable = true;
		restartButton.interactable = true;
		settingButton.interactable = true;
		skillButton.interactable = true;
	}

	public void DisableAllButtons() {
		abandonButton.interactable = false;
		closeButton.interactable = false;
		maskButton.interactable = false;
		restartButton.interactable = false;
		settingButton.interactable = false;
		skillButton.interactable = false;
	}

	/// <summary>
	/// Only the abandon, restart and setting animators are moved to the given time. The close, mask
	/// and skill buttons keep their own timing.
	/// </summary>
	public void Synchronize(double time) {
		abandonButton.GetComponent<Animator>().SetTime(time);
		restartButton.GetComponent<Animator>().SetTime(time);
		settingButton.GetComponent<Animator>().SetTime(time);
	}
}
