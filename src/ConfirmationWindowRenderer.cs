/*
 * Creates a confirmation modal and fills it for one Content value. The title and message come from
 * dialog text keys picked per value, with the error keys for Unknown. The confirm handler is bound
 * to the confirm button, and the cancel handler to both the cancel button and the mask, so tapping
 * outside also cancels. Setup fills the new instance returned by Create rather than the object it
 * is called on.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Window")]
public class ConfirmationWindowRenderer : ModalWindowRenderer
{
	public enum Content
	{
		Unknown,
		Abandon,
		NoCameraPermission,
		Purchase,
		Reminder,
		Quit,
		LostTeam
	}

	public ConfirmationWindowRenderer Setup(Content content, ConfirmButtonHandler confirmButtonHandler, CancelButtonHandler cancelButtonHandler, GameObject parent = null, Camera camera = null)
	{

		var instance = Create(parent, camera) as ConfirmationWindowRenderer;

		instance.titleText.text = Settings<LocaleSettings>.Instance.GetDialogText(
			Switch.On(content)
				.Case(Content.Abandon).Then("modalAbandonTitle")
				.Case(Content.NoCameraPermission).Then("modalCameraPermissionTitle")
				.Case(Content.Purchase).Then("modalPurchaseTitle")
				.Case(Content.Reminder).Then("modalReminderTitle")
				.Case(Content.Quit).Then("modalQuitTitle")
				.Case(Content.LostTeam).Then("modelLostTeamTitle")
				.Default("modalErrorTitle")
		);

		instance.messageText.text = Settings<LocaleSettings>.Instance.GetDialogText(
			Switch.On(content)
				.Case(Content.Abandon).Then("modalAbandonMessage")
				.Case(Content.NoCameraPermission).Then("modalCameraPermissionMessage")
				.Case(Content.Purchase).Then("modalPurchaseMessage")
				.Case(Content.Reminder).Then("modalReminderMessage")
				.Case(Content.Quit).Then("modalQuitMessage")
				.Case(Content.LostTeam).Then("modelLostTeamMessage")
				.Default("modalErrorMessage")
		);

		instance.confirmButton.onClick.AddListener(() =>
			{
				confirmButtonHandler();
			});

		instance.cancelButton.onClick.AddListener(() =>
			{
				cancelButtonHandler();
			});

		instance.mask.onClick.AddListener(() =>
			{
				cancelButtonHandler();
			});

		return instance;
	}

	public ConfirmationWindowRenderer Setup(Content content, ConfirmButtonHandler confirmButtonHandler, GameObject parent = null, Camera camera = null)
	{
		// Without a cancel handler, Delegate.Empty is bound to both the cancel button and the
		// mask.
		return Setup(content, confirmButtonHandler, Delegate.Empty, parent, camera);
	}
}
