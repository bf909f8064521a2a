// Game class missing from the source, written from its callers: the tutorial window.

using System;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial window: shows the page for where it is opened (the battle or the character view) and
/// closes on its close button.
/// </summary>
[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Tutorial")]
public class TutorialWindowRenderer : GameInterfaceRenderer<TutorialWindowRenderer>
{
	/// <summary>
	/// Where the tutorial is opened, each with its own page.
	/// </summary>
	public enum Position
	{
		/// <summary>The battle: how to play the puzzle.</summary>
		Battle,
		/// <summary>The character (team) view.</summary>
		Character,
	}

	[Serializable]
	protected struct PositionMapping
	{
		/// <summary>Where the page is shown.</summary>
		public Position position;
		/// <summary>The page.</summary>
		public GameObject page;
	}

	[SerializeField]
	protected PositionMapping[] positionMappings;
	[SerializeField]
	protected Button closeButton;

	/// <summary>
	/// Shows the page of the position, hides the others, and opens the window.
	/// </summary>
	public void Open(Position position)
	{
		foreach (var mapping in positionMappings)
		{
			mapping.page.SetActive(mapping.position == position);
		}

		closeButton.onClick.AddListener(() => Close());
		closeButton.interactable = true;

		Open(this);
	}

	/// <summary>
	/// Closes and destroys the window; its close button stops answering.
	/// </summary>
	public void Close()
	{
		closeButton.interactable = false;
		closeButton.onClick.RemoveAllListeners();

		Close(this);
	}
}
