/*
 * Drives one score-menu slot that holds several typed buttons. Show stores a click handler and a
 * label and shows the slot, and UpdateButtonType leaves only the buttons of the requested type
 * active and wired to that handler. Enable, Disable and the icon methods act on every button. The
 * lightening effect hides the icons while its animation plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreMenuButton : MonoBehaviour {
	[System.Serializable]
	protected struct ButtonProperties {
		public ScoreMenuRenderer.MenuButton type;
		public Button button;
		public Image icon;
	}

	[SerializeField] protected Text buttonText;
	[SerializeField] protected Text lighteningEffectText;
	[SerializeField] protected Animator lighteningEffectAnimator;
	[SerializeField] protected ButtonProperties[] buttons;

	protected ScoreMenuRenderer.MenuButtonHandler handler;

	public void Show(string text, ScoreMenuRenderer.MenuButton type, ScoreMenuRenderer.MenuButtonHandler handler) {
		this.handler = handler;
		buttonText.text = text;
		gameObject.SetActive(true);
		lighteningEffectAnimator.gameObject.SetActive(false);
		UpdateButtonType(type);
	}

	public void Enable() {
		foreach(var properties in buttons) {
			properties.button.interactable = true;
			// Layer 1 of each button's Animator is turned fully on here and off in Disable,
			// together with interactable.
			properties.button.GetComponent<Animator>().SetLayerWeight(1, 1.0f);
		}
	}

	public void Disable() {
		foreach(var properties in buttons) {
			properties.button.interactable = false;
			properties.button.GetComponent<Animator>().SetLayerWeight(1, 0.0f);
		}
	}

	public void ShowButtonIcon() {
		foreach(var properties in buttons) {
			properties.icon.enabled = true;
		}
	}

	public void HideButtonIcon() {
		foreach(var properties in buttons) {
			properties.icon.enabled = false;
		}
	}

	public void UpdateButtonText(string text) {
		buttonText.text = text;
	}

	public void UpdateButtonType(ScoreMenuRenderer.MenuButton type) {
		foreach(var properties in buttons) {
			properties.button.onClick.RemoveAllListeners();
			properties.button.gameObject.SetActive(false);
		}

		foreach(var properties in buttons) {
			if(type == properties.type) {
				// The lambda reads the handler field at click time, so a later Show with a new
				// handler takes effect without rewiring.
				properties.button.onClick.AddListener(() => {
					handler();
				});
				properties.button.gameObject.SetActive(true);
			}
		}
	}

	public void ShowLighteningEffect(string amount) {
		// Hides the icons and shows the amount, waits for the effect's Animator, then shows the
		// icons again.
		StartCoroutine(Coroutine.Chain(this,
			Coroutine.Do(() => {
				HideButtonIcon();
				lighteningEffectText.text = amount;
				lighteningEffectAnimator.gameObject.SetActive(true);
			}),
			Coroutine.WaitForAnimator(lighteningEffectAnimator),
			Coroutine.Do(() => {
				ShowButtonIcon();
			})
		));
	}
}
