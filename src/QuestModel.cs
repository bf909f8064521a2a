/*
 * Tracks one quest's progress against a goal parameter from QuestSettings. Counting runs per
 * event: a matching occasion and argument adds one, and for order quests another argument shifts
 * its 3-bit color code into progress while a marker bit is set. It returns true only the first
 * time progress equals the goal. Description fills placeholders from progress and from the goal's
 * four 3-bit color fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestModel
{
	protected uint id;
	protected bool finished;
	protected ulong mask;
	protected ulong progress;

	/// <summary>
	/// Bit 12 is a marker above the twelve bits of color codes; DummyOrderProgress is the same bit,
	/// tested before each shift. ResetOrderProgress (7) also serves as the 3-bit field mask.
	/// </summary>
	const ulong InitialOrderProgress = 0x1000UL;
	const ulong ResetOrderProgress = 0x7UL;
	const ulong DummyOrderProgress = 0x1000UL;

	public QuestModel(uint id)
	{
		this.id = id;
		finished = false;
		// The mask is set before Reset because Reset keeps only the masked bits.
		if (IsOrderArgument) {
			mask = OrderProgressMask();
		} else {
			mask = 0U;
		}
		Reset();
	}

	public uint Id {
		get {
			return id;
		}
	}

	public ulong Bolts {
		get {
			return Settings<QuestSettings>.Instance.Bolts(id);
		}
	}

	public string Description {
		get {
			var parameter = Settings<QuestSettings>.Instance.Parameter(id);
			var description = Settings<LocaleSettings>.Instance.GetQuestDescription(id);
			var variables = new Dictionary<string, string>();
			variables.Add("$progress", progress.ToString());
			variables.Add("$goal", parameter.ToString());
			// $color1 is the highest field (bits 9 to 11) and $color4 the lowest (bits 0 to 2).
			variables.Add("$color1", GetOrderMapping((parameter >> 9) & ResetOrderProgress));
			variables.Add("$color2", GetOrderMapping((parameter >> 6) & ResetOrderProgress));
			variables.Add("$color3", GetOrderMapping((parameter >> 3) & ResetOrderProgress));
			variables.Add("$color4", GetOrderMapping((parameter >> 0) & ResetOrderProgress));
			return LocaleSettings.Format(description, variables);
		}
	}

	public QuestType Type {
		get {
			return Settings<QuestSettings>.Instance.Type(id);
		}
	}

	public bool IsFinished {
		get {
			return finished;
		}
	}

	protected bool IsOrderArgument {
		get {
			return Settings<QuestSettings>.Instance.Argument(id) == QuestArgument.Order;
		}
	}

	public void Reset()
	{
		if (IsOrderArgument) {
			// Keeps the color codes already entered and sets the marker again; on the first run
			// progress is 0, so it becomes 0x1000.
			progress = (progress & mask) | InitialOrderProgress;
		} else {
			progress = 0U;
		}
	}

	public bool Counting(QuestOccasion occasion, QuestArgument argument)
	{
		var parameter = Settings<QuestSettings>.Instance.Parameter(id);
		if (occasion == Settings<QuestSettings>.Instance.Occasion(id)) {
			if (argument == Settings<QuestSettings>.Instance.Argument(id)) {
				progress += 1;
			} else if (IsOrderArgument && (progress & DummyOrderProgress) > 0) {
				progress <<= 3;
				progress |= GetColorMapping(argument);
				progress &= mask;
			}
		}
		// Checked on every call, even without a matching occasion; the finished flag limits the
		// true result to once.
		if (!finished && progress == parameter) {
			finished = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Codes 1 to 4 for red, yellow, green and blue planets, and 0 for any other argument.
	/// </summary>
	public static ulong GetColorMapping(QuestArgument argument)
	{
		return Switch.On(argument)
			.Case(QuestArgument.RedPlanet).Then<ulong>(1UL)
			.Case(QuestArgument.YellowPlanet).Then(2UL)
			.Case(QuestArgument.GreenPlanet).Then(3UL)
			.Case(QuestArgument.BluePlanet).Then(4UL)
			.Default(0UL);
	}

	/// <summary>
	/// Picks the narrowest of the 3-, 6-, 9- or 12-bit masks that covers the goal. For example, 0xA
	/// fits 0x3F. A goal wider than 12 bits gives 0.
	/// </summary>
	protected ulong OrderProgressMask()
	{
		var masks = new ulong[] {
				ResetOrderProgress,    0x3FUL,
				0x1FFUL, 0xFFFUL};
		var parameter = Settings<QuestSettings>.Instance.Parameter(id);
		foreach (var m in masks) {
			if ((parameter & ~m) == 0) {
				return m;
			}
		}
		return 0U;
	}

	/// <summary>
	/// Reverses GetColorMapping into a localized color name, returning an empty string for 0 or any
	/// other code.
	/// </summary>
	protected string GetOrderMapping(ulong parameter)
	{
		return Switch.On(parameter)
			.Case(1UL).Then<string>(Settings<LocaleSettings>.Instance.GetColorName(UnitColor.Red))
			.Case(2UL).Then(Settings<LocaleSettings>.Instance.GetColorName(UnitColor.Yellow))
			.Case(3UL).Then(Settings<LocaleSettings>.Instance.GetColorName(UnitColor.Green))
			.Case(4UL).Then(Settings<LocaleSettings>.Instance.GetColorName(UnitColor.Blue))
			.Default(string.Empty);
	}
}
