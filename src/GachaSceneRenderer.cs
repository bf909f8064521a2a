/*
 * Runs the gacha draw screen: Open enables the close, confirm and shop buttons and shows the
 * price, each Bind method attaches one handler, and Unbind disables and clears them. Play starts
 * the draw animation and hands a coroutine a chain of steps that sets the drawn planet sprite,
 * waits on the Animator and then calls the handler.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Gacha")]
public class GachaSceneRenderer : GameInterfaceRenderer<GachaSceneRenderer>
{
	public delegate void CloseButtonHandler();
	public delegate void ConfirmButtonHandler();
	public delegate void DrawPlayedHandler();
	public delegate void ShopButtonHandler();

	[SerializeField]
	protected Button closeButton;
	[SerializeField]
	protected Button confirmButton;
	[SerializeField]
	protected SpriteRenderer planetRenderer;
	[SerializeField]
	protected Text priceText;
	[SerializeField]
	protected Button shopButton;

	[SerializeField]
	protected string gachaStartAnimation;

	public void Open(ulong price)
	{
		closeButton.interactable = true;
		confirmButton.interactable = true;
		shopButton.interactable = true;
		// Shown as a plain integer, so 1500 displays as 1500 with no grouping.
		priceText.text = price.ToString();
		Open(this);
	}

	public void Close()
	{
		Close(this);
	}

	/// <summary>
	/// Disables the buttons and removes their listeners, so binding them again adds no second
	/// handler.
	/// </summary>
	public void Unbind()
	{
		closeButton.interactable = false;
		confirmButton.interactable = false;
		shopButton.interactable = false;

		closeButton.onClick.RemoveAllListeners();
		confirmButton.onClick.RemoveAllListeners();
		shopButton.onClick.RemoveAllListeners();
	}

	public void BindCloseHandler(CloseButtonHandler handler)
	{
		closeButton.onClick.AddListener(() =>
		{
			handler();
		});
	}

	public void BindConfirmHandler(ConfirmButtonHandler handler)
	{
		confirmButton.onClick.AddListener(() =>
		{
			handler();
		});
	}

	public void BindShopHandler(ShopButtonHandler handler)
	{
		shopButton.onClick.AddListener(() =>
		{
			handler();
		});
	}

	public void Play(Sprite planet, DrawPlayedHandler handler)
	{
		var animator = GetComponent<Animator>();

		// The animation starts before the chain, so the wait step is given an Animator already
		// playing gachaStartAnimation.
		animator.Play(gachaStartAnimation);

		StartCoroutine(
			Coroutine.Chain(
				this,
				Coroutine.Do(() =>
				{
					planetRenderer.sprite = planet;
				}),
				Coroutine.WaitForAnimator(animator),
				Coroutine.Do(() =>
				{
					handler();
				})
			)
		);
	}
}
