/*
 * Counts a displayed number toward a target. Play sets the target and a fixed step, and Update
 * moves the value one step per frame, clamps it at the target and raises CompleteEvent on the
 * frame it lands. SetNumber formats the value and writes it to the Text with the prefix and
 * postfix.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RollingText : MonoBehaviour {
	public event Action CompleteEvent = Delegate.Empty;

	[SerializeField]
	private float multiplier = 0.02f;
	[SerializeField]
	private string prefix = string.Empty;
	[SerializeField]
	private string postfix = string.Empty;
	[SerializeField]
	private int numDigits = 0;
	[SerializeField]
	private bool thousandize = false;
	[SerializeField]
	private bool forceInt = true;

	private float interval = 0.0f;
	private float number = 0.0f;
	private float targetNumber = 0.0f;
	private Text text = null;

	public void Start() {
		text = GetComponent<Text>();
	}

	/// <summary>
	/// Shows 0 at once without raising CompleteEvent, because Update returns early when the value
	/// and the target are both 0.
	/// </summary>
	public void Reset() {
		number = 0.0f;
		targetNumber = 0.0f;
		interval = 0.0f;
		SetNumber(0.0f);
	}

	/// <summary>
	/// The step per frame comes from the target's size alone, not from the remaining distance.
	/// Example: target 1234 (or -1234), multiplier 0.02 gives 24.68, floored to 24, about 52 frames
	/// from zero. A zero step becomes 1 so counting always moves.
	/// </summary>
	private void ResetInterval() {
		if(forceInt) {
			interval = Mathf.FloorToInt(Mathf.Abs(targetNumber) * multiplier);
		}
		else {
			interval = Mathf.Abs(targetNumber) * multiplier;
		}

		if(interval == 0.0f) {
			interval = 1.0f;
		}
	}

	public void ResetAndPlay(float num) {
		Reset();
		Play(num);
	}

	/// <summary>
	/// Counts on from the current value, not from zero; ResetAndPlay restarts from 0.
	/// </summary>
	public void Play(float num) {
		targetNumber = num;
		ResetInterval();
	}

	public void SetNumber(float num) {
		string numStr = num.ToString();

		// Thousandize rounds the value, adds group separators and ignores numDigits. Otherwise a
		// non-integer mode keeps one decimal, and padding applies: 42 with 5 digits gives "00042".
		if(thousandize == true) {
			numStr = Thousandize(num);
		}
		else {
			if(forceInt == false) {
				numStr = num.ToString("f1");
			}

			if(0 < numDigits) {
				numStr = numStr.PadLeft(numDigits, '0');
			}
		}

		if(text == null) {
			text = GetComponent<Text>();
		}

		text.text = prefix + numStr + postfix;
	}

	public void Update() {
		if(number == targetNumber) {
			return;
		}

		if(number < targetNumber) {
			number += interval;

			if(number > targetNumber) {
				number = targetNumber;
			}
		}
		else {
			number -= interval;

			if(number < targetNumber) {
				number = targetNumber;
			}
		}

		UpdateNumber(number, true);
	}

	public float GetTargetNum() {
		return targetNumber;
	}

	private void UpdateNumber(float num, bool isEvent = false) {
		if(isEvent == true && targetNumber == num) {
			this.CompleteEvent();
		}

		SetNumber(num);
	}

	private string Thousandize(int num) {
		return string.Format("{0:N0}", num);
	}

	private string Thousandize(float num) {
		// Math.Round rounds halves to even, so 2.5 gives 2; the group separator comes from the
		// current culture.
		double integer = Math.Round(num);

		return Thousandize((int) integer);
	}
}
