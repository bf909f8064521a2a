/*
 * Drives a full-screen background made of four sprite renderers, a current background and
 * foreground pair plus a forward pair, and plays Animator states named by serialized strings.
 * Setup stores the created renderer in a static Instance, and every other public method works
 * through that Instance, so Setup must run before any of them. Change swaps the current pair and
 * empties the forward pair. PlayForwardAnimation first copies the current pair into the forward
 * pair and then plays its state from the start.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Background")]
public class BackgroundViewRenderer : GameInterfaceRenderer<BackgroundViewRenderer>
{
	protected static BackgroundViewRenderer Instance;

	[SerializeField]
	protected SpriteRenderer backgroundSpriteRenderer;
	[SerializeField]
	protected Sprite defaultBackgroundSprite;
	[SerializeField]
	protected SpriteRenderer foregroundSpriteRenderer;
	[SerializeField]
	protected SpriteRenderer forwardBackgroundSpriteRenderer;
	[SerializeField]
	protected SpriteRenderer forwardForegroundSpriteRenderer;

	[SerializeField]
	protected string onBackgroundAnimation;
	[SerializeField]
	protected string onForwardAnimation;
	[SerializeField]
	protected string onIdleAnimation;

	public void Setup(GameObject parent = null, Camera camera = null)
	{
		Instance = Create(parent, camera);

		Instance.Open(Instance);
		Instance.Show();
	}

	public void Change(Sprite background, Sprite foreground)
	{
		Instance.backgroundSpriteRenderer.sprite = background;
		Instance.foregroundSpriteRenderer.sprite = foreground;

		Instance.forwardBackgroundSpriteRenderer.sprite = null;
		Instance.forwardForegroundSpriteRenderer.sprite = null;
	}

	/// <summary>
	/// time is the normalized start time on layer 0, so 0.5 starts the idle state halfway through.
	/// </summary>
	public void PlayIdleAnimation(float time = 0f)
	{
		Instance.GetComponent<Animator>().Play(Instance.onIdleAnimation, 0, time);
	}

	public void PlayBackgroundAnimation()
	{
		Instance.GetComponent<Animator>().Play(Instance.onBackgroundAnimation, 0, 0f);
	}

	public void PlayForwardAnimation()
	{
		Instance.forwardBackgroundSpriteRenderer.sprite = Instance.backgroundSpriteRenderer.sprite;
		Instance.forwardForegroundSpriteRenderer.sprite = Instance.foregroundSpriteRenderer.sprite;

		Instance.GetComponent<Animator>().Play(Instance.onForwardAnimation, 0, 0f);
	}

	protected override BackgroundViewRenderer Initialize()
	{
		backgroundSpriteRenderer.sprite = defaultBackgroundSprite;
		foregroundSpriteRenderer.sprite = null;
		forwardBackgroundSpriteRenderer.sprite = null;
		forwardForegroundSpriteRenderer.sprite = null;

		return this;
	}
}
