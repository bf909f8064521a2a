/*
 * Builds message windows either from a Content value or from a literal title and message. A
 * Content value is mapped to dialog text keys that LocaleSettings.GetDialogText resolves, and
 * Unknown falls to the generic error keys. Every overload ends in the five-parameter string
 * overload, which creates the instance and connects the handler to both the confirm button and the
 * mask.
 */
using UnityEngine;
using UnityEngine.UI;


[Resource("Prefabs", "UI", "UI_Window")]
[DisallowMultipleComponent]
public class MessageWindowRenderer : ModalWindowRenderer {
	public enum Content {
		Unknown,
		Facebook,
		RestoreSuccess,
		RestoreFailed,
		UnexpectedStoreError,
	}

	/// <summary>
	/// RestoreSuccess and RestoreFailed share one title key and differ only in their message key.
	/// </summary>
	public MessageWindowRenderer Setup(Content content, ConfirmButtonHandler confirmButtonHandler, GameObject parent = null, Camera camera = null) {
		return Setup(
			Settings<LocaleSettings>.Instance.GetDialogText(
				Switch.On(content)
					.Case(Content.Facebook).Then<string>("modalFBErrorTitle")
					.Case(Content.RestoreSuccess).Then("modalRestoreTitle")
					.Case(Content.RestoreFailed).Then("modalRestoreTitle")
					.Case(Content.UnexpectedStoreError).Then("modalStoreTitle")
					.Default("modalErrorTitle")
			),
			Settings<LocaleSettings>.Instance.GetDialogText(
				Switch.On(content)
					.Case(Content.Facebook).Then<string>("modalFBErrorMessage")
					.Case(Content.RestoreSuccess).Then("modalRestoreSuccess")
					.Case(Content.RestoreFailed).Then("modalRestoreFailed")
					.Case(Content.UnexpectedStoreError).Then("modalStoreMessage")
					.Default("modalErrorMessage")
			),
			confirmButtonHandler,
			parent,
			camera
		);
	}

	/// <summary>
	/// An empty handler lets a caller show the window without supplying a callback.
	/// </summary>
	public MessageWindowRenderer Setup(Content content, GameObject parent = null, Camera camera = null) {
		return Setup(
			content,
			() => {},
			parent,
			camera
		);
	}

	public MessageWindowRenderer Setup(string title, string message, GameObject parent = null, Camera camera = null) {
		return Setup(
			title,
			message,
			() => {},
			parent,
			camera
		);
	}

	/// <summary>
	/// Create returns a separate MessageWindowRenderer, and all the texts and listeners are set on
	/// that instance, not on the object Setup was called on. The OK label is assigned in the
	/// OnOpenRenderer callback rather than directly here.
	/// </summary>
	public MessageWindowRenderer Setup(string title, string message, ConfirmButtonHandler confirmButtonHandler, GameObject parent = null, Camera camera = null) {
		var instance = Create(parent, camera) as MessageWindowRenderer;

		instance.OnOpenRenderer += _ => {
			instance.confirmText.text = Settings<LocaleSettings>.Instance.ElementWindowOk;
		};

		instance.titleText.text = title;
		instance.messageText.text = message;

		instance.confirmButton.onClick.AddListener(() => confirmButtonHandler());
		instance.mask.onClick.AddListener(() => confirmButtonHandler());

		return instance;
	}
}
