/*
 * Shared open and close flow for modal windows. Open first hides every entry in
 * modalWindowObjects, sets the localized labels, connects confirm (when assigned), cancel and mask
 * to CloseModalWindow, then shows modalWindowObject and registers through the base Open(this).
 * Closing plays onWindowOut, waits for the animator, hides the window objects again and only then
 * calls the base Close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Base for modal windows. Open wires cancel, confirm and mask to the animated close;
/// CloseModalWindow removes the confirm, cancel and mask listeners.
/// </summary>
public abstract class ModalWindowRenderer : GameInterfaceRenderer<ModalWindowRenderer> {
	public delegate void CancelButtonHandler();
	public delegate void ConfirmButtonHandler();

	[SerializeField]
	protected string onWindowOut;

	[SerializeField]
	protected Text titleText;

	[SerializeField]
	protected Text messageText;

	[SerializeField]
	protected Button cancelButton;

	[SerializeField]
	protected Text cancelText;

	[SerializeField]
	protected Button confirmButton;

	[SerializeField]
	protected Text confirmText;

	[SerializeField]
	protected Button mask;

	[SerializeField]
	protected GameObject modalWindowObject;

	[SerializeField]
	protected GameObject[] modalWindowObjects;

	protected ModalWindowRenderer() {
	}

	/// <summary>
	/// confirmText and confirmButton may be unassigned. cancelText, cancelButton, mask and
	/// modalWindowObject are used without checks. Each call adds its listeners again.
	/// </summary>
	public void Open() {
		CloseModalWindows();

		if (confirmText != null) {
			confirmText.text = Settings<LocaleSettings>.Instance.ElementWindowConfirm;
		}
		if (confirmButton != null) {
			confirmButton.onClick.AddListener(() => CloseModalWindow());
			confirmButton.gameObject.SetActive(true);
		}

		cancelText.text = Settings<LocaleSettings>.Instance.ElementWindowCancel;
		cancelButton.onClick.AddListener(() => CloseModalWindow());
		mask.onClick.AddListener(() => CloseModalWindow());
		cancelButton.gameObject.SetActive(true);

		modalWindowObject.SetActive(true);
		Open(this);
	}

	/// <summary>
	/// Works by invoking the cancel button's listeners. It therefore also runs any handler a
	/// subclass added to cancel, and it does nothing once those listeners have been removed.
	/// </summary>
	public void Close() {
		cancelButton.onClick.Invoke();
	}

	/// <summary>
	/// Format rewrites the text currently shown, so this must come after the title and message are
	/// set. A second call formats text that was already formatted.
	/// </summary>
	public ModalWindowRenderer Bind(IDictionary<string, string> replacements) {
		titleText.text = LocaleSettings.Format(titleText.text, replacements);
		messageText.text = LocaleSettings.Format(messageText.text, replacements);
		return this;
	}

	protected void CloseModalWindow() {
		var animator = GetComponent<Animator>();
		StartCoroutine(Coroutine.Chain(
			this,
			Coroutine.Do(() => {
				animator.Play(onWindowOut);
				// The confirm, cancel and mask listeners are removed before the animation plays,
				// so further taps cannot start a second close.
				UnbindModalHandlers();
			}),
			Coroutine.WaitForAnimator(animator),
			Coroutine.Do(() => {
				CloseModalWindows();
				Close(this);
			})
		));
	}

	protected void CloseModalWindows() {
		foreach (var windowObject in modalWindowObjects) {
			windowObject.SetActive(false);
		}
	}

	protected void UnbindModalHandlers() {
		if (confirmButton != null) {
			confirmButton.onClick.RemoveAllListeners();
		}
		cancelButton.onClick.RemoveAllListeners();
		mask.onClick.RemoveAllListeners();
	}
}
