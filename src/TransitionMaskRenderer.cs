/*
 * Keeps one static transition mask whose Animator plays an in or out animation. Setup creates the
 * mask, shows it and plays the out animation straight away. Open and Close return the Animator so
 * callers can wait on it.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[ResourceAttribute("Prefabs", "UI", "UI_Mask")]
[RequireComponent(typeof(Animator))]
public class TransitionMaskRenderer : GameInterfaceRenderer<TransitionMaskRenderer> {

	protected static TransitionMaskRenderer Instance;
	[SerializeField]
	protected string	onInAnimation;

	[SerializeField]
	protected string	onOutAnimation;

	public TransitionMaskRenderer()
    {
    }

	public void Setup(GameObject parent = null, Camera camera = null)
    {
        Instance = Create(parent, camera);
		Instance.Show ();
		Instance.Close ();

    }
	//only for battle scene
	public Animator Open()
	{
        // Reads the Animator from Instance, so Setup must run before Open or Close.
        Animator anime = Instance.GetComponent<Animator> ();

        anime.Play(Instance.onInAnimation);
        return anime;
	}

	public Animator Close()
	{
        Animator anime = Instance.GetComponent<Animator> ();
        anime.Play(Instance.onOutAnimation);
        return anime;
	}
}
