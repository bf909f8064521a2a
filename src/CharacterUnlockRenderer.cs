/*
 * Runs the character unlock screen. Show hides the listed objects, plays every grid cell's unlock
 * animation, locks and resizes the scroll view, tints the scene and fills the stats panel with the
 * new and previous level. Open wires the confirm button to Skip, which only sets a flag that
 * callers read through IsPerformanceSkipped, and Close unwires it. Rendering and clearing the
 * model are handed to the GachaViewRenderer on the same object.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GachaViewRenderer))]
[RequireComponent(typeof(CharacterSceneView))]
[RequireComponent(typeof(CharacterStatsView))]
[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Character")]
public class CharacterUnlockRenderer : GameInterfaceRenderer<CharacterUnlockRenderer>
{
	public delegate void ConfirmButtonHandler();

	[SerializeField]
	protected Button confirmButton;
	[SerializeField]
	protected FixableSnapScrollview fixableSnapScrollview;
	[SerializeField]
	protected GameObject[] hiddenGameObjects;
	[SerializeField]
	protected CharacterSceneView characterSceneView;
	[SerializeField]
	protected CharacterStatsView characterStatsView;

	protected bool skipped;

	public bool IsPerformanceSkipped {
		get {
			return skipped;
		}
	}

	public void Open()
	{
		confirmButton.gameObject.SetActive(true);
		// Each Open adds one more listener and only Close removes them, so opening twice without a
		// Close adds two.
		confirmButton.onClick.AddListener(() =>
			{
				Skip();
			});
		confirmButton.interactable = true;

		Open(this);
	}

	public void Close()
	{
		confirmButton.interactable = false;
		confirmButton.onClick.RemoveAllListeners();

		Close(this);
	}

	public void Show(CharacterModel model, int previousLevel)
	{
		// Hide containers.
		var characterGridRenderers = GetComponentsInChildren<CharacterGridRenderer>(true);

		foreach (var hiddenGameObject in hiddenGameObjects)
		{
			hiddenGameObject.SetActive(false);
		}

		// Enable Unlock Animation for character planet.
		foreach (var renderer in characterGridRenderers)
		{
			// The list was fetched with includeInactive true, so hidden cells also play the unlock
			// animation.
			renderer.PlayUnlockAnimation();
		}

		// Unlock container size.
		skipped = false;

		fixableSnapScrollview.Lock(true);
		fixableSnapScrollview.Resize();

		// Change sceneview background.
		characterSceneView.SetViewColor(model.Color);
		characterSceneView.HideWormholeObject();

		// Change character stats information.
		characterStatsView.Show(
			model.Name, model.Level, previousLevel,
			LocaleSettings.Format(Settings<LocaleSettings>.Instance.LocaleLevelFormat, new Dictionary<string, string> { { "$level", model.Level.ToString() } }),
			LocaleSettings.Format(Settings<LocaleSettings>.Instance.LocaleLevelFormat, new Dictionary<string, string> { { "$level", previousLevel.ToString() } })
		);
	}

	public void Skip()
	{
		skipped = true;
	}

	public void RenderCharacterModel(CharacterModel model)
	{
		// RequireComponent guarantees that this GachaViewRenderer exists on the same object.
		GetComponent<GachaViewRenderer>().RenderCharacterModel(model);
	}

	public void ClearCharacterModel()
	{
		GetComponent<GachaViewRenderer>().Clear();
	}

	protected override CharacterUnlockRenderer Initialize()
	{
		skipped = false;

		return this;
	}
}
