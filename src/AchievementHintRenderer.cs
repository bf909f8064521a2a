/*
 * Shows a hint panel with the localized "achievementHintText", the background sprite and the
 * listed objects hidden. If no hint is running, it plays the in, idle and out animations one after
 * another, waiting on the Animator between steps, and then closes. A static flag shared by every
 * instance makes a second Open during a running sequence close the renderer instead of starting
 * another.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
[Resource("Prefabs", "UI", "UI_Hint")]
[DisallowMultipleComponent]
public class AchievementHintRenderer : GameInterfaceRenderer<AchievementHintRenderer>
{
	/// <summary>
	/// Static, so one flag covers all instances. It is set when the chain starts and cleared after
	/// Close(this), so it is true only while a sequence runs.
	/// </summary>
	static bool IsHintShown = false;

	[SerializeField]
	protected Sprite background;

	[SerializeField]
	protected string onIdleAnimation;

	[SerializeField]
	protected string onInAnimation;

	[SerializeField]
	protected string onOutAnimation;

	[SerializeField]
	protected Text text;

	[SerializeField]
	protected Image image;

	[SerializeField]
	protected GameObject[] hiddenGameObjects;

	public void Open()
	{
		text.text = Settings<LocaleSettings>.Instance.GetDialogText("achievementHintText");
		image.sprite = background;
		text.gameObject.SetActive(true);
		image.gameObject.SetActive(true);
		foreach (var hiddenGameObject in hiddenGameObjects) {
			hiddenGameObject.SetActive(false);
		}
		if (!IsHintShown) {
			var animator = GetComponent<Animator>();
			Show();
			StartCoroutine(
					Coroutine.Chain(this,
							Coroutine.Do(() => {
									IsHintShown = true;
									Open(this);
									animator.Play(onInAnimation);
								}),
							Coroutine.WaitForAnimator(animator),
							Coroutine.Do(() => animator.Play(onIdleAnimation)),
							Coroutine.WaitForAnimator(animator),
							Coroutine.Do(() => animator.Play(onOutAnimation)),
							Coroutine.WaitForAnimator(animator),
							Coroutine.Do(() => {
									Close(this);
									IsHintShown = false;
								})));
		} else {
			Close(this);
		}
	}
}
