/*
 * Applies visual changes to block objects passed in by the caller, handing movement, layering,
 * resets and special forms to the PlanetMover, PlanetRenderer and Animator on each block. Only
 * ReplaceSprite and Destroy act on this component's own object.
 */
using UnityEngine;

public class BlockController : MonoBehaviour
{
	private static readonly string LIGHTENING = "Lightening";

	private Sprite replacementSprite;

	private SpriteRenderer image;

	protected void Awake()
	{
		this.image = GetComponent<SpriteRenderer>();
	}

	public void ReplaceSprite()
	{
		// A pending replacement is applied once and then cleared, so later calls do nothing until
		// a new one is set.
		if (this.replacementSprite) {
			this.image.sprite = this.replacementSprite;
			this.replacementSprite = null;
		}
	}

	public void Destroy()
	{
		Destroy(this.gameObject);
	}

	public void Move(GameObject block, Vector3 target)
	{
		PlanetMover mover = block.GetComponent<PlanetMover>();
		mover.Move(target);
		mover.enabled = true;
	}

	public void BringToFront(GameObject block)
	{
		PlanetRenderer renderer = block.GetComponent<PlanetRenderer>();
		renderer.ChangeLayer("UIFx");
	}

	public void Reset(GameObject block)
	{
		// The lightening marker is removed before the renderer reset, so a reset block carries
		// none.
		this.RemoveLightening(block);
		PlanetRenderer renderer = block.GetComponent<PlanetRenderer>();
		renderer.Reset();
	}

	public bool RemoveLightening(GameObject block)
	{
		// The marker is found as a direct child named by LIGHTENING. The return value tells
		// whether one existed and was destroyed.
		Transform child = block.transform.Find(LIGHTENING);
		if (null != child) {
			GameObject.Destroy(child.gameObject);
			return true;
		}
		return false;
	}

	public void ToSpecial(GameObject block, GameObject prefab, float time)
	{
		PlanetRenderer renderer = block.GetComponent<PlanetRenderer>();
		renderer.ToSpecial(prefab, time);
	}

	public void PlayAnimation(GameObject block, BlockState state, float time = 0)
	{
		Animator anim = block.GetComponent<Animator>();
		anim.Play(state.ToString(), 0, time);
	}
}
