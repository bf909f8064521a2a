/*
 * Creates a Facebook login modal with a title, a bonus or plain message chosen by isShowBonus, and
 * the login sprite from locale settings, binding only the confirm handler.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Window")]
public class FacebookWindowRenderer : ModalWindowRenderer
{
	[SerializeField]
	protected Image facebookButtonImage;

	public FacebookWindowRenderer Setup(bool isShowBonus, ConfirmButtonHandler confirmButtonHandler, GameObject parent = null, Camera camera = null)
	{
		var facebookSp = Settings<LocaleSettings>.Instance.SettingFacebookLogin;

		var instance = Create(parent, camera) as FacebookWindowRenderer;

		if(isShowBonus == true)
			instance.messageText.text = Settings<LocaleSettings>.Instance.GetDialogText("modalFacebookBonus");
		else
			instance.messageText.text = Settings<LocaleSettings>.Instance.GetDialogText("modalFacebookMessage");
			
		instance.titleText.text = Settings<LocaleSettings>.Instance.GetDialogText("modalFacebookTitle");
		
		instance.facebookButtonImage.sprite = facebookSp;

		instance.confirmButton.onClick.AddListener(() =>
			{
				confirmButtonHandler();
			});

		return instance;
	}

	public void Cancel()
	{
		// Fires whatever listeners the cancel button already has, as a click would; this Setup
		// adds none.
		cancelButton.onClick.Invoke();
	}
}
