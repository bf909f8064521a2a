// Game class missing from the source, written from its callers: the stats panel of the character views.

using System.Collections;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stats panel of the character views on the UI_Character prefab: name, level (as text and as
/// level marks), progress to the next level (as text and as a bar), and how the character is
/// acquired. The team view shows a character as it is; the gacha and unlock views show its old
/// values first and then move to the new ones.
/// </summary>
[DisallowMultipleComponent]
public class CharacterStatsView : MonoBehaviour
{
	[SerializeField]
	protected Text nameText;
	[SerializeField]
	protected Text levelText;
	[SerializeField]
	protected Text progressText;
	[SerializeField]
	protected Text acquisitionText;
	[SerializeField]
	protected Slider progressSlider;
	[SerializeField]
	protected GameObject progressObject;
	[SerializeField]
	protected GameObject achievementObject;
	[SerializeField]
	protected GameObject[] levelObjects;
	[SerializeField]
	protected float transitionDelay = 0.5f;
	[SerializeField]
	protected float transitionTime = 0.5f;

	/// <summary>
	/// Shows a character as it is (team view). The progress part is shown only when progressShown
	/// is true (the character has a next level); the achievement mark only for a character
	/// unlocked by achievement.
	/// </summary>
	public void Show(string name, string level, string progress, string acquisition, int levelValue, float progressValue, float requirementValue, bool progressShown, bool unlockedByAchievement)
	{
		StopAllCoroutines();

		nameText.text = name;
		levelText.text = level;
		progressText.text = progress;
		acquisitionText.text = acquisition;

		ShowLevel(levelValue);
		ShowProgress(Ratio(progressValue, requirementValue));

		progressObject.SetActive(progressShown);
		achievementObject.SetActive(unlockedByAchievement);
	}

	/// <summary>
	/// Shows a drawn character (gacha view): its old level and progress first, then after
	/// transitionDelay seconds the bar moves to the new progress in transitionTime seconds (filling
	/// up and starting again on a level up) and the new values are shown. The progress part is
	/// shown while there is a next level.
	/// </summary>
	public void Show(string name, int level, float progress, float requirement, int previousLevel, float previousProgress, float previousRequirement, string levelString, string progressString, string previousLevelString, string previousProgressString)
	{
		StopAllCoroutines();

		nameText.text = name;
		levelText.text = previousLevelString;
		progressText.text = previousProgressString;

		ShowLevel(previousLevel);
		ShowProgress(Ratio(previousProgress, previousRequirement));
		progressObject.SetActive(previousRequirement > 0f);

		StartCoroutine(Transit(level, Ratio(progress, requirement), requirement > 0f, levelString, progressString, previousLevel, Ratio(previousProgress, previousRequirement)));
	}

	/// <summary>
	/// Shows an unlocked or upgraded character (unlock view): its old level first, then after
	/// transitionDelay seconds the new one.
	/// </summary>
	public void Show(string name, int level, int previousLevel, string levelString, string previousLevelString)
	{
		StopAllCoroutines();

		nameText.text = name;
		levelText.text = previousLevelString;

		ShowLevel(previousLevel);

		StartCoroutine(TransitLevel(level, levelString));
	}

	protected IEnumerator Transit(int level, float ratio, bool progressShown, string levelString, string progressString, int previousLevel, float previousRatio)
	{
		yield return new WaitForSeconds(transitionDelay);

		if (level > previousLevel)
		{
			yield return StartCoroutine(MoveProgress(previousRatio, 1f));

			levelText.text = levelString;
			ShowLevel(level);

			yield return StartCoroutine(MoveProgress(0f, ratio));
		}
		else
		{
			yield return StartCoroutine(MoveProgress(previousRatio, ratio));
		}

		levelText.text = levelString;
		progressText.text = progressString;
		ShowLevel(level);
		progressObject.SetActive(progressShown);
	}

	protected IEnumerator TransitLevel(int level, string levelString)
	{
		yield return new WaitForSeconds(transitionDelay);

		levelText.text = levelString;
		ShowLevel(level);
	}

	protected IEnumerator MoveProgress(float from, float to)
	{
		for (var elapsed = 0f; elapsed < transitionTime; elapsed += Time.deltaTime)
		{
			ShowProgress(from + (to - from) * elapsed / transitionTime);
			yield return null;
		}

		ShowProgress(to);
	}

	/// <summary>
	/// Level marks up to the level are shown, the others hidden.
	/// </summary>
	protected void ShowLevel(int level)
	{
		for (var index = 0; index < levelObjects.Length; ++index)
		{
			levelObjects[index].SetActive(index < level);
		}
	}

	/// <summary>
	/// Sets the bar to the ratio (0 empty, 1 full) of its range.
	/// </summary>
	protected void ShowProgress(float ratio)
	{
		progressSlider.value = progressSlider.minValue + (progressSlider.maxValue - progressSlider.minValue) * ratio;
	}

	/// <summary>
	/// Progress over requirement, from 0 to 1; full when there is no requirement (last level).
	/// </summary>
	protected static float Ratio(float progress, float requirement)
	{
		return requirement > 0f ? Mathf.Clamp(progress / requirement, 0f, 1f) : 1f;
	}
}
